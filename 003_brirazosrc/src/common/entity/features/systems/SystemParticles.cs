/*
 * Holds the particle settings of one machine entity and emits them on demand. InitMachineParticles
 * builds every property object, and the Spawn and Run methods then reposition, recolor and emit
 * those same objects, so it must run before any of them. Spawn methods emit through the world. Run
 * methods place emitters at fixed offsets in the machine's own frame, turn them by its yaw and
 * pass them to an async particle manager. Every method but SpawnBrokenExplosionParticles fires
 * only on a random share of calls unless final is true. Some methods share one property object and
 * leave their last settings on it.
 */
using System;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.MathTools;
using Vintagestory.API.Util;
using Vintagestory.GameContent;
using brirazo.src.client.particles;

#pragma warning disable CS0618

namespace brirazo.src.common.entity.features.systems
{
	/// <summary>
	/// Has no timer of its own; callers decide when to emit and pass final to force an emission.
	/// </summary>
	public class SystemParticles
	{
		// Particle Object
		public ParticlesBrokenSmoke particlesSmokeNew;

		// Particle Object - Separate Colors
		public ParticlesRustyGlow particlesRustyGlow;
		public ParticlesRustyGlowInner1 particlesRustyGlowInner1;
		public ParticlesRustyGlowInner2 particlesRustyGlowInner2;
		public SimpleParticleProperties particlesConstructionSmoke;
		public SimpleParticleProperties particlesPatchSmoke;
		// Particle Object - Upgrade
		public SimpleParticleProperties particlesUpgrade;
		// Particle Object - Broken Machine 
		public SimpleParticleProperties smallSparks;

		// Parent Entity
		public Entity EntityMachineCore;

		/// <summary>
		/// Stores only the parent entity; the particle objects stay null until InitMachineParticles
		/// runs.
		/// </summary>
		public SystemParticles(Entity entityMachine)
		{
			EntityMachineCore = entityMachine;
		}
		/// <summary>
		/// Replaces every particle object, so calling it again drops any settings the Spawn and Run
		/// methods left on the previous ones.
		/// </summary>
		public void InitMachineParticles()
		{
			particlesSmokeNew = new ParticlesBrokenSmoke();
			particlesRustyGlow = new ParticlesRustyGlow();
			particlesRustyGlowInner1 = new ParticlesRustyGlowInner1();
			particlesRustyGlowInner2 = new ParticlesRustyGlowInner2();

			// UPGRADING (SHINE)
			particlesUpgrade = new SimpleParticleProperties(
				150, 160,
				ColorUtil.ToRgba(50, 220, 220, 220),
				new Vec3d(0, 0.9f, 0),
				new Vec3d(1, 1.25, 1),
				new Vec3f(-0.1f, 0.25f, -0.1f),
				new Vec3f(0.1f, 0.5f, 0.1f),
				0.75f,
				0f,
				0.5f,
				0.75f
			);
			// Size shrinks quadratically over the particle's life, and addLifeLength lengthens the
			// 0.75 base life.
			particlesUpgrade.SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.6f);
			particlesUpgrade.addLifeLength = 0.35f;
			particlesUpgrade.RandomVelocityChange = true;

			// Small Sparks (Orange-like Color)
			smallSparks = new SimpleParticleProperties(
				100, 120,
				ColorUtil.ToRgba(255, 255, 233, 0),
				new Vec3d(0.5, 0.5, 0.5),
				new Vec3d(0.5, 0.75, 0.5),
				new Vec3f(-3f, 5, -3f),
				new Vec3f(3, 8, 3),
				0.75f,
				1f,
				0.05f,
				0.15f,
				EnumParticleModel.Quad
			);
			smallSparks.VertexFlags = 255;
			smallSparks.AddPos.Set(0.0625, 0, 0.0625);
			smallSparks.SizeEvolve = new EvolvingNatFloat(EnumTransformFunction.LINEAR, -0.05f);

