/*
 * Defines a thrown machine frame entity that waits on the server for a watched flag and then
 * replaces itself with a flying machine entity. OnEntitySpawn clears the flag on the server and
 * TriggerMachineSpawn sets it. Each tick runs the trigger events first. When the flag is true on
 * the server, the tick then spawns the machine with the frame's position, yaw, detailing textures
 * and owner, and calls Die. Sneak-interacting with an empty right hand turns the frame back into
 * an item that keeps those textures. Holding a construction kit instead only brings a chat
 * refusal.
 */
using System;
using System.Text;
using brirazo.src.common.entity.features;
using brirazo.src.common.entity.features.systems;
using brirazo.src.common.item;
using Vintagestory.API;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.thrown
{
	public class EntityMachineChassis : Entity
	{
		// Systems (Custom Behaviors) - Machine Chassis
		public SystemParticles ParticlesVCM;
		public TriggerEvents EventsVCM;

		// Machine Chassis Specific
		public SimpleParticleProperties particlesSmoke1;
		public SimpleParticleProperties particlesSmoke2;
		public EntityAgent MountedBy;
		public Entity FiredBy;
		public int timetolive = 0;

		// Machine Chassis Textures (Thrown)
		string machinePanel;
		string machineMetal;
		string machineCloth;

		public static string NAME { get; } = "EntityMachineChassis";

		public EntityMachineChassis()
		{
		}
		/// <summary>
		/// Interactable, so OnInteract receives player clicks; gravity applies while it lies or
		/// falls.
		/// </summary>
		public override bool IsInteractable => true;
		public override float MaterialDensity => 100f;
		public override bool ApplyGravity => true;

		/// <summary>
		/// Runs base initialization first, then builds the particle and event systems.
		/// InitMachineParticles must follow the SystemParticles constructor because the spawn
		/// methods use the objects it creates.
		/// </summary>
		public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
		{
			base.Initialize(properties, api, InChunkIndex3d);
			// Systems - Custom Behavior System (Particles)
			ParticlesVCM = new SystemParticles(this);
			EventsVCM = new TriggerEvents(this);
			ParticlesVCM.InitMachineParticles();
		}

#pragma warning disable CS0672
		public override void OnEntitySpawn()
		{
			base.OnEntitySpawn();
			// Server - Server Spawned
			if (World.Api.Side == EnumAppSide.Server)
			{
				// Starts false on every server spawn, so the swap in OnGameTick waits until
				// TriggerMachineSpawn sets it.
				WatchedAttributes.SetBool("vcm-frame-triggerspawn", false);
			}
		}
		#pragma warning restore CS0672

		public void TriggerMachineSpawn()
		{
			// Only sets the watched flag; the swap happens on a later server tick.
			WatchedAttributes.SetBool("vcm-frame-triggerspawn", true);
		}
		public override void OnGameTick(float dt)
		{
			base.OnGameTick(dt);
			// Trigger events run on both sides every tick, before the swap check.
			EventsVCM.TriggeredEvent();

			// Only the server swaps the frame for the machine, as EntityMachineThrown does; the client
			// is shown the new machine when it is mirrored.
			if (World.Side == EnumAppSide.Server && WatchedAttributes.HasAttribute("vcm-frame-triggerspawn") == true)
			{
				if (WatchedAttributes.GetBool("vcm-frame-triggerspawn") == true)
				{
					// Read before the new entity is created, so the machine gets the frame's
					// detailing textures.
					machinePanel = WatchedAttributes.GetString("a-detailingkit-texturepanel_vcm");
					machineMetal = WatchedAttributes.GetString("a-detailingkit-texturemetal_vcm");
					machineCloth = WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm");

					AssetLocation newEntityCode = new AssetLocation("brirazo:machinebasic-flying1");
					EntityProperties entityType = World.GetEntityType(newEntityCode);
					// If the type is not registered, an error is logged and the method returns
					// with the flag still true, so the same attempt repeats on the next tick.
					if (entityType == null)
					{
						World.Logger.Error("brirazo: No such entity - {0}", newEntityCode);
						if (World.Side == EnumAppSide.Client)
						{
							(World.Api as ICoreClientAPI)?.TriggerIngameError(this, "nosuchentity", "No such entity '{0}' loaded.");
						}
						return;
					}

					Entity machine = World.ClassRegistry.CreateEntity(entityType);
					// The machine appears a quarter block up and a quarter block toward -X and -Z
					// of the frame.
					machine.ServerPos.SetPos(ServerPos.XYZ.Add(-0.25D, 0.25D, -0.25D));
					machine.ServerPos.Yaw = ServerPos.Yaw; // Assign the main frame yaw to the spawned entity yaw			
					// Pos is copied from ServerPos, so both positions agree at spawn.
					machine.Pos.SetFrom(machine.ServerPos);
					machine.World = World;
					// The first-spawned event is set on the spawned machine before spawning so it is
					// present from the first tick.
					machine.WatchedAttributes.SetInt("wa-eventtrigger-currentevent_vcm", (int)ETriggerEvents.firstspawned);
					machine.WatchedAttributes.SetString("a-detailingkit-texturepanel_vcm", machinePanel);
					machine.WatchedAttributes.SetString("a-detailingkit-texturemetal_vcm", machineMetal);
					machine.WatchedAttributes.SetString("a-detailingkit-texturecloth_vcm", machineCloth);
					// The thrower who owns the frame owns the machine it becomes.
					if (WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
					{
						machine.WatchedAttributes.SetString("wa-machine-status-owner_vcm", WatchedAttributes.GetString("wa-machine-status-owner_vcm"));
					}
					World.SpawnEntity(machine);

					// Removing the frame right after spawning leaves a single machine; Die also
					// plays the throw sound.
					Die();
				}
			}
		}
		// Server Side: Play sound on Die
		public override void Die(EnumDespawnReason reason = EnumDespawnReason.Death, DamageSource damageSourceForDeath = null)
		{
			if (World.Api.Side == EnumAppSide.Server)
			{
				// Plays at fixed pitch with an 8 block range and full volume, before the base
				// removal.
				World.PlaySoundAt(new AssetLocation("sounds/player/throw"), this, null, false, 8f, 1f);
			}
			base.Die(reason, damageSourceForDeath);
		}
		public override void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode)
		{
			// Only right-click interaction counts, and only while sneaking.
			if (mode != EnumInteractMode.Interact) { return; }
			if (byEntity.Controls.Sneak == true)
			{
				if (byEntity.RightHandItemSlot.Empty)
				{
					// Builds one item with the same code as this entity and copies each texture
					// attribute that exists, so a repainted frame keeps its look when picked up.
					ItemStack currentItemstack = new ItemStack(byEntity.World.GetItem(Code), 1);
					if (this.WatchedAttributes.HasAttribute("a-detailingkit-texturepanel_vcm")) { currentItemstack.Attributes.SetString("a-detailingkit-texturepanel_vcm", WatchedAttributes.GetString("a-detailingkit-texturepanel_vcm")); }
					if (this.WatchedAttributes.HasAttribute("a-detailingkit-texturemetal_vcm")) { currentItemstack.Attributes.SetString("a-detailingkit-texturemetal_vcm", WatchedAttributes.GetString("a-detailingkit-texturemetal_vcm")); }
					if (this.WatchedAttributes.HasAttribute("a-detailingkit-texturecloth_vcm")) { currentItemstack.Attributes.SetString("a-detailingkit-texturecloth_vcm", WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm")); }

					// The item drops at the frame's position on the side running this call, and
					// the frame then dies.
					World.SpawnItemEntity(currentItemstack, SidedPos.XYZ, null);
					if (byEntity.World.Side == EnumAppSide.Server)
					{
						World.PlaySoundAt(new AssetLocation("sounds/tool/reinforce"), SidedPos.XYZ.X, SidedPos.XYZ.Y, SidedPos.XYZ.Z, null, false, 16f, 1f);
					}
					Die();
				}
				else
				{
					// Returns for any item that is not a panel, metal or cloth construction kit,
					// and for the arc spanner; only the three kits reach the refusal message.
					if (!(byEntity.RightHandItemSlot.Itemstack.Item is ItemPanelConstructionKit || byEntity.RightHandItemSlot.Itemstack.Item is ItemMetalConstructionKit || byEntity.RightHandItemSlot.Itemstack.Item is ItemClothConstructionKit) || byEntity.RightHandItemSlot.Itemstack.Item is ItemToolArcSpanner)
					{
						return;
					}
					else
					{
						if (byEntity.World.Side == EnumAppSide.Server)
						{
							// Casts byEntity to a player; the message and impact sound are sent
							// from the server only.
							IServerPlayer serverSidePlayer = byEntity.World.PlayerByUid(((EntityPlayer)byEntity).PlayerUID) as IServerPlayer;
							serverSidePlayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:msg-entitymachinechassis-cannotpickup"), EnumChatType.Notification);
							World.PlaySoundAt(new AssetLocation("sounds/arrow-impact"), SidedPos.XYZ.X, SidedPos.XYZ.Y, SidedPos.XYZ.Z, null, false, 16f, 1f);
						}
					}
				}
			}
		}
		// On Fall - Do Nothign
		public override void OnFallToGround(double motionY)
		{

		}
		// Machine Chassis Info Text
		public override string GetInfoText()
		{
			return OverheadDisplayInfo.GetMachineChassisInfoText(this);
		}
		// Random number within a range
		public double GetRandomNumber(double minimum, double maximum)
		{
			// Makes a new Random on each call. The result lies in [minimum, maximum); for example,
			// 2 and 5 with a draw of 0.5 give 3.5.
			Random random = new Random();
			return random.NextDouble() * (maximum - minimum) + minimum;
		}
		// SMOKE PARTICLES - GRAY SMOKE
		private void SpawnParticles1(IWorldAccessor world, Vec3d pos, bool final)
		{
			// Emits on about one call in five unless final.
			if (final || world.Rand.NextDouble() > 0.8)
			{
				int brightness = 100 + world.Rand.Next(10);
				// Moves the emission box a quarter block toward -X and -Z of pos.
				particlesSmoke1.MinPos = pos.Add(-0.25, 0, -0.25);				

				// Gray at brightness 100-109. The assignment below replaces this with the same
				// gray at alpha 150, which is the color that spawns.
				particlesSmoke1.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(0, 0, brightness));
				particlesSmoke1.MinSize = 0.2f;
				particlesSmoke1.ParticleModel = EnumParticleModel.Quad;
				particlesSmoke1.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150f);

				particlesSmoke1.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(0, 0, brightness, 150));
				world.SpawnParticles(particlesSmoke1);
			}
		}
		// SMOKE PARTICLES - YELLOW SMOKE
		private void SpawnParticles2(IWorldAccessor world, Vec3d pos, bool final)
		{
			if (final || world.Rand.NextDouble() > 0.8)
			{
				int brightness = 100 + world.Rand.Next(10);
				particlesSmoke2.MinPos = pos.Add(-0.25, 0, -0.25);
				// Hue 25 at high saturation. The assignment below replaces it with the same hue at
				// saturation 255 and alpha 150 before spawning.
				particlesSmoke2.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(25, 225, brightness));
				particlesSmoke2.MinSize = 0.2f;
				particlesSmoke2.ParticleModel = EnumParticleModel.Quad;
				particlesSmoke2.OpacityEvolve = EvolvingNatFloat.create(EnumTransformFunction.LINEAR, -150f);

				particlesSmoke2.Color = ColorUtil.ReverseColorBytes(ColorUtil.HsvToRgba(25, 255, brightness, 150));

				world.SpawnParticles(particlesSmoke2);
			}
		}
	}
}
