// Stand-in for the SAL library (the microscope's system abstraction layer): the two data types
// that the project reads and writes.
namespace Rendario.Applications.SAL
{
    /// <summary>
    /// The pixel size of a scan; Width and Height are settable, as a value type's copy is changed
    /// and written back.
    /// </summary>
    public record struct ScanResolution(int Width, int Height);
}

namespace Rendario.Applications.SAL.SharedDataTypes
{
    /// <summary>
    /// A position on the stage, X and Y in metres.
    /// </summary>
    public readonly record struct StagePosition(double X, double Y);
}
