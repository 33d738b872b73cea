// Stand-in of the game's API (Vintagestory.API.MathTools), written from this project's calls:
// more vector and position helpers, colours, and values that change over a particle's life.
using System;
using System.Globalization;

namespace Vintagestory.API.MathTools
{
    public partial class Vec3d
    {
        /// <summary>
        /// A copy moved the offset along the direction of the given pitch and yaw (yaw 0 faces
        /// +Z, pi/2 faces +X; a positive pitch looks up).
        /// </summary>
        public Vec3d AheadCopy(double offset, double pitch, double yaw)
        {
            double cosPitch = Math.Cos(pitch);
            return new Vec3d(X + Math.Sin(yaw) * cosPitch * offset, Y + Math.Sin(pitch) * offset, Z + Math.Cos(yaw) * cosPitch * offset);
        }

        public Vec3d Add(Vec3d other) { X += other.X; Y += other.Y; Z += other.Z; return this; }

        public Vec3d Mul(double factor) { X *= factor; Y *= factor; Z *= factor; return this; }
    }

    public partial class Vec3f
    {
        public Vec3f Set(float x, float y, float z) { X = x; Y = y; Z = z; return this; }

        public override string ToString() => $"{X:0.##} {Y:0.##} {Z:0.##}";
    }

    public class Vec4d
    {
        public double X, Y, Z, W;
        public Vec4d() { }
        public Vec4d(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
    }

    public partial class BlockPos
    {
        /// <summary>The dimension the position is in; the stand-in's world has only dimension 0.</summary>
        public int dimension;

        public BlockPos(int dim) { dimension = dim; }
        public BlockPos(int x, int y, int z, int dim) : this(x, y, z) { dimension = dim; }

        public BlockPos Set(int x, int y, int z) { X = x; Y = y; Z = z; return this; }
    }

    public static partial class ColorUtil
    {
        /// <summary>An int colour from bytes in the order given, red first.</summary>
        public static int ColorFromRgba(int r, int g, int b, int a) => (a << 24) | (b << 16) | (g << 8) | r;

        /// <summary>An int colour from bytes in the order given, alpha first.</summary>
        public static int ToRgba(int a, int r, int g, int b) => (a << 24) | (r << 16) | (g << 8) | b;

        /// <summary>Swaps the red and blue bytes.</summary>
        public static int ReverseColorBytes(int color) => (int)((uint)color & 0xFF00FF00) | ((color >> 16) & 0xFF) | ((color & 0xFF) << 16);

        /// <summary>Hue, saturation and value in 0..255 to a colour with blue in the low byte.</summary>
        public static int HsvToRgba(int h, int s, int v, int a = 255)
        {
            double hue = h / 255.0 * 6, sat = s / 255.0, val = v / 255.0;
            int sector = (int)Math.Floor(hue) % 6;
            double f = hue - Math.Floor(hue);
            double p = val * (1 - sat), q = val * (1 - sat * f), t = val * (1 - sat * (1 - f));
            var (r, g, b) = sector switch { 0 => (val, t, p), 1 => (q, val, p), 2 => (p, val, t), 3 => (p, q, val), 4 => (t, p, val), _ => (val, p, q) };
            return ToRgba(a, (int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        /// <summary>"#rrggbb" or "#rrggbbaa" to red, green, blue and alpha in 0..1.</summary>
        public static double[] Hex2Doubles(string hex)
        {
            hex = hex.TrimStart('#');
            double Part(int i) => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255.0 : 1;
            return new[] { Part(0), Part(2), Part(4), Part(6) };
        }
    }
}
