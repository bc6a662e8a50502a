/*
 * Converts between the application's Length, Angle and Percentage, the SAL StagePosition, and the
 * base record structs that plugins see. Each method copies the single number a value holds
 * (metres, radians or percent) into a new value of the other type without scaling, so 2 metres
 * stays 2 metres either way. ToQuantity carries a base Angle on to Common.Quantities.Angle through
 * its radians.
 */
using Rendario.Applications.SAL.SharedDataTypes;

namespace Rendario.Applications.Perseus.Base.Types.Conversions
{
    /// <summary>
    /// Carries values between the application's own types and the base types that plugins see.
    /// </summary>
    public static class ConversionExtensions
    {
        public static Length ToBase(this Rendario.Types.Length length)
        {
            return new Length(length.Metres);
        }

        public static Rendario.Types.Length ToRendarioType(this Length length)
        {
            return new Rendario.Types.Length(length.Metres);
        }

        public static Angle ToBase(this Rendario.Types.Angle angle)
        {
            return new Angle(angle.Radians);
        }

        public static Rendario.Types.Angle ToRendarioType(this Angle angle)
        {
            return new Rendario.Types.Angle(angle.Radians);
        }

        public static Common.Quantities.Angle ToQuantity(this Angle angle)
        {
            return new Common.Quantities.Angle(angle.Radians);
        }

        public static Position ToBase(this StagePosition position)
        {
            // The stage position's X and Y are taken as metres, so a position of (0.001, 0.002)
            // becomes lengths of 1 mm and 2 mm.
            return new Position(new Length(position.X), new Length(position.Y));
        }

        public static StagePosition ToSalPosition(this Position position)
        {
            return new StagePosition(position.X.Metres, position.Y.Metres);
        }

        public static Rendario.Types.Percentage ToRendarioPercentage(this double percent)
        {
            return new Rendario.Types.Percentage(percent);
        }

        public static double ToDouble(this Rendario.Types.Percentage percentage)
        {
            return percentage.Percent;
        }
    }
}
