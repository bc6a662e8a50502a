// Stand-in for the Rendario.Types library (the application's unit types): a small working
// replacement with only the members that the project calls.
namespace Rendario.Types
{
    /// <summary>
    /// A length in metres.
    /// </summary>
    public readonly record struct Length(double Metres);

    /// <summary>
    /// An angle in radians.
    /// </summary>
    public readonly record struct Angle(double Radians)
    {
        public static explicit operator Angle(Common.Quantities.Angle angle)
        {
            return new Angle(angle.Radians);
        }
    }

    /// <summary>
    /// A percentage, in percent (100 is the whole).
    /// </summary>
    public readonly record struct Percentage(double Percent);
}
