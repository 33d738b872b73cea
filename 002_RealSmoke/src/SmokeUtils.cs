using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace RealSmoke
{
	/// <summary>
	/// Shared counters and helpers for spawning and finding smoke entities.
	/// </summary>
	public static class SmokeUtils
	{
		/// <summary>
		/// How much smoke is released per block's worth of combustion <br/>
		/// Since it is compared against the maximum entity content <br/>
		/// </summary>
		public const int SMOKE_PER_BLOCK = 64;

		/// <summary>
		/// Since the default VS .Count method itterates over all the entities <br/>
		/// This allows constant time "counting" <br/>
		/// 
		/// I could use a ConcurrentDictonary for this... <br/>
		/// but int is atomic, and by my logic it shouldn't need it. <br/>
		/// Besides, the count not being exact will likely just set balancing factors off a bit, locking will likely be more expensive.
		/// </summary>
		public static int SmokeEntityCount;

		/// <summary>
		/// How far any smoke particles can be behind a block boundary. <br/>
		/// Thus, a flat collision smoke should have this relativeTo Y at 0 and this * 2 for height. <br/>
		/// HOWEVER, at 1, a smoke 0.01F tall and 0.01F wide is seeing nothing more than "You look at a point in space, nothing there" 31/32 times. <br/>
		/// Codewise this seemed to work fine for... centered so vertically yah know.
		/// </summary>
		public static float SMOKE_INFLUENCE_RANGE = 1F;

		/// <summary>
		/// Something to call to make sure things are set up properly
		/// </summary>
		public static void Init()
		{
			// Resets the live-entity counter that EntitySmoke increments on server init.
			SmokeUtils.SmokeEntityCount = 0;
		}

		/// <summary>
		/// This method is virtually copied from the vanilla GetNearbyEntity
		/// </summary>
		/// <param name="world">world accessor</param>
		/// <param name="position">the position of the entity being checked by (the smoke particle)</param>
		/// <param name="horRange">2 dimensional range to check</param>
		/// <param name="vertRange">up and down position to check</param>
		/// <param name="matches">A lambda function to see if a specific entity matches</param>
		/// <returns></returns>
		public static Entity GetNearbySmokeEntity(IWorldAccessor world, Vec3d position, float horRange, float vertRange, ActionConsumable<Entity> matches = null)
		{
			// Chunk indices spanned by the search box. Example: with ChunkSize 32, X=33 and range
			// 1 gives chunks 1..1.
			int bxmin = (int)((position.X - horRange) / GlobalConstants.ChunkSize);
			int bxmax = (int)((position.X + horRange) / GlobalConstants.ChunkSize);

			int bymin = (int)((position.Y - vertRange) / GlobalConstants.ChunkSize);
			int bymax = (int)((position.Y + vertRange) / GlobalConstants.ChunkSize);

			int bzmin = (int)((position.Z - horRange) / GlobalConstants.ChunkSize);
			int bzmax = (int)((position.Z + horRange) / GlobalConstants.ChunkSize);

			// InRangeOf takes a squared horizontal distance, but a plain vertical one.
			float horRangeSquared = horRange * horRange;

			if (matches == null)
			{
				matches = (e) => true;
			}

			for (int bx = bxmin; bx <= bxmax; bx++)
			{
				for (int by = bymin; by <= bymax; by++)
				{
					for (int bz = bzmin; bz <= bzmax; bz++)
					{
						// Loaded chunks can sometimes be loaded, but their effective chunk isn't actually loaded
						// Prevents errors
						IWorldChunk chunk = world.BlockAccessor.GetChunk(bx, by, bz);
						if (chunk == null || chunk.Entities == null)
						{
							continue;
						}
						for (int i = 0; i < chunk.Entities.Length; i++)
						{
							Entity e = chunk.Entities[i];
							// A null slot below EntitiesCount is a gap, while one at or past it
							// ends the list.
							if (e == null)
							{
								if (i < chunk.EntitiesCount) continue;
								break;
							}

							if (e.State == EnumEntityState.Despawned || !matches(e)) continue;

							// Returns the first match found, not the nearest one.
							if (e.SidedPos.InRangeOf(position, horRangeSquared, vertRange))
							{
								return e;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// If it doesn't have a path or is chimney head output, it flows naturally
		/// Is already extracted to a method since vent code is size 4, no overarching vent code, and chimney code is also used for realchimney direction control
		/// </summary>
		/// <param name="ba"></param>
		/// <param name="sapi"></param>
		/// <param name="sourcePosition"></param>
		/// <param name="targetBlockPosition"></param>
		/// <param name="temperature"></param>
		/// <param name="releasableSmoke"></param>
		/// <returns></returns>
		public static bool TryVentSmoke(IBlockAccessor ba, ICoreServerAPI sapi, BlockPos sourcePosition, BlockPos targetBlockPosition, int temperature, ref int releasableSmoke)
		{
			// An unloaded target chunk releases nothing.
			if (ba.GetChunkAtBlockPos(targetBlockPosition) == null)
			{
				return false;
			}

			// Worth doing any scan at all/anything worth releasing the smoke to? Also should only replace import air, not an odd block that hasn't been assigned a code, as an error check. Also avoids constructing smoke entities unless there is a valid path.
			if (ba.GetBlock(targetBlockPosition).Code?.Path == "air")
			{
				Vec3d pos = targetBlockPosition.ToVec3d();
				Vec3d targetCenter = targetBlockPosition.ToVec3d();

				// Centered on the smallest bit of air it can flow into, rather than ~0 as it would be
				targetCenter.X += 0.5f;
				targetCenter.Y += 0.5f;
				targetCenter.Z += 0.5f;

				// Merge if it's in the way - will essentially disrupt the spawn to affect air flow in a sort of "tunnelling effect"
				EntitySmoke nearby = (EntitySmoke)SmokeUtils.GetNearbySmokeEntity(sapi.World, targetCenter, 0.615f, 0.615f, (e) => e is EntitySmoke);

				if (nearby != null)
				{
					// A nearby cloud above a quarter of MaxAmount blocks this vent target.
					if (nearby.Amount > EntityGasBase.MaxAmount / 4)
					{
						return false;
					}
					// Just add to the existing amount
					nearby.TransferGas(ref releasableSmoke, temperature);

					// Don't spawn a new entity, return here
					return true;
				}

				// Don't exactly "push" it out, just draw it, so it's in between a free release and a driven release
				pos.X -= ((float)targetBlockPosition.X - (float)sourcePosition.X) * 0.5f - 0.5f;

				// Example: a target one block above adds 0.25 and then subtracts 0.5, ending 0.25
				// below the target's Y.
				pos.Y += targetBlockPosition.Y < sourcePosition.Y + 1.75f ? 0.25f : -0.5f;
				pos.Y -= (float)targetBlockPosition.Y - (float)sourcePosition.Y - 0.5f;

				pos.Z -= ((float)targetBlockPosition.Z - (float)sourcePosition.Z) * 0.5f - 0.5f;

				EntitySmoke smoke = new EntitySmoke();
				smoke.ServerPos = new EntityPos().SetFrom(pos);

				smoke.TransferGas(ref releasableSmoke, temperature);
				// The initial drift is half the source-to-target offset.
				smoke.ServerPos.Motion = (targetBlockPosition.ToVec3d() - sourcePosition.ToVec3d()) * 0.5f;

				sapi.World.SpawnEntity(smoke);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns k+1 for a chimney top k blocks above targetPosition with air above it, and -1
		/// otherwise.
		/// </summary>
		public static int ChimneyHeight(IBlockAccessor ba, BlockPos targetPosition, int maxChimneyHeight)
		{
			if (ba.GetChunkAtBlockPos(targetPosition) == null)
			{
				return -1;
			}
			// Chimney fetching; just want to know exactly where it ends
			BlockPos bp = new BlockPos(targetPosition.X, targetPosition.Y, targetPosition.Z);
			for (int k = 0; k < maxChimneyHeight; k++)
			{
				bp.Y = targetPosition.Y + k;
				Block block = ba.GetBlock(bp);

				if (block.Code?.PathStartsWith("claybrickchimney") ?? false)
				{
					bp.Y += 1;
					if (ba.GetBlock(bp).Code.Path == "air")
					{
						// Has to be 1 since otherwise the measurement returned is always 1 behind
						return k + 1;
					}
					// The stack goes on upwards: keep looking for its top.
					continue;
				}
				// An opaque block before any chimney ends the scan with no outlet.
				if (block.AllSidesOpaque)
				{
					return -1;
				}
			}
			return -1;
		}
	}
}
