// Stand-in of the game's API (Vintagestory.API.MathTools), written from this project's calls.
using System;

namespace Vintagestory.API.MathTools
{
    /// <summary>
    /// Keeps only clamping and the angle constants of the game's GameMath, and only Set, Translate,
    /// Scale and Rotate of its Matrixf. The game's classes offer many more methods.
    /// </summary>
    public static class GameMath
    {
        public const float DEG2RAD = (float)Math.PI / 180f;
        public const float RAD2DEG = 180f / (float)Math.PI;

        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static double Clamp(double v, double min, double max) => v < min ? min : v > max ? max : v;
    }

    public static partial class ColorUtil
    {
        /// <summary>Splits an int colour (0xAARRGGBB) into 0..1 floats.</summary>
        public static Vec4f ToRGBAVec4f(int color, ref Vec4f vec)
        {
            vec.R = ((color >> 16) & 0xff) / 255f;
            vec.G = ((color >> 8) & 0xff) / 255f;
            vec.B = (color & 0xff) / 255f;
            vec.A = ((color >> 24) & 0xff) / 255f;
            return vec;
        }
    }

    /// <summary>
    /// A 4x4 matrix in column-major order, as the renderer takes it.
    /// </summary>
    public class Matrixf
    {
        public float[] Values = Identity();

        private static float[] Identity() => new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public Matrixf Set(float[] values)
        {
            Array.Copy(values, Values, 16);
            return this;
        }

        public Matrixf Translate(float x, float y, float z)
        {
            var t = Identity();
            t[12] = x; t[13] = y; t[14] = z;
            return Mul(t);
        }

        public Matrixf Scale(float x, float y, float z)
        {
            var s = Identity();
            s[0] = x; s[5] = y; s[10] = z;
            return Mul(s);
        }

        /// <summary>Rotates about X, then Y, then Z by the vector's angles in radians.</summary>
        public Matrixf Rotate(Vec3f angles)
        {
            if (angles.X != 0) { var r = Identity(); float c = MathF.Cos(angles.X), s = MathF.Sin(angles.X); r[5] = c; r[6] = s; r[9] = -s; r[10] = c; Mul(r); }
            if (angles.Y != 0) { var r = Identity(); float c = MathF.Cos(angles.Y), s = MathF.Sin(angles.Y); r[0] = c; r[2] = -s; r[8] = s; r[10] = c; Mul(r); }
            if (angles.Z != 0) { var r = Identity(); float c = MathF.Cos(angles.Z), s = MathF.Sin(angles.Z); r[0] = c; r[1] = s; r[4] = -s; r[5] = c; Mul(r); }
            return this;
        }

        private Matrixf Mul(float[] b)
        {
            var a = Values;
            var o = new float[16];
            for (int col = 0; col < 4; col++)
                for (int row = 0; row < 4; row++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++) sum += a[k * 4 + row] * b[col * 4 + k];
                    o[col * 4 + row] = sum;
                }
            Values = o;
            return this;
        }
    }
}
