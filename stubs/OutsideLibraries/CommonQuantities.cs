// Stand-in for the Common.Quantities library: only the angle quantity that the project converts
// through.
namespace Common.Quantities
{
    /// <summary>
    /// An angle quantity in radians.
    /// </summary>
    public readonly record struct Angle(double Radians);
}
