// Stand-in of the game's API (Vintagestory.API.MathTools), written from this project's calls.
using System;

namespace Vintagestory.API.MathTools
{
    /// <summary>A number drawn uniformly from avg - var to avg + var.</summary>
    public class NatFloat
    {
        public float avg;
        public float var;
        private static readonly Random rand = new Random(2);

        public NatFloat(float averagevalue, float variance) { avg = averagevalue; var = variance; }

        public static NatFloat createUniform(float averagevalue, float variance) => new NatFloat(averagevalue, variance);

        public float nextFloat() => avg + var * (2 * (float)rand.NextDouble() - 1);

        public override string ToString() => var == 0 ? $"{avg:0.###}" : $"{avg:0.###}±{var:0.###}";
    }

    public enum EnumTransformFunction { IDENTICAL, LINEAR, QUADRATIC }

    /// <summary>How a particle's value changes over its life.</summary>
    public class EvolvingNatFloat
    {
        public EnumTransformFunction Transform;
        public float Factor;

        public EvolvingNatFloat(EnumTransformFunction transform, float factor) { Transform = transform; Factor = factor; }

        public static EvolvingNatFloat create(EnumTransformFunction transform, float factor) => new EvolvingNatFloat(transform, factor);
    }
}
