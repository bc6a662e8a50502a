// Stand-in for WPF's System.Windows.Media types, which do not exist off Windows: the affine
// Matrix with its product, and PixelFormat.
namespace System.Windows.Media
{
    /// <summary>
    /// A 2D affine transform for row vectors: a point (x, y) maps to
    /// (x * M11 + y * M21 + OffsetX, x * M12 + y * M22 + OffsetY).
    /// </summary>
    public readonly record struct Matrix(double M11, double M12, double M21, double M22, double OffsetX, double OffsetY)
    {
        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 1, 0, 0); }
        }

        /// <summary>
        /// The transform that applies <paramref name="first"/>, then <paramref name="second"/>.
        /// </summary>
        public static Matrix operator *(Matrix first, Matrix second)
        {
            return new Matrix(
                first.M11 * second.M11 + first.M12 * second.M21,
                first.M11 * second.M12 + first.M12 * second.M22,
                first.M21 * second.M11 + first.M22 * second.M21,
                first.M21 * second.M12 + first.M22 * second.M22,
                first.OffsetX * second.M11 + first.OffsetY * second.M21 + second.OffsetX,
                first.OffsetX * second.M12 + first.OffsetY * second.M22 + second.OffsetY);
        }
    }

    /// <summary>
    /// A pixel format, known by its bits per pixel.
    /// </summary>
    public readonly record struct PixelFormat(int BitsPerPixel);
}
