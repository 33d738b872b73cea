/*
 * A rideable machine entity built on EntityMountable that keeps most of its state in watched
 * attributes: power, lock, owner, broken flag, durability, battery charge and machine type.
 * Initialize wires up the SetupMachine subsystems and the SystemStorage inventory and starts their
 * tick listeners, and OnEntityDespawn stops them again. Each OnGameTick turns the ignition and
 * locking accessory slots into power and lock flags, powers down after a driverless delay, derives
 * the type from the temporal assembly in storage, and recharges from nearby charger blocks. It
 * then runs events, display and animations before the base tick. OnInteract and the client packet
 * handler refuse non-owners while the machine is locked, and ConvertMachineToItem packs the key
 * attributes onto an item stack.
 */
using Newtonsoft.Json.Linq;
using ProtoBuf;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using brirazo.src.common.entity.features;
using brirazo.src.common.item;
using brirazo.src.common.item.wipdisabled;
using brirazo.src.system;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Util;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity
{
	public class EntityMachineComplete : EntityMountable
	{
		public static string NAME { get; } = "EntityMachineComplete";

        /// <summary>
        /// Filled by RunNewAnimation with a clone of the entity's own animation data, or with a
        /// freshly built entry when no animation with that code exists.
        /// </summary>
        public AnimationMetaData animMeta;
		/// <summary>
		/// The machine's own storage inventory. It is separate from the rideable-accessory
		/// inventory, which holds the ignition, lock and battery items.
		/// </summary>
		public SystemStorage StorageVCM;
		/// <summary>
		/// Hub for the subsystems (fuel, durability, heater, particles, name, GUI, animation,
		/// events) that this entity calls into every tick.
		/// </summary>
		public SetupMachine MachineVCM;
		public int StorageSlots { get; set; }
		public double BlastRadius { get; set; }
		/// <summary>
		/// Server-side tick counter that spaces out the engine-running sound. See the end of
		/// OnGameTick.
		/// </summary>
		private int EngineOnSoundDelay { get; set; }
		/// <summary>
		/// Machine type stored as the int value of EMachineType. It is a watched attribute, so
		/// clients see the type the server derives in UpdateMachineType. It defaults to 0 when the
		/// attribute is absent.
		/// </summary>
		public int WA_MachineStatusTypeCurrent
		{
			get { return WatchedAttributes.GetInt("wa-machine-status-currenttype_vcm", 0); }
			set { WatchedAttributes.SetInt("wa-machine-status-currenttype_vcm", value); }
		}
		public int WA_MachineStatusTypeCounter
		{
			get { return WatchedAttributes.GetInt("wa-machine-status-currenttypecounter_vcm", 0); }
			set { WatchedAttributes.SetInt("wa-machine-status-currenttypecounter_vcm", value); }
		}
		/// <summary>
		/// World time in milliseconds when the driverless power-down timer last restarted. It
		/// restarts on every tick with a passenger or while powered off.
		/// </summary>
		private long lastCanPowerDownIfNoDriverTotalMs;
		/// <summary>
		/// World time in milliseconds of the last charger top-up, used to space charges by the
		/// interval derived from the charger's speed.
		/// </summary>
		private long lastCanRechargeFromMachineChargerTotalMs;
		/// <summary>
		/// Caching block accessor reused by the charger search on every tick. It is created in
		/// Initialize and disposed on despawn.
		/// </summary>
		private ICachingBlockAccessor blockAccess;
		/// <summary>
		/// Set when the idle timeout powers the machine down. It stops the ignition slot from
		/// turning the power back on until a player sits in the driver seat again.
		/// </summary>
		public bool IsNotAbleToStartAgain { get; set; }
		/// <summary>
		/// Indices into the rideable-accessory inventory. OnGameTick, OnInteract and
		/// UpdateMaxStoredEnergyCapByBattery read these slots by these numbers.
		/// </summary>
		public int RideableAccessoriesSlotDriverSeat = 0;
		public int RideableAccessoriesSlotLanternSlot = 3;
		public int RideableAccessoriesSlotBatterySlot = 4;
		public int RideableAccessoriesSlotIgnitionSlot = 5;
		public int RideableAccessoriesSlotLockingSlot = 6;

		//#################################################################
		//#################################################################
		public EntityMachineComplete()
		{
			AnimManager = new AnimationManager();
			StorageSlots = 64;
			BlastRadius = 4.0;
            EngineOnSoundDelay = 0;
            MachineVCM = new SetupMachine(this);
			// The inventory gets its final id only in Initialize, through LateInitialize with the
			// entity id.
			StorageVCM = new SystemStorage(this, StorageSlots, this.EntityId, this.Api);
		}
		public override float MaterialDensity { get { return 100; } }
		private BlockPos machinePos = new BlockPos(0);
		//#################################################################
		//#################################################################
		public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
		{
			// The base call must come first, because World, Api and the behaviors used by the
			// subsystems are set up there.
			base.Initialize(properties, api, InChunkIndex3d);
			MachineVCM.InitializeSystems();
			StorageVCM.InitializeInventory();
			// The inventory id embeds the entity id, so each machine gets its own inventory.
			this.StorageVCM.Inventory.LateInitialize("machineInventoryVCM-" + EntityId, Api);
			// These three tick listeners are unregistered in OnEntityDespawn. Registering them
			// anywhere else would need a matching unregister there.
			MachineVCM.FuelVCM.InitializeGameTickListener(api);
			MachineVCM.DurabilityVCM.InitializeGameTickListener(api);
			MachineVCM.HeaterVCM.InitializeGameTickListener(api);
			if (World.Api.Side == EnumAppSide.Server)
			{
				// Only the server writes initial watched attributes, and they sync to clients from
				// there.
				MachineVCM.SetWatchedAttributes();
				MachineVCM.DurabilityVCM.SetWatchedAttributes();
				// The counter defaults to 0 only when absent, so a value loaded from save
				// survives.
				if (!WatchedAttributes.HasAttribute("wa-machine-status-currenttypecounter_vcm"))
				{
					WatchedAttributes.SetInt("wa-machine-status-currenttypecounter_vcm", 0);
				}
			}
			// Both timers start at the current world time, so neither the idle power-down nor a
			// charger top-up fires on the very first tick.
			lastCanPowerDownIfNoDriverTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
			lastCanRechargeFromMachineChargerTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
			blockAccess = this.World.GetCachingBlockAccessor(false, false);
		}
		public override void OnEntitySpawn()
		{
			base.OnEntitySpawn();
			if (World.Api.Side == EnumAppSide.Server)
			{
				// Repeats the server-side attribute setup for a newly spawned machine, as in
				// Initialize.
				MachineVCM.SetWatchedAttributes();
				MachineVCM.DurabilityVCM.SetWatchedAttributes();
			}
		}
		public override bool ApplyGravity
		{
			get
			{
				// Computed on every read from the power, battery, broken and liquid state. See
				// CalculateAppliedGravity.
				return CalculateAppliedGravity();
			}
		}
		public override void OnAsyncParticleTick(float dt, IAsyncParticleManager manager)
		{
			base.OnAsyncParticleTick(dt, manager);
			// A broken machine always smokes, with the flag set to true. An intact machine smokes
			// with the flag set to false once active durability drops to 4 or below.
			if (MachineVCM.IsBroken())
			{
				MachineVCM.ParticlesVCM.RunParticlesMachineBrokenSmoke(this, manager, true);
			}
			else
			{
				if (MachineVCM.DurabilityVCM.GetDurabilityActive() <= 4)
				{
					MachineVCM.ParticlesVCM.RunParticlesMachineBrokenSmoke(this, manager, false);
				}
			}
		}
		public override void OnGameTick(float dt)
		{
			// Stop the vehicle dead in its tracks
			this.SidedPos.Motion.Set(new Vec3d(0d, 0d, 0d));
			// The broken check runs on both sides before any power or lock logic, so the rest of
			// the tick sees an up-to-date broken state.
			this.MachineVCM.BrokenVCM.CheckIfBroken();
			if (World.Side == EnumAppSide.Server)
			{
				// The temporal assembly in the storage sets the type, and the name follows it.
				UpdateMachineType();
				MachineVCM.NameVCM.FollowMachineState();
			}
			var seatable = this.GetBehavior<EntityBehaviorSeatable>();
			// The controller is cleared on every tick, and the driver is read from seat 0 below.
			seatable.Controller = null;
			var allseats = seatable.Seats;
			var vSeat = allseats[0] as EntityMountableSeat;
			var behavior = GetBehavior<EntityBehaviorRideableAccessories>();
			if (behavior != null)
			{
				// An empty ignition slot forces power off. A filled slot powers the machine on
				// only if it is off, running on battery charge, and not held off by the idle
				// timeout.
				if (behavior.Inventory[this.RideableAccessoriesSlotIgnitionSlot].Empty)
				{
					if (this.MachineVCM.IsPoweredOn())
					{
						WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
					}
				}
				else
				{
					if (!this.MachineVCM.IsPoweredOn() && this.MachineVCM.FuelVCM.IsUsingBatteryCharge())
					{
                        if (!IsNotAbleToStartAgain)
						{
							WatchedAttributes.SetBool("wa-machine-status-powered_vcm", true);
							IsNotAbleToStartAgain = false;
						}
					}
				}
				// The locked flag mirrors whether the locking slot holds an item. It is written
				// only when it changes.
				if (behavior.Inventory[this.RideableAccessoriesSlotLockingSlot].Empty)
				{
					if (WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false) == true)
					{
						WatchedAttributes.SetBool("wa-machine-status-locked_vcm", false);
					}
				}
				else
				{
					if (WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false) != true)
					{
						WatchedAttributes.SetBool("wa-machine-status-locked_vcm", true);
					}
				}
			}
			// Driverless idle shutdown. With no passenger in seat 0 and power on, the machine
			// turns off once the configured seconds have passed. For example, a setting of 30
			// gives 30000 ms. Any tick with a driver, or with power off, restarts the timer.
			if (vSeat.Passenger == null)
			{
				if (WatchedAttributes.GetBool("wa-machine-status-powered_vcm", false))
				{
					var timecounter = BriraZo.config.Machine_NoPlayerDrivingTurnOff * 1000;
					// TimeLapseCanPowerDownIfNoDriver returns true while the delay is still
					// running, so the negation means the delay has elapsed.
					if (!TimeLapseCanPowerDownIfNoDriver(timecounter))
					{
						WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
						lastCanPowerDownIfNoDriverTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
						// This blocks the ignition from turning the power straight back on during
						// the next tick. Only a player taking the driver seat clears it.
						IsNotAbleToStartAgain = true;
					}
				}
				else
				{
					lastCanPowerDownIfNoDriverTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
				}
			}
			else
			{
				lastCanPowerDownIfNoDriverTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
			}
			// These subsystem updates run before base.OnGameTick on every tick, on both sides.
			MachineVCM.EventsVCM.TriggeredEvent();
			CheckRechargeFromMachineRechargerBlock();
			MachineVCM.DisplayScreenInfoVCM.UpdateMachineDisplayFuelAmount();
			MachineVCM.AnimationVCM.RunSetupMachineAnimations();
			base.OnGameTick(dt);
			if (vSeat.Passenger != null)
			{
				if (vSeat.Passenger is EntityPlayer)
				{
					EntityPlayer masterPlayerPassenger = (EntityPlayer)vSeat.Passenger;
					// A player in the driver seat lifts the idle-timeout block on restarting.
					IsNotAbleToStartAgain = false;
					if (masterPlayerPassenger.World.Side == EnumAppSide.Server)
					{
						// The first player to ride a machine with no owner attribute becomes its
						// owner. This runs on the server only, because
						// NoCreatorAssignedFirstMounted casts to IServerPlayer.
						if (!WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
						{
							this.NoCreatorAssignedFirstMounted(masterPlayerPassenger);
						}
					}
					if (this.Api.Side == EnumAppSide.Client)
					{
						// The driver GUI opens only on the client of the player who is actually
						// seated.
						if (capi.World.Player.PlayerUID.Equals(masterPlayerPassenger.PlayerUID))
						{
							MachineVCM.MachineGuiVCM.OpenGUI(masterPlayerPassenger, StorageVCM.Inventory);
						}
					}
				}
			}
			if (MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge())
			{
				if (BriraZo.config.Machine_EngineRunningSounds == true)
				{
					if (this.World.Side == EnumAppSide.Server)
					{
						// The check comes before the increment. The first sound plays on the sixth
						// powered tick, when the counter reads 5. After that the reset to 0 and
						// the increment to 1 give one sound every fifth tick.
						if (EngineOnSoundDelay >= 5)
						{
							this.World.PlaySoundAt(new AssetLocation("brirazo:sounds/engineon"), this.SidedPos.XYZ.X, this.SidedPos.XYZ.Y, this.SidedPos.XYZ.Z, null, false, 16f, 0.25f);
							EngineOnSoundDelay = 0;
						}
						EngineOnSoundDelay += 1;
					}
				}
			}
		}
		public override void OnInteract(EntityAgent byEntity, ItemSlot itemslot, Vec3d hitPosition, EnumInteractMode mode)
		{
			var behavior = GetBehavior<EntityBehaviorRideableAccessories>();
			if (behavior != null)
			{
				// Selection box 0, or no selection, means the main body was hit. When the
				// accessory behavior exists, such clicks return here and reach none of the code
				// below. Higher boxes map to accessory slots after subtracting one.
				int selectionBoxIndex = (byEntity as EntityPlayer).EntitySelection?.SelectionBoxIndex ?? -1;
				if (selectionBoxIndex <= 0)
				{
					return;
				}
				int slotid = behavior.GetSlotIndexFromSelectionBoxIndex(selectionBoxIndex - 1);
				var slotItem = (slotid >= 0) ? behavior.Inventory[slotid] : null;
				if (slotItem == null)
				{
					return;
				}
				else
				{
					// Only the owner may interact with the locking slot. Others hear a thud,
					// played on the server, and get a denial message.
					if (slotItem.Inventory.GetSlotId(slotItem) == RideableAccessoriesSlotLockingSlot)
					{
                        if (byEntity is EntityPlayer)
						{
							var entityplayer = byEntity.World.PlayerByUid((byEntity as EntityPlayer).PlayerUID);
							if (!WatchedAttributes.GetString("wa-machine-status-owner_vcm", "noowner").Equals(entityplayer.PlayerUID))
							{
								if (byEntity.World.Side.IsServer()) byEntity.World.PlaySoundAt(new AssetLocation("game:sounds/thud"), this.SidedPos.XYZ.X, this.SidedPos.XYZ.Y, this.SidedPos.XYZ.Z, null, false, 16f, 1.0f);
								this.SendServerToPlayerMessage(entityplayer.Entity, "msg-entitymachinecomplete-accessdeniedmachinenotyours");
								return;
							}
						}
					}
					// Clicking a utility slot that holds a riding seat without Ctrl goes straight
					// to the base interaction. With Ctrl held it falls through to the checks
					// below.
					if (slotItem.Inventory.GetSlotId(slotItem) == RideableAccessoriesSlotUtilitySlot)
					{
						if (!slotItem.Empty)
						{
							if (slotItem.Itemstack.Collectible.Code.Path.Contains("-ridingseat"))
							{
								if (byEntity is EntityPlayer)
								{
									if (!(byEntity as EntityPlayer).Controls.CtrlKey)
									{
										base.OnInteract(byEntity, itemslot, hitPosition, mode);
										return;
									}
								}
							}
						}
					}
				}
			}
			// A locked machine rejects every other interaction from anyone but the owner. The thud
			// here plays on whichever side runs this, and the message is sent only from the
			// server.
			if (WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false))
			{
				if (byEntity is EntityPlayer)
				{
					var entityplayer = byEntity.World.PlayerByUid((byEntity as EntityPlayer).PlayerUID);
					if (!WatchedAttributes.GetString("wa-machine-status-owner_vcm", "noowner").Equals(entityplayer.PlayerUID))
					{
						byEntity.World.PlaySoundAt(new AssetLocation("game:sounds/thud"), this.SidedPos.XYZ.X, this.SidedPos.XYZ.Y, this.SidedPos.XYZ.Z, null, false, 16f, 1.0f);
						this.SendServerToPlayerMessage(entityplayer.Entity, "msg-entitymachinecomplete-accessdeniedmachineislocked");
						return;
					}
				}
			}
			// Attacks lower durability only while the machine is not broken, and only when the
			// config allows player damage.
			if (!WatchedAttributes.GetBool("wa-machine-status-broken_vcm", false))
			{
				if (mode == EnumInteractMode.Attack)
				{
					if (!BriraZo.config.Machine_PlayerDamageDurability)
					{
						return;
					}
					// Damage is attack power, or 0.5 bare-handed, scaled by the attacker's blended
					// melee stat and the mechanicals stat for mechanical entities.
					float dmg = (itemslot.Itemstack == null) ? 0.5f : itemslot.Itemstack.Collectible.GetAttackPower(itemslot.Itemstack);
					int dmgTier = (itemslot.Itemstack == null) ? 0 : itemslot.Itemstack.Collectible.ToolTier;
					dmg *= byEntity.Stats.GetBlended("meleeWeaponsDamage");
					if (this.Attributes.GetBool("isMechanical", false)) dmg *= byEntity.Stats.GetBlended("mechanicalsDamage");
					IPlayer plr = null;
					if (byEntity is EntityPlayer)
                    {
						if (!IsActivityRunning("invulnerable"))
                        {
							plr = (byEntity as EntityPlayer).Player;
							World.PlaySoundAt(new AssetLocation("sounds/block/anvil1"), this.ServerPos.X, this.ServerPos.Y, this.ServerPos.Z, plr, true, 32f, 1f);
							if (itemslot != null && itemslot.Itemstack != null) {
								ItemStack itemstack = itemslot.Itemstack;
								if (itemstack != null) {
									itemstack.Collectible.OnAttackingWith(byEntity.World, byEntity, this, itemslot);
								}
							}
						} 
					}
					// Damage particles are client-only and spawn only when damage exceeds 1, the
					// entity isn't invulnerable, and its properties enable spawnDamageParticles.
					// Ten cube particles in texture colours come from a 0.3-block cube around the
					// hit point.
					if (this.Api.Side == EnumAppSide.Client && dmg > 1.0f && !IsActivityRunning("invulnerable"))
					{
						bool spawnDamageParticles = base.Properties.Attributes != null && base.Properties.Attributes["spawnDamageParticles"].AsBool(false);

						if (spawnDamageParticles)
						{
							Vec3d pos = this.SidedPos.XYZ + hitPosition;
							Vec3d minPos = pos.AddCopy(-0.15, -0.15, -0.15);
							Vec3d maxPos = pos.AddCopy(0.15, 0.15, 0.15);

							int texid = base.Properties.Client.FirstTexture.Baked.TextureSubId;
							Vec3f aggregatedMotion = new Vec3f();

							for (int i = 0; i < 10; i++)
							{
								int color = ((ICoreClientAPI)this.Api).EntityTextureAtlas.GetRandomColor(texid);
								aggregatedMotion.Set(1 - 2f * (float)World.Rand.NextDouble(), 2f * (float)World.Rand.NextDouble(), 1 - 2f * (float)World.Rand.NextDouble());
								World.SpawnParticles(1, color, minPos, maxPos, aggregatedMotion, aggregatedMotion, 1.5f, 1, 0.25f + (float)World.Rand.NextDouble() * 0.25f, EnumParticleModel.Cube, plr);
							}
						}
					}
					var dmgsource = new DamageSource()
					{
						Source = ((byEntity as EntityPlayer).Player == null) ? EnumDamageSource.Entity : EnumDamageSource.Player,
						SourceEntity = byEntity,
						Type = EnumDamageType.BluntAttack,
						HitPosition = hitPosition,
						DamageTier = dmgTier
					};
					// The int cast truncates the damage. For example, 3.7 lowers health by 3,
					// while a bare-handed 0.5 with stats of 1 lowers it by 0. Health is written
					// directly to the watched attribute and is not routed through ReceiveDamage.
					WatchedAttributes.SetInt("wa-systemdurability-healthcurrent_vcm", WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0) - (int)dmg);
				}
			}
			if (mode == EnumInteractMode.Interact)
			{
				var seatable = this.GetBehavior<EntityBehaviorSeatable>();
				seatable.Controller = null;
				var allseats = seatable.Seats;
				var vSeat = allseats[0] as EntityMountableSeat;
				// Sneak-interact opens the storage GUI from outside. The item check first returns
				// early when the right hand holds a name changer or one of the four detailing
				// kits, as long as it is not a lock key. Any other item, or an empty hand,
				// continues.
				if (byEntity.Controls.Sneak)
				{
					if (!byEntity.RightHandItemSlot.Empty)
					{
						if (!(!(byEntity.RightHandItemSlot.Itemstack.Item is ItemNameChanger)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemPanelDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemMetalDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemClothDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemFrameDetailingKit)
						|| byEntity.RightHandItemSlot.Itemstack.Item is ItemLockKey))
						{
							return;
						}
					}
					if (World.Side == EnumAppSide.Client)
					{
						if (byEntity is EntityPlayer)
						{
							// A non-owner of a locked machine gets a denial message through the
							// client network channel instead of the GUI.
							if (WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false)
							&& !(byEntity as EntityPlayer).PlayerUID.Equals(WatchedAttributes.GetString("wa-machine-status-owner_vcm")))
							{
								NetworkHandler.clientChannel.SendPacket(new NetworkMessageSendMessgeToPlayer()
								{
									inputMessage = "msg-entitymachinecomplete-thismachineislockedyouarenottheowner"
								});
							}
							else
							{
								MachineVCM.MachineGuiVCM.OpenGUIPassengerFromOutside((EntityPlayer)byEntity, StorageVCM.Inventory);
							}
						}
					}
				}
				else
				{
					if (!byEntity.RightHandItemSlot.Empty)
					{
						// Same item filter as the sneak branch. Name changers and detailing kits
						// skip the base interaction, and anything else goes on to base.OnInteract.
						if (!(!(byEntity.RightHandItemSlot.Itemstack.Item is ItemNameChanger)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemPanelDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemMetalDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemClothDetailingKit)
						&& !(byEntity.RightHandItemSlot.Itemstack.Item is ItemFrameDetailingKit)
						|| byEntity.RightHandItemSlot.Itemstack.Item is ItemLockKey))
						{
							return;
						}
					}
					base.OnInteract(byEntity, itemslot, hitPosition, mode);
				}
			}
		}
		public override void FromBytes(BinaryReader reader, bool forClient)
		{
			base.FromBytes(reader, forClient);
			// Storage slots are restored only after the base has read the entity data.
			StorageVCM.LoadInventorySlots();
		}
		public override void ToBytes(BinaryWriter writer, bool forClient)
		{
			// Storage slots are saved before the base writes, so whatever SaveInventorySlots
			// records is in place when the entity is serialized.
			StorageVCM.SaveInventorySlots();
			base.ToBytes(writer, forClient);
		}
		public override void OnReceivedClientPacket(IServerPlayer player, int packetid, byte[] data)
		{
			// Packet ids below 1000 are inventory packets. Non-owners of a locked machine have
			// theirs dropped before they reach the inventory. Every packet also reaches the base
			// (the driver's machine keys).
			base.OnReceivedClientPacket(player, packetid, data);
			if (packetid < 1000)
			{
				if (WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false)
				&& !WatchedAttributes.GetString("wa-machine-status-owner_vcm", "noowner").Equals(player.PlayerUID))
				{
					return;
				}
				StorageVCM.Inventory.InvNetworkUtil.HandleClientPacket(player, packetid, data);
			}
		}
		public override void OnReceivedServerPacket(int packetid, byte[] data)
		{
			base.OnReceivedServerPacket(packetid, data);
			// Packet 1234 carries the whole storage inventory as a serialized TreeAttribute, which
			// replaces the client's copy.
			if (packetid == 1234)
			{
				TreeAttribute tree = new TreeAttribute();
				tree.FromBytes(data);
				StorageVCM.Inventory.FromTreeAttributes(tree);
			}
		}
		public override bool ShouldReceiveDamage(DamageSource damageSource, float damage)
		{
			base.ShouldReceiveDamage(damageSource, damage);
			return true;
		}
		public override void OnHurt(DamageSource dmgSource, float damage)
		{
			base.OnHurt(dmgSource, damage);
		}
		public override bool ReceiveDamage(DamageSource damageSource, float damage)
		{
			// The broken check runs first, so a machine whose durability has just run out is
			// already flagged broken when the test below reads the flag.
			if (WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0) >= 0)
			{
				this.MachineVCM.BrokenVCM.CheckIfBroken();
			}
			// Only heal damage, or damage to a broken machine that isn't invulnerable, reaches the
			// behaviors. Other damage to an intact machine returns false here and leaves
			// durability alone.
			if ((WatchedAttributes.GetBool("wa-machine-status-broken_vcm", false) && !IsActivityRunning("invulnerable")) || damageSource.Type == EnumDamageType.Heal)
			{
				if (ShouldReceiveDamage(damageSource, damage))
				{
					if (damageSource.Type != EnumDamageType.Heal)
					{
						// The counter and last amount go into watched attributes for non-heal
						// damage only.
						WatchedAttributes.SetInt("onHurtCounter", WatchedAttributes.GetInt("onHurtCounter") + 1);
						WatchedAttributes.SetFloat("onHurt", damage);
					}
					foreach (EntityBehavior behavior in SidedProperties.Behaviors)
					{
						// Each behavior gets the damage by ref, so an earlier behavior can change
						// the amount a later one sees.
						behavior.OnEntityReceiveDamage(damageSource, ref damage);
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;
		}
		public override void OnTesselation(ref Shape entityShape, string shapePathForLogging)
		{
			base.OnTesselation(ref entityShape, shapePathForLogging);
		}
		public override void OnEntityDespawn(EntityDespawnData despawn)
		{
			base.OnEntityDespawn(despawn);
			// The tick listeners started in Initialize stop with the machine.
			MachineVCM.FuelVCM.UnregisterGameTickListener(Api);
			MachineVCM.DurabilityVCM.UnregisterGameTickListener(Api);
			MachineVCM.HeaterVCM.UnregisterGameTickListener(Api);
			// The caching accessor from Initialize is disposed and cleared here, so nothing reuses
			// it after despawn.
			blockAccess?.Dispose();
			blockAccess = null;
		}
		public override string GetInfoText()
		{
			// The machine's own info text is appended on a new line after the base entity's text.
			return base.GetInfoText() + "\n" + OverheadDisplayInfo.GetCompleteMachineInfoText(this);
		}
		public override void CloseOutOfGUI()
		{
			base.CloseOutOfGUI();
			// Leaving the machine also closes the machine GUI opened by OnGameTick or OnInteract.
			MachineVCM.MachineGuiVCM.CloseGUI();
		}
        protected override void updateBoatAngleAndMotion(float dt)
        {
            base.updateBoatAngleAndMotion(dt);
        }
        public override Vec4d SeatsToMotion(float dt)
        {
            // Seat input becomes motion only while the machine is powered on with battery charge
            // and not broken. In that case a machine under gravity that is airborne and not in
            // liquid is also pushed down by 0.1 each call.
            if (MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge() && !MachineVCM.IsBroken() && MachineVCM.FuelVCM.IsUsingBatteryCharge())
            {
                if (ApplyGravity)
                {
                    if (!OnGround && !FeetInLiquid)
                    {
                        this.SidedPos.Motion.Add(new Vec3d(0, -0.1, 0));
                    }
                }
                return base.SeatsToMotion(dt);
            }
            else
            {
                // The base still runs when the machine can't drive, but its result is replaced by
                // a fixed vector.
                base.SeatsToMotion(dt);
                return new Vec4d(0, 0, -0.1f, 0);
            }
        }
        public override int MachineType()
        {
            // The current type comes from the watched attribute set by UpdateMachineType.
            return WA_MachineStatusTypeCurrent;
        }
		public override bool IsGroundMachineTooLow()
		{
			var counter_check = false;
			if (FindBlockUnderEntity(this, 0, 0, 0).Id == 0 && FindBlockUnderEntity(this, 0, -1, 0).Id == 0 && FindBlockUnderEntity(this, 0, -2, 0).Id == 0)
			{
				counter_check = false;
			}
			return counter_check;
		}
		public override bool IsGroundMachineTooHigh()
		{
			var counter_check = false;
			// True when the entity's block and the three below it are all air (Id 0), or when the
			// machine is not swimming and the block four down is still water.
			if (FindBlockUnderEntity(this, 0, 0, 0).Id == 0 && FindBlockUnderEntity(this, 0, -1, 0).Id == 0 && FindBlockUnderEntity(this, 0, -2, 0).Id == 0 && FindBlockUnderEntity(this, 0, -3, 0).Id == 0)
			{
				counter_check = true;
			}
			if (!Swimming && FindBlockUnderEntity(this, 0, -4, 0).Code.Path.Contains("water-still"))
			{
				counter_check = true;
			}
			return counter_check;
		}
        public override bool IsGroundMachineTooHighBringdown()
        {
			var counter_check = false;
			// A stricter air test than IsGroundMachineTooHigh, needing five air blocks, but a
			// looser water test that accepts still water four or five blocks down.
			if (FindBlockUnderEntity(this, 0, 0, 0).Id == 0 && FindBlockUnderEntity(this, 0, -1, 0).Id == 0 && FindBlockUnderEntity(this, 0, -2, 0).Id == 0 && FindBlockUnderEntity(this, 0, -3, 0).Id == 0 && FindBlockUnderEntity(this, 0, -4, 0).Id == 0)
			{
				counter_check = true;
			}
			if (!Swimming && (FindBlockUnderEntity(this, 0, -4, 0).Code.Path.Contains("water-still") || FindBlockUnderEntity(this, 0, -5, 0).Code.Path.Contains("water-still")))
			{
				counter_check = true;
			}
			return counter_check;
		}
		public Block FindBlockUnderEntity(Entity parEntity, int pointonhitboxX, int pointonhitboxY, int pointonhitboxZ)
		{
			// The position always comes from this entity's integer SidedPos, plus the offsets, in
			// dimension 0. The parEntity argument only supplies the world.
			return parEntity.World.BlockAccessor.GetBlock(new BlockPos(this.SidedPos.XYZInt.X + pointonhitboxX, this.SidedPos.XYZInt.Y + pointonhitboxY, this.SidedPos.XYZInt.Z + pointonhitboxZ, 0));
		}
		public override bool IsSeaMachineBelowAir()
		{
			// True when the block at the machine's own integer position is air (Id 0).
			if (FindBlockUnderEntity(this, 0, 0, 0).Id == 0)
			{
				return true;
			}
			return false;
		}
		public override bool IsSeaMachineAtWaterLine()
		{
			if (FeetInLiquid)
			{
				return true;
			}
			return false;
		}
		public override bool IsSeaMachineUnderWaterBobbing()
		{
			if (Swimming)
			{
				return true;
			}
			return false;
		}
		public void NoCreatorAssignedFirstMounted(EntityPlayer playerIn)
		{
			// Must run on the server, since the player is cast to IServerPlayer. Ownership is
			// stored as the player's UID.
			var intentiondriver = (IServerPlayer)playerIn.World.PlayerByUid(playerIn.PlayerUID);
			intentiondriver.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:msg-entitymachinecomplete-assigncreator"), EnumChatType.AllGroups);
			playerIn.World.PlaySoundAt(new AssetLocation("sounds/thud"), this.SidedPos.XYZ.X, this.SidedPos.XYZ.Y, this.SidedPos.XYZ.Z, null, false, 16f, 1.0f);
			WatchedAttributes.SetString("wa-machine-status-owner_vcm", intentiondriver.PlayerUID);
		}
        private void UpdateMachineType()
		{
			// An empty assembly slot, or an item there that is not a temporal assembly, resets the
			// type to basic.
			if (!StorageVCM.Inventory[StorageVCM.InventorySlotAssembly].Empty)
			{
				var curitemstack = StorageVCM.Inventory[StorageVCM.InventorySlotAssembly].Itemstack;
				var curitemType = StorageVCM.Inventory[StorageVCM.InventorySlotAssembly].Itemstack.Collectible.Code.Path;
				if (curitemstack.Item is ItemTemporalAssembly)
				{
					// The type is read from substrings of the item code path. Within a family,
					// later checks win, so a path with both darter and hauler ends as hauler. An
					// assembly path with no matching words leaves the type unchanged. Each write
					// is guarded so the watched attribute is set only when the value changes.
					if (curitemType.Contains("flying"))
					{
						if (curitemType.Contains("darter"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.flyingdarter) WA_MachineStatusTypeCurrent = (int)EMachineType.flyingdarter;
						}
						if (curitemType.Contains("carrier"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.flyingcarrier) WA_MachineStatusTypeCurrent = (int)EMachineType.flyingcarrier;
						}
						if (curitemType.Contains("hauler"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.flyinghauler) WA_MachineStatusTypeCurrent = (int)EMachineType.flyinghauler;
						}
					}
					if (curitemType.Contains("ground"))
					{
						if (curitemType.Contains("darter"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.grounddarter) WA_MachineStatusTypeCurrent = (int)EMachineType.grounddarter;
						}
						if (curitemType.Contains("carrier"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.groundcarrier) WA_MachineStatusTypeCurrent = (int)EMachineType.groundcarrier;
						}
						if (curitemType.Contains("hauler"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.groundhauler) WA_MachineStatusTypeCurrent = (int)EMachineType.groundhauler;
						}
					}
					if (curitemType.Contains("sea"))
					{
						if (curitemType.Contains("darter"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.seadarter) WA_MachineStatusTypeCurrent = (int)EMachineType.seadarter;
						}
						if (curitemType.Contains("carrier"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.seacarrier) WA_MachineStatusTypeCurrent = (int)EMachineType.seacarrier;
						}
						if (curitemType.Contains("hauler"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.seahauler) WA_MachineStatusTypeCurrent = (int)EMachineType.seahauler;
						}
					}
					if (curitemType.Contains("underwater"))
					{
						if (curitemType.Contains("darter"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.underwaterdarter) WA_MachineStatusTypeCurrent = (int)EMachineType.underwaterdarter;
						}
						if (curitemType.Contains("carrier"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.underwatercarrier) WA_MachineStatusTypeCurrent = (int)EMachineType.underwatercarrier;
						}
						if (curitemType.Contains("hauler"))
						{
							if (WA_MachineStatusTypeCurrent != (int)EMachineType.underwaterhauler) WA_MachineStatusTypeCurrent = (int)EMachineType.underwaterhauler;
						}
					}
				}
				else
				{
					if (WA_MachineStatusTypeCurrent != (int)EMachineType.basic) WA_MachineStatusTypeCurrent = (int)EMachineType.basic;
				}
            }
            else
            {
				if (WA_MachineStatusTypeCurrent != (int)EMachineType.basic) WA_MachineStatusTypeCurrent = (int)EMachineType.basic;
			}
		}
		private void NoTemporalAssemblyItemInSlotMachineShutdown()
		{
			var behavior = GetBehavior<EntityBehaviorRideableAccessories>();
			if (behavior != null)
			{
				if (behavior.Inventory[this.RideableAccessoriesSlotTemporalAssemblySlot].Empty)
				{
					if (WatchedAttributes.GetBool("wa-machine-status-powered_vcm", false))
					{
						WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
					}
				}
			}
		}
        private bool CalculateAppliedGravity()
        {
            var status = false;
            // Gravity is on unless the machine is intact, powered and running on battery. It is
            // also on when powered but not on battery. Being in liquid always turns it off. For
            // example, powered, intact and on battery gives false for both terms, so no gravity.
            if (!(!this.MachineVCM.IsBroken() && this.MachineVCM.IsPoweredOn() && this.MachineVCM.FuelVCM.IsUsingBatteryCharge())
            || (this.MachineVCM.IsPoweredOn() && !this.MachineVCM.FuelVCM.IsUsingBatteryCharge()))
            {
                status = true;
            }
            if (FeetInLiquid) status = false;
            return status;
        }
        public int GetIntByTypeMaxDurability()
		{
			// Starts from the basic maximum and overrides it by family and mode. Later checks win,
			// and any type not matched by the flying, ground or sea checks keeps the basic value.
			var output = BriraZo.config.Machine_Basic_MaxDurability;
			if (this.IsMachineTypeFlying())
			{
				if (this.IsMachineTypeDarter())
				{
					output = BriraZo.config.Machine_Flying_Darter_MaxDurability;
				}
				if (this.IsMachineTypeCarrier())
				{
					output = BriraZo.config.Machine_Flying_Carrier_MaxDurability;
				}
				if (this.IsMachineTypeHauler())
				{
					output = BriraZo.config.Machine_Flying_Hauler_MaxDurability;
				}
			}
			if (this.IsMachineTypeGround())
			{
				if (this.IsMachineTypeDarter())
				{
					output = BriraZo.config.Machine_Ground_Darter_MaxDurability;
				}
				if (this.IsMachineTypeCarrier())
				{
					output = BriraZo.config.Machine_Ground_Carrier_MaxDurability;
				}
				if (this.IsMachineTypeHauler())
				{
					output = BriraZo.config.Machine_Ground_Hauler_MaxDurability;
				}
			}
			if (this.IsMachineTypeSea())
			{
				if (this.IsMachineTypeDarter())
				{
					output = BriraZo.config.Machine_Sea_Darter_MaxDurability;
				}
				if (this.IsMachineTypeCarrier())
				{
					output = BriraZo.config.Machine_Sea_Carrier_MaxDurability;
				}
				if (this.IsMachineTypeHauler())
				{
					output = BriraZo.config.Machine_Sea_Hauler_MaxDurability;
				}
			}
			return output;
		}
		public int UpdateMaxStoredEnergyCapByBattery()
		{
			//default value
			int returnvalue = BriraZo.config.MACHINE_NOBATTERY_MAXBATTERYCAPACITY;
			var behavior = GetBehavior<EntityBehaviorRideableAccessories>();
			if (behavior != null)
			{
				if (!behavior.Inventory[this.RideableAccessoriesSlotBatterySlot].Empty)
				{
					if (behavior.Inventory[this.RideableAccessoriesSlotBatterySlot].Itemstack.Collectible.Code.Path.Contains("basicmachinerideableaccessories-enginebattery-basic"))
					{
						returnvalue = BriraZo.config.MACHINE_BASIC_MAXBATTERYCAPACITY;
					}
					if (behavior.Inventory[this.RideableAccessoriesSlotBatterySlot].Itemstack.Collectible.Code.Path.Contains("basicmachinerideableaccessories-enginebattery-advanced"))
					{
						returnvalue = BriraZo.config.MACHINE_ADVANCED_MAXBATTERYCAPACITY;
					}
					if (behavior.Inventory[this.RideableAccessoriesSlotBatterySlot].Itemstack.Collectible.Code.Path.Contains("basicmachinerideableaccessories-enginebattery-mastercraft"))
					{
						returnvalue = BriraZo.config.MACHINE_MASTERCRAFT_MAXBATTERYCAPACITY;
					}
				}
			}
			return returnvalue;
		}
        public string GetStringByTypeMachineNameType()
        {
            // Returns a GUI language key for the family. The default is gui-none, and the last
            // matching check wins.
            string machineTypeName = "gui-none";
            if (IsMachineTypeFlying())
            {
                machineTypeName = "gui-flying";
            }
            if (IsMachineTypeGround())
            {
                machineTypeName = "gui-ground";
            }
            if (IsMachineTypeSea())
            {
                machineTypeName = "gui-sea";
            }
			if (IsMachineTypeUnderwater())
			{
				machineTypeName = "gui-underwater";
			}
			return machineTypeName;
        }
        public string GetStringByTypeMachineNameMode()
        {
            // Returns a GUI language key for the mode, with the same last-match rule as the family
            // name.
            string machineTypeName = "gui-none";
            if (IsMachineTypeDarter())
            {
                machineTypeName = "gui-darter";
            }
            if (IsMachineTypeCarrier())
            {
                machineTypeName = "gui-carrier";
            }
            if (IsMachineTypeHauler())
            {
                machineTypeName = "gui-hauler";
            }
            return machineTypeName;
        }
        private bool TimeLapseCanPowerDownIfNoDriver(long time)
		{
			// Returns true while the window is still open. For example, with the last reset at
			// 10000 ms and a time of 30000, it stays true until world time passes 40000.
			if ((lastCanPowerDownIfNoDriverTotalMs + time) > MachineVCM.EntityMachineCore.World.ElapsedMilliseconds)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		private bool TimeLapseCanRechargeFromMachineCharger(long time)
		{
			// Same window test as above, using the charger timestamp.
			if ((lastCanRechargeFromMachineChargerTotalMs + time) > MachineVCM.EntityMachineCore.World.ElapsedMilliseconds)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		// Converts this machine entity back into its item form
		public void ConvertMachineToItem()
		{
			// kick passenger out of machine
			var seatable = this.GetBehavior<EntityBehaviorSeatable>();
			// Every seated agent is unmounted before the entity dies, so no one is left riding a
			// removed entity.
			seatable.Controller = null;
			var allseats = seatable.Seats;
			for (int i = 0; i < allseats.Length; i++)
			{
				if (allseats[i].Passenger != null)
				{
					if (allseats[i].Passenger is EntityAgent)
					{
						(allseats[i].Passenger as EntityAgent)?.TryUnmount();
					}
				}
			}
			// Owner, broken flag, durability, charge, textures, type and name are copied onto the
			// item, so placing it again can restore them.
			var itemstack = new ItemStack(World.GetItem(new AssetLocation("brirazo", "machinecomplete-basic")), quantity: 1);
            itemstack.Attributes.SetString("wa-machine-status-owner_vcm", WatchedAttributes.GetString("wa-machine-status-owner_vcm"));
			itemstack.Attributes.SetBool("wa-machine-status-broken_vcm", WatchedAttributes.GetBool("wa-machine-status-broken_vcm", false));
			itemstack.Attributes.SetInt("wa-systemdurability-healthcurrent_vcm", WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0));
			itemstack.Attributes.SetInt("fuel-batterycharge_vcm", WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0));
			itemstack.Attributes.SetString("a-detailingkit-texturepanel_vcm", WatchedAttributes.GetString("a-detailingkit-texturepanel_vcm"));
			itemstack.Attributes.SetString("a-detailingkit-texturemetal_vcm", WatchedAttributes.GetString("a-detailingkit-texturemetal_vcm"));
			itemstack.Attributes.SetString("a-detailingkit-texturecloth_vcm", WatchedAttributes.GetString("a-detailingkit-texturecloth_vcm"));
			itemstack.Attributes.SetString("a-detailingkit-textureframe_vcm", WatchedAttributes.GetString("a-detailingkit-textureframe_vcm"));
			itemstack.Attributes.SetInt("wa-machine-status-currenttype_vcm", WA_MachineStatusTypeCurrent);
			itemstack.Attributes.SetString("vcm-stored-name", WatchedAttributes.GetString("vcm-stored-name"));
			// The item spawns first, then the storage contents drop at the same spot, and only
			// then does the entity die.
			World.SpawnItemEntity(itemstack, this.SidedPos.XYZ);
			StorageVCM.Inventory.DropAll(this.SidedPos.XYZ);
			this.Die();
		}
		private void CheckRechargeFromMachineRechargerBlock()
		{
			// The integer cast sets the search centre from the machine's position on every tick on
			// both sides, but only the server uses it.
			machinePos.Set((int)this.SidedPos.X, (int)this.SidedPos.Y, (int)this.SidedPos.Z);
			if (World.Api.Side == EnumAppSide.Server)
			{
				// Charging happens only while the machine is powered off. Powering on, or leaving
				// the reach of every charger, clears both charger flags.
				if (!WatchedAttributes.GetBool("wa-machine-status-powered_vcm", false))
				{
					bool chargerInReach = false;
					var room = World.Api.ModLoader.GetModSystem<RoomRegistry>().GetRoomForPosition(machinePos);
					// The search covers a 5x5x5 cube, two blocks each way from the machine's
					// block.
					BlockPos searchFrom = machinePos.AddCopy(-2, -2, -2);
					BlockPos searchTo = machinePos.AddCopy(2, 2, 2);
					// Begin resets the caching accessor for this walk before WalkBlocks reads from
					// it.
					this.blockAccess.Begin();
					this.blockAccess.WalkBlocks(searchFrom, searchTo, delegate (Block block, int x, int y, int z)
					{
						if (block is BlockMachineChargerVM)
						{
							chargerInReach = true;
							if (!WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false))
							{
								WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger_vcm", true);
							}
							var bec = World.BlockAccessor.GetBlockEntity(new BlockPos(x, y, z, 0)) as BlockEntityMachineChargerVM;
							if (bec != null)
							{
								if (bec.mpc != null)
								{
									// A charger whose mechanical network is turning slower than
									// 0.15 sets the too-weak flag and adds no charge.
									if (bec.mpc.TrueSpeed < 0.15f)
									{
										if (!WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false))
										{
											WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", true);
										}
									}
									else
									{
										if (WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false))
										{
											WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false);
										}
										// Faster chargers give shorter intervals. For example,
										// with a tick time of 10 and a speed of 0.45, 10 - 4.5 =
										// 5.5, truncated to 5, gives 5000 ms between top-ups.
										var multiplierBonusSpeedToSeconds = BriraZo.config.MACHINE_FUELTICKTIME - (bec.mpc.TrueSpeed * BriraZo.config.MACHINE_FUELTICKTIME);
										long multiplierBonusSpeedToSecondsToLong = Convert.ToInt64((int)multiplierBonusSpeedToSeconds * 1000);
										if (!TimeLapseCanRechargeFromMachineCharger(multiplierBonusSpeedToSecondsToLong))
										{
											// Charge is added only below the cap and then clamped.
											// For example, 95 plus a tick of 10 with a cap of 100
											// gives 105, which is cut back to 100.
											if (WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) < UpdateMaxStoredEnergyCapByBattery())
											{
												WatchedAttributes.SetInt("fuel-batterycharge_vcm", WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) + MachineVCM.FuelVCM.MachineChargerRechargeTick);
												if (WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > UpdateMaxStoredEnergyCapByBattery())
												{
													WatchedAttributes.SetInt("fuel-batterycharge_vcm", UpdateMaxStoredEnergyCapByBattery());
												}
											}
											// Resetting the timestamp here means a second charger
											// found in the same walk must wait a full interval
											// again, unless that interval is zero or less.
											lastCanRechargeFromMachineChargerTotalMs = MachineVCM.EntityMachineCore.World.ElapsedMilliseconds;
										}
									}
								}
							}
						}
					}, false);
					// With no charger anywhere in the cube, both charger flags are cleared.
					if (!chargerInReach)
					{
						if (WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false))
						{
							WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false);
						}
						if (WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false))
						{
							WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false);
						}
					}
				}
				else
				{
					if (WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false))
					{
						WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger_vcm", false);
					}
					if (WatchedAttributes.GetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false))
					{
						WatchedAttributes.SetBool("wa-systemfuel-battery-rechargefromcharger-tooweak_vcm", false);
					}
				}
			}
		}
		private void RunNewAnimation(string animIn, float speedIn)
		{
			// Uses a clone of the entity's configured animation so the speed change doesn't alter
			// the shared properties. An unknown code gets a new entry with ease speeds of 1.
			animMeta = Properties.Client.Animations.FirstOrDefault((AnimationMetaData meta) => meta.Code == animIn);
			if (animMeta != null)
			{
				animMeta = animMeta.Clone();
				animMeta.AnimationSpeed = speedIn;
			}
			else
			{
				animMeta = new AnimationMetaData
				{
					Code = animIn,
					Animation = animIn,
					AnimationSpeed = speedIn
				}.Init();
				animMeta.EaseInSpeed = 1f;
				animMeta.EaseOutSpeed = 1f;
			}
			if (animMeta != null)
			{
				AnimManager.StartAnimation(animMeta);
			}
		}
		private void SendServerToPlayerMessage(EntityPlayer byEntityIn, string messageIn)
		{
			// Does nothing on the client, so callers that run on both sides send the chat message
			// only once, from the server.
			if (World.Side == EnumAppSide.Server)
			{
				if (byEntityIn != null)
				{
					var byPlayer = (IServerPlayer)byEntityIn.World.PlayerByUid(byEntityIn.PlayerUID);
					// Message keys are looked up in the brirazo language domain.
					byPlayer.SendMessage(GlobalConstants.GeneralChatGroup, Lang.Get("brirazo:" + messageIn), EnumChatType.AllGroups);
				}
			}
		}
	}
}
