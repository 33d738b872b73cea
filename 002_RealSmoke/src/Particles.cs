using System;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace RealSmoke
{
	/// <summary>
	/// Builds the particle hierarchy: an invisible pilot that emits smoke, which in turn emits
	/// embers.
	/// </summary>
	public static class Particles
	{
		/// <summary>
		/// Shared instances are reused by reference across every particle property built here.
		/// </summary>
		private static NatFloat ZERO = NatFloat.createUniform(0, 0);
		private static NatFloat[] ZEROES = new NatFloat[] { ZERO, ZERO, ZERO };
		// Give it some alpha to avoid float underflow; we need it since we depend on velocity standardisation, so 0 can't be the base velocity
		// It still exists for particle recalculations (hence why we can't use a vanilla no-render model, since these dynamically adjust as a smoke entity changes in fundamental properties)
		// Particles just keep refreshing to give a snapshot of the smoke entity's size so I guess we can't avoid this :/
		private static NatFloat[] DummyParticleHSVA = new NatFloat[] { ZERO, ZERO, ZERO, NatFloat.createUniform(1f, 0f) };

		private static NatFloat[] EmberPosOffset = new NatFloat[] { NatFloat.createUniform(0, 0.25f), NatFloat.createUniform(0, 0.25f), NatFloat.createUniform(0, 0.25f) };

		/// <summary>
		/// Creates the parent particle for the smoke and ember particles given to it, to mimic the underlying smoke entity's movement
		/// </summary>
		/// <param name="motion"></param>
		/// <param name="smokeParticles"></param>
		/// <param name="particleCount"></param>
		/// <returns></returns>
		public static AdvancedParticleProperties CreatePilotParticles(Vec3d motion, AdvancedParticleProperties[] smokeParticles, int particleCount)
		{
			// One tiny quad living 1 s. Its only job is to emit the smoke particles at
			// SecondarySpawnInterval.
			return new AdvancedParticleProperties
			{
				// It can't be fully nonexistent or else the entity shows up as a fully transparent sprite when you hit a particle, hence the dummy properties
				HsvaColor = DummyParticleHSVA,
				Size = NatFloat.createUniform(0.01F, 0),
				DieInLiquid = true,
				Bounciness = 0.1f,
				Quantity = NatFloat.createUniform(1F, 0),
				LifeLength = NatFloat.createUniform(1F, 0),
				Velocity = ZEROES,
                // Offset against the direction of motion
                PosOffset = new NatFloat[] { NatFloat.createUniform(-Math.Sign(motion.X) * 0.1f, 0), NatFloat.createUniform(-Math.Sign(motion.Y) * 0.1f, 0), NatFloat.createUniform(-Math.Sign(motion.Z) * 0.1f, 0) },

				GravityEffect = ZERO,
				ParticleModel = EnumParticleModel.Quad,
				WindAffectednes = 0,
				TerrainCollision = true,
				SecondarySpawnInterval = NatFloat.createUniform(1f / particleCount, 0),
				SecondaryParticles = smokeParticles
			};
		}

		/// <summary>
		/// Generates smoke particles for the smoke entity
		/// </summary>
		/// <param name="motion"></param>
		/// <param name="sizeModifier"></param>
		/// <param name="sizeEvolveModifier"></param>
		/// <param name="brightness"></param>
		/// <param name="alpha"></param>
		/// <param name="wind"></param>
		/// <param name="buoyancy"></param>
		/// <param name="emberParticles"></param>
		/// <returns></returns>
		public static AdvancedParticleProperties[] CreateSmokeParticles(Vec3d motion, float sizeModifier, float sizeEvolveModifier, int brightness, int alpha, Vec3d wind, float buoyancy, AdvancedParticleProperties[] emberParticles)
		{
			// Halved vertical motion. Once its magnitude exceeds 0.1, 0.2 is added in the
			// direction of buoyancy's sign.
			float particleYVelocity = (float)motion.Y * 0.5f;

			particleYVelocity += Math.Abs(particleYVelocity) > 0.1 ? Math.Sign(buoyancy) * 0.2f : 0;

			// Bounds due to unnatural movement when huge bonk
			float particleXVelocity = (float)GameMath.Clamp(motion.X, -0.5, 0.5);
			float particleZVelocity = (float)GameMath.Clamp(motion.Z, -0.5, 0.5);
			AdvancedParticleProperties[] particles = new AdvancedParticleProperties[1];
			AdvancedParticleProperties smokeParticles = new AdvancedParticleProperties
			{
				HsvaColor = new NatFloat[]
					{
						ZERO,
						ZERO,
						NatFloat.createUniform(brightness, 25),
						NatFloat.createUniform(alpha, 40),
					},

				// Some base but then have it proportional to the smoke amount
				Size = NatFloat.createUniform(0.1F + sizeModifier, 0.1F),

				// Buoyancy increases modifier
				GravityEffect = NatFloat.createUniform(-buoyancy / 6000, 0f),

				// Take the motion and the wind on x and z, the motion and buoyancy on y, and spread it more the larger the entity gets
				Velocity = new NatFloat[] { NatFloat.createUniform(particleXVelocity + (float)wind.X, 0.15f + (sizeEvolveModifier / 3)), NatFloat.createUniform(particleYVelocity, particleYVelocity * 0.3f + buoyancy / 200 / 2), NatFloat.createUniform(particleZVelocity + (float)wind.Z, 0.15f + (sizeEvolveModifier / 3)) },
				PosOffset = new NatFloat[] { NatFloat.createUniform(0.01f, MathF.Max(0.01F, sizeEvolveModifier - 0.6F)), NatFloat.createUniform(0.01f, MathF.Max(0.01F, sizeEvolveModifier - 0.6F)), NatFloat.createUniform(0.01f, MathF.Max(0.01F, sizeEvolveModifier - 0.6F)) },
				Quantity = NatFloat.createUniform(2f, 1),
				SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, 2 + sizeEvolveModifier),
				OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -13),

				DieInLiquid = true,
				Bounciness = 0.2f,

				ParticleModel = EnumParticleModel.Quad,

				// If too low then particles don't even spawn...
				// Maybe want to make these closer but it is more performant at longer intervals
				SecondarySpawnInterval = NatFloat.createUniform(0.5f, 0),

				LifeLength = NatFloat.createUniform(1.8F, 0.3F),

				TerrainCollision = true,
				VertexFlags = 0,
				WindAffectednes = 0.0F
			};
			// Embers are emitted by each smoke particle, so they follow smoke positions rather
			// than the pilot.
			smokeParticles.SecondaryParticles = emberParticles;
			particles[0] = smokeParticles;
            return particles;
		}

		/// <summary>
		/// Generates ember particles for the smoke entity
		/// </summary>
		/// <param name="motion"></param>
		/// <param name="buoyancy"></param>
		/// <param name="emberRedness"></param>
		/// <param name="emberQuantity"></param>
		/// <returns></returns>
		public static AdvancedParticleProperties[] CreateEmberParticles(Vec3d motion, float buoyancy, NatFloat emberRedness, NatFloat emberQuantity)
		{
			AdvancedParticleProperties[] particles = new AdvancedParticleProperties[1];
			particles[0] = new AdvancedParticleProperties
			{
				HsvaColor = new NatFloat[]
				{
						emberRedness,
						NatFloat.createUniform(255, 80),
						NatFloat.createUniform(255, 50),
						NatFloat.createUniform(255, 0),
				},
				Size = NatFloat.createUniform(0.22f, 0.1F),
				GravityEffect = NatFloat.createUniform(0f, 0.35f),
				OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -255),
				SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.5f),
				Quantity = emberQuantity,
				DieInLiquid = true,
				SecondarySpawnInterval = NatFloat.createUniform(0.2f, 0.1f),
				Velocity = new NatFloat[]
				{
						NatFloat.createUniform((float)GameMath.Clamp(motion.X * 1.5f, -2, 2), 0.5f),
						NatFloat.createUniform(buoyancy / 80, buoyancy / 80 / 2),
						NatFloat.createUniform((float)GameMath.Clamp(motion.Z * 1.5f, -2, 2), 0.5f),
				},
				PosOffset = EmberPosOffset,
				ParticleModel = EnumParticleModel.Cube,
				VertexFlags = 255,
				TerrainCollision = false,
				WindAffectednes = 0f,
				LifeLength = NatFloat.createUniform(0.2f, 0.2f)
			};
			return particles;
		}
	}
}
