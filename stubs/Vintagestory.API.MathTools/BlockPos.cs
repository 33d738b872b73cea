// Stand-in of the game's API (Vintagestory.API.MathTools), written from this project's calls.
using System;

namespace Vintagestory.API.MathTools
{
    public partial class BlockPos : IEquatable<BlockPos>
    {
        /// <summary>
        /// Copy, UpCopy, DownCopy and the AddCopy methods build positions with dimension 0, and
        /// Equals and GetHashCode ignore the dimension. The game's BlockPos carries the dimension
        /// along.
        /// </summary>
        public int X, Y, Z;

        public BlockPos() { }
        public BlockPos(int x, int y, int z) { X = x; Y = y; Z = z; }

        public BlockPos Copy() => new BlockPos(X, Y, Z);
        public BlockPos UpCopy(int dy = 1) => new BlockPos(X, Y + dy, Z);
        public BlockPos DownCopy(int dy = 1) => new BlockPos(X, Y - dy, Z);
        public BlockPos AddCopy(BlockFacing facing) => AddCopy(facing.Normali);
        public BlockPos AddCopy(Vec3i v) => new BlockPos(X + v.X, Y + v.Y, Z + v.Z);
        public BlockPos AddCopy(int x, int y, int z) => new BlockPos(X + x, Y + y, Z + z);
        public Vec3d ToVec3d() => new Vec3d(X, Y, Z);

        public bool Equals(BlockPos other) => other is not null && other.X == X && other.Y == Y && other.Z == Z;
        public override bool Equals(object obj) => obj is BlockPos p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    public class BlockFacing
    {
        /// <summary>
        /// Each facing has only a code and a normal here. The game's BlockFacing also has an index,
        /// a horizontal angle and other members.
        /// </summary>
        public static readonly BlockFacing NORTH = new BlockFacing("north", new Vec3i(0, 0, -1));
        public static readonly BlockFacing EAST = new BlockFacing("east", new Vec3i(1, 0, 0));
        public static readonly BlockFacing SOUTH = new BlockFacing("south", new Vec3i(0, 0, 1));
        public static readonly BlockFacing WEST = new BlockFacing("west", new Vec3i(-1, 0, 0));
        public static readonly BlockFacing UP = new BlockFacing("up", new Vec3i(0, 1, 0));
        public static readonly BlockFacing DOWN = new BlockFacing("down", new Vec3i(0, -1, 0));
        public static readonly BlockFacing[] ALLFACES = { NORTH, EAST, SOUTH, WEST, UP, DOWN };

        public string Code { get; }
        public Vec3i Normali { get; }

        private BlockFacing(string code, Vec3i normal) { Code = code; Normali = normal; }

        public BlockFacing Opposite => this == NORTH ? SOUTH : this == SOUTH ? NORTH : this == EAST ? WEST : this == WEST ? EAST : this == UP ? DOWN : UP;

        public static BlockFacing FromCode(string code)
        {
            foreach (var f in ALLFACES) if (f.Code == code?.ToLowerInvariant()) return f;
            return null;
        }

        public override string ToString() => Code;
    }

    public class Cuboidf
    {
        public float X1, Y1, Z1, X2, Y2, Z2;
        public Cuboidf() { }
        public Cuboidf(float x1, float y1, float z1, float x2, float y2, float z2) { X1 = x1; Y1 = y1; Z1 = z1; X2 = x2; Y2 = y2; Z2 = z2; }
        public Cuboidf Clone() => new Cuboidf(X1, Y1, Z1, X2, Y2, Z2);
        public Cuboidf OmniGrowBy(float d) { X1 -= d; Y1 -= d; Z1 -= d; X2 += d; Y2 += d; Z2 += d; return this; }
        public Cuboidf ShrinkBy(float d) => OmniGrowBy(-d);
    }

    public class Cuboidd
    {
        public double X1, Y1, Z1, X2, Y2, Z2;
        public Cuboidd() { }
        public Cuboidd(double x1, double y1, double z1, double x2, double y2, double z2) { X1 = x1; Y1 = y1; Z1 = z1; X2 = x2; Y2 = y2; Z2 = z2; }
        public bool Intersects(Cuboidd o) => X1 < o.X2 && X2 > o.X1 && Y1 < o.Y2 && Y2 > o.Y1 && Z1 < o.Z2 && Z2 > o.Z1;
    }
}
