namespace Rendario.Applications.Perseus.Base.Types
{
    /// <summary>
    /// A length in metres.
    /// </summary>
    public readonly record struct Length(double Metres);

    /// <summary>
    /// An angle in radians.
    /// </summary>
    public readonly record struct Angle(double Radians);

    /// <summary>
    /// A position on the stage.
    /// </summary>
    public readonly record struct Position(Length X, Length Y);
}
