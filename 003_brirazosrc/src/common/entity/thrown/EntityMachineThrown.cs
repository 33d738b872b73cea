/*
 * Turns a thrown object into a machine after a short flight. Initialize builds two smoke particle
 * templates. OnGameTick counts ticks and calls Die once the count passes 40. Die spends the
 * templates on a final puff through SpawnParticles1 and SpawnParticles2. On the server, Die then
 * copies the carried watched attributes into private fields and spawns a machine entity whose type
 * comes from this entity's code. That machine gets the same values under the same keys.
 */
using System;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace brirazo.src.common.entity.thrown
{
	public class EntityMachineThrown : Entity
	{
		public static string NAME { get; } = "EntityMachineThrown";

		/// <summary>
		/// These two templates are shared and changed in place. Die and the SpawnParticles methods
		/// overwrite size, quantity, position, color and model on each use, so the last writer's
		/// values are what gets spawned.
		/// </summary>
		public SimpleParticleProperties particlesSmoke1;
		public SimpleParticleProperties particlesSmoke2;

		public EntityAgent MountedBy;

		public Entity FiredBy;
		/// <summary>
		/// Counts game ticks, not seconds: it goes up by one per OnGameTick, so Die first runs on
		/// the 41st tick.
		/// </summary>
		public int timetolive;

		/// <summary>
		/// The fields from here to textureframe are filled only on the server inside Die and used
		/// there for the new machine. If an attribute is missing, the field keeps its default
		/// (false, 0 or null).
		/// </summary>
		bool isBroken;

		int fuelActive;
		int durabilityActive;
		int energyActive;
		int energyTotal;

		string storedName;
		string owner;

		ItemStack slot0;
		string slot0name;

		string texturepanel;
		string texturemetal;
		string texturecloth;
		string textureframe;

		public override float MaterialDensity { get { return 100f; } }
		public override bool IsInteractable { get { return false; } }
		public override bool ApplyGravity { get { return true; } }

		public EntityMachineThrown()
		{
		}

		public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
		{
			base.Initialize(properties, api, InChunkIndex3d);

			// The HasBehavior guard means RemoveBehavior only ever gets a behavior that
			// GetBehavior actually found.
			if (HasBehavior("displayname"))
			{
				RemoveBehavior(GetBehavior("displayname"));
			}

			// This is the base template: one particle, a faint light-gray color with alpha 50,
			// velocity between -1.1 and 1.1 on each axis, life 1.5, no gravity, size 0.5 to 0.75,
			// quad model.
			particlesSmoke1 = new SimpleParticleProperties(
				1, 1,
				ColorUtil.ToRgba(50, 220, 220, 220),
				new Vec3d(), new Vec3d(),
				new Vec3f(-1.1f, -1.1f, -1.1f),
				new Vec3f(1.1f, 1.1f, 1.1f),
				1.5f,
				0,
				0.5f, 0.75f,
				EnumParticleModel.Quad
			);
			// Particle size shrinks quadratically over its life. AddPos spreads spawn points over
			// a 0.1 cube, and addLifeLength adds up to 0.5 to the life.
			particlesSmoke1.SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.6f);
			particlesSmoke1.AddPos.Set(0.1, 0.1, 0.1);
			particlesSmoke1.addLifeLength = 0.5f;
			particlesSmoke1.RandomVelocityChange = true;

			particlesSmoke2 = new SimpleParticleProperties(
				1, 1,
				ColorUtil.ToRgba(50, 220, 220, 220),
				new Vec3d(), new Vec3d(),
				new Vec3f(-1.1f, -1.1f, -1.1f),
				new Vec3f(1.1f, 1.1f, 1.1f),
				1.5f,
				0,
				0.5f, 0.75f,
				EnumParticleModel.Quad
			);
			particlesSmoke2.SizeEvolve = EvolvingNatFloat.create(EnumTransformFunction.QUADRATIC, -0.6f);
			particlesSmoke2.AddPos.Set(0.1, 0.1, 0.1);
			particlesSmoke2.addLifeLength = 0.5f;
			particlesSmoke2.RandomVelocityChange = true;
		}

        public override void OnGameTick(float dt)
        {
            base.OnGameTick(dt);

			timetolive += 1;

			// With the check "> 40", tick 40 still lives and tick 41 calls Die.
			if (timetolive > 40)
			{
				Die();
			}
		}

		public override void Die(EnumDespawnReason reason = EnumDespawnReason.Death, DamageSource damageSourceForDeath = null)
		{
			// This raises the burst to at least 35 particles. SpawnParticles1 and SpawnParticles2
			// later set MinSize to 0.2, so the final size range is 0.2 to 1.5.
			particlesSmoke1.MinSize = 0.5f;
			particlesSmoke1.MaxSize = 1.5f;

			particlesSmoke1.MinQuantity = 35;

			particlesSmoke2.MinSize = 0.5f;
			particlesSmoke2.MaxSize = 1.5f;

			particlesSmoke2.MinQuantity = 35;

			// Spawning shifts the minimum corner by -0.25 on X and Z. The puff's corner therefore
			// ends up at (x-0.25, y, z+0.10).
			Vec3d spawnPosition = Pos.XYZ.Add(0, 0, 0.35);

			// Passing true skips the random 20% gate, so the final puff always spawns. This runs
			// on both client and server.
			SpawnParticles1(World, spawnPosition, true);
			SpawnParticles2(World, spawnPosition, true);

			// The client stops after the particles and goes straight to base.Die. Only the server
			// reads the attributes and creates the machine.
			if (World.Api.Side == EnumAppSide.Server)
			{
				if (WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
				{
					owner = WatchedAttributes.GetString("wa-machine-status-owner_vcm");
				}

				if (WatchedAttributes.HasAttribute("wa-machine-status-broken_vcm"))
				{
					isBroken = WatchedAttributes.GetBool("wa-machine-status-broken_vcm");
				}

				if (WatchedAttributes.HasAttribute("fuel-batterycharge_vcm"))
				{
					fuelActive = WatchedAttributes.GetInt("fuel-batterycharge_vcm");
				}

				if (WatchedAttributes.HasAttribute("wa-systemdurability-healthcurrent_vcm"))
				{
					durabilityActive = WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm");
				}

				if (WatchedAttributes.HasAttribute("wa-systemenergy-energycurrent_vcm"))
				{
					energyActive = WatchedAttributes.GetInt("wa-systemenergy-energycurrent_vcm");
				}

				if (WatchedAttributes.HasAttribute("vcm-energy-total"))
				{
					energyTotal = WatchedAttributes.GetInt("vcm-energy-total");
				}

				if (WatchedAttributes.HasAttribute("vcm-stored-name"))
				{
					storedName = WatchedAttributes.GetString("vcm-stored-name");
				}

				if (WatchedAttributes.HasAttribute("vc-invslot0"))
				{
					slot0 = WatchedAttributes.GetItemstack("vc-invslot0");
				}

				if (WatchedAttributes.HasAttribute("vc-nameslot0"))
				{
					slot0name = WatchedAttributes.GetString("vc-nameslot0");
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
				{
					texturepanel = WatchedAttributes.GetString("a-detailingkit-texturepanel_vcm");
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
				{
					texturemetal = WatchedAttributes.GetString("a-detailingkit-texturemetal_vcm");
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
				{
					texturecloth = WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm");
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-textureframe_vcm"))
				{
					textureframe = WatchedAttributes.GetString("a-detailingkit-textureframe_vcm");
				}

				World.PlaySoundAt(new AssetLocation("sounds/player/throw"), this, null, false, 8f);

				// The code is built from part 1 of this entity's code. For example,
				// "machinethrown-red" gives "brirazo:machinebasic-red".
				AssetLocation cType = new AssetLocation("brirazo" + ":" + "machinebasic" + "-" + FirstCodePart(1));
				// If the type is unknown, the error is logged and the method returns early. That
				// skips the base.Die call at the end.
				EntityProperties type = World.GetEntityType(cType);

				if (type == null)
				{
					World.Logger.Error("brirazo: No such entity - {0}", cType);
					if (World.Side == EnumAppSide.Client)
					{
						(World.Api as ICoreClientAPI)?.TriggerIngameError(this, "nosuchentity", "No such entity '{0}' loaded.");
					}
					return;
				}

				Entity machine = World.ClassRegistry.CreateEntity(type);

				float aimingAccuracy = 1f - Attributes.GetFloat("aimingAccuracy");

				double pitch = WatchedAttributes.GetDouble("aimingRandPitch", 1) * aimingAccuracy * 0.75;
				double yaw = WatchedAttributes.GetDouble("aimingRandYaw", 1) * aimingAccuracy * 0.75;

				// The machine appears 0.25 lower on X and Z and 0.25 higher on Y than the thrown
				// entity, facing the same yaw. Pos is copied from ServerPos so both start equal.
				machine.ServerPos.SetPos(ServerPos.XYZ.Add(-0.25, 0.25, -0.25));
				machine.ServerPos.Yaw = ServerPos.Yaw;
				machine.Pos.SetFrom(machine.ServerPos);

				machine.World = World;

				// These three keys are written even when the source lacked them, so the machine
				// then gets false, 0 and 0.
				machine.WatchedAttributes.SetBool("wa-machine-status-broken_vcm", isBroken);
				machine.WatchedAttributes.SetInt("fuel-batterycharge_vcm", fuelActive);
				machine.WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", durabilityActive);

				// The energy and the name the item carried go on with the machine, under the keys
				// they were read from.
				if (WatchedAttributes.HasAttribute("wa-systemenergy-energycurrent_vcm"))
				{
					machine.WatchedAttributes.SetInt("wa-systemenergy-energycurrent_vcm", energyActive);
				}

				if (WatchedAttributes.HasAttribute("vcm-energy-total"))
				{
					machine.WatchedAttributes.SetInt("vcm-energy-total", energyTotal);
				}

				if (WatchedAttributes.HasAttribute("vcm-stored-name"))
				{
					machine.WatchedAttributes.SetString("vcm-stored-name", storedName);
				}

				if (WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
				{
					machine.WatchedAttributes.SetString("wa-machine-status-owner_vcm", owner);
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm"))
				{
					machine.WatchedAttributes.SetString("a-detailingkit-texturepanel_vcm", texturepanel);
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm"))
				{
					machine.WatchedAttributes.SetString("a-detailingkit-texturemetal_vcm", texturemetal);
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm"))
				{
					machine.WatchedAttributes.SetString("a-detailingkit-texturecloth_vcm", texturecloth);
				}

				if (WatchedAttributes.HasAttribute("a-detailingkit-textureframe_vcm"))
				{
					machine.WatchedAttributes.SetString("a-detailingkit-textureframe_vcm", textureframe);
				}

				// The slot values are written unconditionally, so they can be null when the thrown
				// entity had none.
				machine.WatchedAttributes.SetItemstack("vc-invslot0", slot0);
				machine.WatchedAttributes.SetString("vc-nameslot0", slot0name);

				World.SpawnEntity(machine);
			}
			base.Die(reason, damageSourceForDeath);
		}

		/// <summary>
		/// The result scales NextDouble into [minimum, maximum). For example, minimum 2, maximum 4
		/// and a draw of 0.5 give 0.5*2+2 = 3. A new Random is made per call.
		/// </summary>
		public double GetRandomNumber(double minimum, double maximum)
		{
			Random random = new Random();
			return random.NextDouble() * (maximum - minimum) + minimum;
		}

		/// <summary>
		/// Left empty, so landing has no effect. Only the tick count ends the flight.
		/// </summary>
		public override void OnFallToGround(double motionY)
		{
		}

		/// <summary>
		/// When final is false, the NextDouble &gt; 0.8 test spawns on about one call in five.
		/// Brightness is 100 to 109. Hue 0 with saturation 0 gives gray. The second Color
		/// assignment, with alpha 150, replaces the first. Opacity falls linearly over the
		/// particle's life.
		/// </summary>
		void SpawnParticles1(IWorldAccessor world, Vec3d pos, bool final)
		{
			if (final || world.Rand.NextDouble() > 0.8)
			{
				int brightness = 100 + world.Rand.Next(10);

				particlesSmoke1.MinPos = pos.AddCopy(-0.25, 0, -0.25);
				particlesSmoke1.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(0, 0, brightness, 255));
				particlesSmoke1.MinSize = 0.2f;
				particlesSmoke1.ParticleModel = EnumParticleModel.Cube;

				particlesSmoke1.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150.0f);
				particlesSmoke1.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(0, 0, brightness, 150));

				world.SpawnParticles(particlesSmoke1);
			}
		}
		/// <summary>
		/// Works like SpawnParticles1, but hue 25 with high saturation tints the smoke instead of
		/// leaving it gray.
		/// </summary>
		void SpawnParticles2(IWorldAccessor world, Vec3d pos, bool final)
		{
			if (final || world.Rand.NextDouble() > 0.8)
			{
				int brightness = 100 + world.Rand.Next(10);

				particlesSmoke2.MinPos = pos.AddCopy(-0.25, 0, -0.25);
				particlesSmoke2.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(25, 225, brightness, 255));
				particlesSmoke2.MinSize = 0.2f;
				particlesSmoke2.ParticleModel = EnumParticleModel.Cube;

				particlesSmoke2.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150.0f);
				particlesSmoke2.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(25, 255, brightness, 150));

				world.SpawnParticles(particlesSmoke2);
			}
		}
	}

}