			// Construction Smoke
			particlesConstructionSmoke = new SimpleParticleProperties(
				1f, 1f,
				ColorUtil.ToRgba(50, 220, 220, 220),
				new Vec3d(-1, 0, -1),
				new Vec3d(1.5, 1.5, 1.5),
				new Vec3f(-0.25f, 0.05f, -0.25f),
				new Vec3f(0.1f, 0.50f, 0.1f),
				0.75f,
				0f,
				0.5f,
				0.75f,
				EnumParticleModel.Quad
			);
			particlesConstructionSmoke.SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.6f);
			particlesConstructionSmoke.RandomVelocityChange = true;

			// PATCHING Smoke
			particlesPatchSmoke = new SimpleParticleProperties(
				1f, 1f,
				ColorUtil.ToRgba(50, 220, 220, 220),
				new Vec3d(-1, 0, -1),
				new Vec3d(1.5, 1.5, 1.5),
				new Vec3f(-0.25f, 0.05f, -0.25f),
				new Vec3f(0.1f, 0.50f, 0.1f),
				0.75f,
				0f,
				0.5f,
				0.75f,
				EnumParticleModel.Quad
			);
			particlesPatchSmoke.SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.6f);
			particlesPatchSmoke.RandomVelocityChange = true;
		}
		// CONSTRUCTION SMOKE
		public void SpawnConstructionSmokeParticles(IWorldAccessor world, Vec3d pos, bool final)
		{
			// Unless final, only draws above 0.8 pass, so about one call in five emits.
			if (final || world.Rand.NextDouble() > 0.8)
			{
				// Random pale color: hue 180-199, saturation 10-29, value 200-219, alpha 225-248.
				// The byte order is reversed after conversion before the value becomes the
				// particle color.
				int hue = 180 + world.Rand.Next(20);
				int sat = 10 + world.Rand.Next(20);
				int val = 200 + world.Rand.Next(20);
				int alpha = 225 + world.Rand.Next(24);

				particlesConstructionSmoke.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(hue, sat, val, alpha));

				// The emission box starts one block toward -X and -Z of pos, at pos.Y.
				particlesConstructionSmoke.MinPos = new Vec3d(pos.X - 1, pos.Y, pos.Z - 1);
				particlesConstructionSmoke.MinSize = 0.2f;
				// Opacity falls linearly, so each puff fades out.
				particlesConstructionSmoke.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150f);

				// 30 emissions of a quantity-1 object give about 30 puffs for each call that
				// passes the gate.
				for (int i = 0; i < 30; i++)
				{
					world.SpawnParticles(particlesConstructionSmoke);
				}
			}
		}
		// PATCH SMOKE
		public void SpawnPatchSmokeParticles(IWorldAccessor world, Vec3d pos, bool final)
		{
			// Same gate, color ranges and 30-emission burst as the construction smoke, applied to
			// the patch smoke object.
			if (final || world.Rand.NextDouble() > 0.8)
			{
				int hue = 180 + world.Rand.Next(20);
				int sat = 10 + world.Rand.Next(20);
				int val = 200 + world.Rand.Next(20);
				int alpha = 225 + world.Rand.Next(24);

				particlesPatchSmoke.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(hue, sat, val, alpha));

				particlesPatchSmoke.MinPos = new Vec3d(pos.X - 1, pos.Y, pos.Z - 1);
				particlesPatchSmoke.MinSize = 0.2f;
				particlesPatchSmoke.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150f);

				for (int i = 0; i < 30; i++)
				{
					world.SpawnParticles(particlesPatchSmoke);
				}
			}
		}
		// BROKEN BIG EXPLOSION
		public void SpawnBrokenExplosionParticles()
		{
			// Recenters the spark burst a quarter block above the entity's server position on each
			// call; there is no random gate, so every call emits.
			smallSparks.MinPos = EntityMachineCore.ServerPos.XYZ.Add(0.0D, 0.25D, 0.0D);
			EntityMachineCore.World.SpawnParticles(smallSparks);
		}
		// RUSTY FIRE EMBERS GLOW
		public void RunParticlesTest(EntityMachineComplete entity, IAsyncParticleManager manager, bool final)
		{
			// About one call in five emits unless final.
			if (final || entity.World.Rand.NextDouble() > 0.8)
			{
				double ctrlThrusting = Math.Abs(entity.ForwardSpeed) + Math.Abs(entity.AngularVelocity);
				// With both sizes zero, the emitter sits at one fixed local offset (-1.5, -0.9).
				float posX = -1.5f;
				float sizeX = 0f;
				float posZ = -0.9f;
				float sizeZ = 0f;

				EntityPos pos = entity.Pos;
				Random rand = entity.Api.World.Rand;

				// Particles take the machine's horizontal motion scaled by 20, so the glow moves
				// with it. This also sets AddPos and QuantityMul on the object the thruster method
				// shares.
				particlesRustyGlowInner1.AddVelocity.Set((float)pos.Motion.X * 20f, (float)pos.Motion.Y, (float)pos.Motion.Z * 20f);
				particlesRustyGlowInner1.AddPos.Set(0.1f, 0, 0.1f);
				particlesRustyGlowInner1.QuantityMul = 0.015f;

				double baseY = pos.Y + 0.87;

				for (int i = 0; i < 10; i++)
				{
					float posX1 = posX + (float)rand.NextDouble() * sizeX;
					float posZ1 = posZ + (float)rand.NextDouble() * sizeZ;
					// Converts the local offset to polar form and adds the entity yaw, so the
					// emitter turns with the machine. For (-1.5, -0.9), rad = sqrt(2.25 + 0.81) ≈
					// 1.75, and the world point is pos plus (sin(yaw) * 1.75, cos(yaw) * 1.75).
					double yaw = entity.Pos.Yaw + Math.Atan2(posX1, posZ1);
					double rad = Math.Sqrt(posX1 * posX1 + posZ1 * posZ1);

					particlesRustyGlowInner1.BasePos.Set(pos.X + (Math.Sin(yaw) * rad), baseY, pos.Z + (Math.Cos(yaw) * rad));

					manager.Spawn(particlesRustyGlowInner1);
				}
			}
		}
		// RUSTY FIRE EMBERS GLOW
		public void RunParticlesRustThrusterTop(EntityMachineComplete entity, IAsyncParticleManager manager, bool final, float zIn)
		{
			// About one call in five passes unless final.
			if (final || entity.World.Rand.NextDouble() > 0.8)
			{
				double ctrlThrusting = Math.Abs(entity.ForwardSpeed) + Math.Abs(entity.AngularVelocity);
				// Emitter box in the local frame: X from -1.22 to -1.02, Z from zIn to zIn +
				// 0.175.
				float posX = -1.22f;
				float sizeX = 0.20f;
				float posZ = zIn;
				float sizeZ = 0.175f;

				EntityPos pos = entity.Pos;
				Random rand = entity.Api.World.Rand;

				double baseY = pos.Y + 0.73;


				// AddPos is not set here, so this shared object keeps the AddPos last given to it,
				// for example by RunParticlesTest.
				particlesRustyGlowInner1.AddVelocity.Set((float)pos.Motion.X * 30f, (float)pos.Motion.Y, (float)pos.Motion.Z * 30f);
				// Emission scales with activity: forward 0.2 plus angular 0.1 gives 0.3 and a
				// multiplier of 0.45. At or below 0.01, it idles at 0.005.
				if (ctrlThrusting > 0.01)
				{
					particlesRustyGlowInner1.QuantityMul = 1.50f * (float)ctrlThrusting;
				}
				else
				{
					particlesRustyGlowInner1.QuantityMul = 0.005f;
				}
				for (int i = 0; i < 15; i++)
				{						
					float posX1 = posX + (float)rand.NextDouble() * sizeX;
					float posZ1 = posZ + (float)rand.NextDouble() * sizeZ;
					double yaw = entity.Pos.Yaw + Math.Atan2(posX1, posZ1);
					double rad = Math.Sqrt(posX1 * posX1 + posZ1 * posZ1);

					// Each of the 15 particles also gets a random height of 0 to 0.26 above baseY.
					particlesRustyGlowInner1.BasePos.Set(pos.X + (Math.Sin(yaw) * rad), baseY + ((float)rand.NextDouble() * 0.26 - 0), pos.Z + (Math.Cos(yaw) * rad));

					manager.Spawn(particlesRustyGlowInner1);
				}
			}
		}
		// RUSTY FIRE EMBERS GLOW (Second Style)
		public void RunParticlesRustThrusterTop2(EntityMachineComplete entity, IAsyncParticleManager manager, bool final, float zIn)
		{
			// Same scheme as RunParticlesRustThrusterTop, but on the second inner glow object,
			// with X fixed at -1.1 and only Z spread over zIn to zIn + 0.175.
			if (final || entity.World.Rand.NextDouble() > 0.8)
			{
				double ctrlThrusting = Math.Abs(entity.ForwardSpeed) + Math.Abs(entity.AngularVelocity);
				float posX = -1.1f;
				float sizeX = 0.0f;
				float posZ = zIn;
				float sizeZ = 0.175f;

				EntityPos pos = entity.Pos;
				Random rand = entity.Api.World.Rand;

				particlesRustyGlowInner2.AddVelocity.Set((float)pos.Motion.X * 30f, (float)pos.Motion.Y, (float)pos.Motion.Z * 30f);

				if (ctrlThrusting > 0.01)
				{
					particlesRustyGlowInner2.QuantityMul = 1.50f * (float)ctrlThrusting;
				}
				else
				{					
					particlesRustyGlowInner2.QuantityMul = 0.005f;
				}
				double baseY = pos.Y + 0.73;

				for (int i = 0; i < 15; i++)
				{
					float posX1 = posX + (float)rand.NextDouble() * sizeX;
					float posZ1 = posZ + (float)rand.NextDouble() * sizeZ;
					double yaw = entity.Pos.Yaw + Math.Atan2(posX1, posZ1);
					double rad = Math.Sqrt(posX1 * posX1 + posZ1 * posZ1);

					particlesRustyGlowInner2.BasePos.Set(pos.X + (Math.Sin(yaw) * rad), baseY + ((float)rand.NextDouble() * 0.26 - 0), pos.Z + (Math.Cos(yaw) * rad));

					manager.Spawn(particlesRustyGlowInner2);
				}
			}
		}
		// BROKEN MACHINE SMOKE
		public void RunParticlesMachineBrokenSmoke(EntityMachineComplete entity, IAsyncParticleManager manager, bool final)
		{
			// The lower 0.7 threshold lets about three calls in ten emit.
			if (final || entity.World.Rand.NextDouble() > 0.7)
			{
				// Emitter rectangle centered on the machine: X from -1.25 to 1.25 and Z from -0.75
				// to 0.75, turned by yaw and placed 0.15 below its Y.
				float posX = -1.25f;
				float sizeX = 2.5f;
				float posZ = -0.75f;
				float sizeZ = 1.5f;

				EntityPos pos = entity.Pos;
				Random rand = entity.Api.World.Rand;

				particlesSmokeNew.AddVelocity.Set((float)pos.Motion.X * 20f, (float)pos.Motion.Y, (float)pos.Motion.Z * 20f);
				particlesSmokeNew.AddPos.Set(0.1f, 0, 0.1f);
				particlesSmokeNew.QuantityMul = 0.015f;

				double posY = pos.Y - 0.15;

				// A final call places 10 emitters; an ordinary call that passes the gate places
				// one.
				if(final)
				{
					for (int i = 0; i < 10; i++)
					{
						float posX1 = posX + (float)rand.NextDouble() * sizeX;
						float posZ1 = posZ + (float)rand.NextDouble() * sizeZ;
						double yaw = entity.Pos.Yaw + Math.Atan2(posX1, posZ1);
						double rad = Math.Sqrt(posX1 * posX1 + posZ1 * posZ1);

						particlesSmokeNew.BasePos.Set(pos.X + (Math.Sin(yaw) * rad), posY, pos.Z + (Math.Cos(yaw) * rad));

						manager.Spawn(particlesSmokeNew);
					}
				}
				else
				{
					for (int i = 0; i < 1; i++)
					{
						float posX1 = posX + (float)rand.NextDouble() * sizeX;
						float posZ1 = posZ + (float)rand.NextDouble() * sizeZ;
						double yaw = entity.Pos.Yaw + Math.Atan2(posX1, posZ1);
						double rad = Math.Sqrt(posX1 * posX1 + posZ1 * posZ1);

						particlesSmokeNew.BasePos.Set(pos.X + (Math.Sin(yaw) * rad), posY, pos.Z + (Math.Cos(yaw) * rad));

						manager.Spawn(particlesSmokeNew);
					}
				}				
			}
		}
	}
}
#pragma warning restore CS0618
