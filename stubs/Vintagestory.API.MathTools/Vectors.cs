// Stand-in of the game's API (Vintagestory.API.MathTools), written from this project's calls.
using System;

namespace Vintagestory.API.MathTools
{
    public partial class Vec3d
    {
        /// <summary>
        /// Offers only a few vector operations. The game's Vec3d, Vec3f and Vec3i also have many
        /// more members, such as Dot.
        /// </summary>
        public double X, Y, Z;

        public Vec3d() { }
        public Vec3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public Vec3d Set(double x, double y, double z) { X = x; Y = y; Z = z; return this; }
        public Vec3d Set(Vec3d o) { X = o.X; Y = o.Y; Z = o.Z; return this; }
        public Vec3d Clone() => new Vec3d(X, Y, Z);
        public double Length() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double LengthSq() => X * X + Y * Y + Z * Z;
        public Vec3d Normalize()
        {
            double len = Length();
            if (len > 0) { X /= len; Y /= len; Z /= len; }
            return this;
        }
        public float DistanceTo(Vec3d o) => (float)Math.Sqrt((X - o.X) * (X - o.X) + (Y - o.Y) * (Y - o.Y) + (Z - o.Z) * (Z - o.Z));
        public Vec3d Add(double x, double y, double z) { X += x; Y += y; Z += z; return this; }
        public Vec3d AddCopy(double x, double y, double z) => new Vec3d(X + x, Y + y, Z + z);
        public BlockPos AsBlockPos => new BlockPos((int)Math.Floor(X), (int)Math.Floor(Y), (int)Math.Floor(Z));

        public static Vec3d operator +(Vec3d a, Vec3d b) => new Vec3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vec3d operator -(Vec3d a, Vec3d b) => new Vec3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vec3d operator *(Vec3d a, double f) => new Vec3d(a.X * f, a.Y * f, a.Z * f);
        public static Vec3d operator *(Vec3d a, float f) => new Vec3d(a.X * f, a.Y * f, a.Z * f);
        public static Vec3d operator /(Vec3d a, double f) => new Vec3d(a.X / f, a.Y / f, a.Z / f);
        public static Vec3d operator /(Vec3d a, float f) => new Vec3d(a.X / f, a.Y / f, a.Z / f);

        public override string ToString() => $"{X:0.##} {Y:0.##} {Z:0.##}";
    }

    public partial class Vec3f
    {
        public float X, Y, Z;
        public Vec3f() { }
        public Vec3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public class Vec4f
    {
        public float R, G, B, A;
        public Vec4f() { }
        public Vec4f(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
    }

    public class Vec3i
    {
        public int X, Y, Z;
        public Vec3i() { }
        public Vec3i(int x, int y, int z) { X = x; Y = y; Z = z; }
    }
}
