/*
 * Block entity for a charger that reuses a quern inventory and drives its visuals and info text
 * from the speed of an attached mechanical power network. CreateBehaviors fetches the mechanical
 * power consumer behavior and hooks its connect and disconnect callbacks, which set the automated
 * flag that GrindSpeed reads. Initialize ties the inventory to the block position, registers a
 * half-second tick and, on the client only, sets up the animator. The tick, the charging check and
 * the block info text all compare the consumer's TrueSpeed against 0.15 to choose between the
 * charging and idle presentation.
 */
using System;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;
using Vintagestory.GameContent.Mechanics;


namespace brirazo.src.common
{
    public class BlockEntityMachineChargerVM : BlockEntityOpenableContainer
    {
        public static string NAME { get; } = "BlockEntityMachineChargerVM";

        MeshData plane;
        internal InventoryBase inventory;

        /// <summary>
        /// Both accessors yield null when the block entity has no animatable behavior, which is why
        /// OnTesselation reaches animUtil through null-conditional access.
        /// </summary>
        BEBehaviorAnimatable? beba => GetBehavior<BEBehaviorAnimatable>();
        BlockEntityAnimationUtil? animUtil => beba?.animUtil;
        /// <summary>
        /// Reports the network's TrueSpeed only while the consumer is connected and attached to a
        /// network; in every other case it reports 0, whatever speed mpc holds.
        /// </summary>
        public float GrindSpeed
        {
            get
            {
                if (automated)
                {
                    if (mpc.Network != null)
                    {
                        return mpc.TrueSpeed;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Set to true by the consumer's OnConnected callback and back to false by OnDisconnected.
        /// </summary>
        bool automated;

        public BEBehaviorMPConsumer mpc;
        public override string InventoryClassName { get => "machinecharger"; }
        public virtual string DialogTitle => Lang.Get("Machine Charger");
         

        public override InventoryBase Inventory => inventory;

        public BlockEntityMachineChargerVM()
        {
            // The inventory starts with no id or api and gets both later through LateInitialize;
            // SlotModified is subscribed here so that every slot change reaches OnSlotModifid.
            inventory = new InventoryQuern(null, null);
            inventory.SlotModified += OnSlotModifid;
        }

        public override void Initialize(ICoreAPI api)
        {
            base.Initialize(api);
            // The id embeds the position, so a charger at 10, 64, -3 gets
            // "machinecharger-10/64/-3" and chargers at different positions get distinct inventory
            // ids.
            inventory.LateInitialize(InventoryClassName + "-" + Pos.X + "/" + Pos.Y + "/" + Pos.Z, api);
            RegisterGameTickListener(Every500ms, 500);
            

            if (api.World.Side == EnumAppSide.Client)
            {
                // The shape's Y rotation is passed to the animator so the animation is oriented
                // the same way as the placed block.
                float rotY = Block.Shape.rotateY;
                animUtil.InitializeAnimator("machinechargervcm", null, null, new Vec3f(0, rotY, 0));
            }
        }

        private void Every500ms(float dt)
        {

            // The speed check is repeated every 500 ms, so the recharging animation starts or
            // stops within half a second of the speed crossing the threshold.
            if (this.CanStartChargingMachineBatteries())
            {
                animUtil.StartAnimation(new AnimationMetaData() { Animation = "recharging", Code = "recharging", AnimationSpeed = 1, EaseInSpeed = 1, EaseOutSpeed = 2, Weight = 1, BlendMode = EnumAnimationBlendMode.Add});
            }
            else
            {
                animUtil.StopAnimation("recharging");
            }
        }


        public override void CreateBehaviors(Block block, IWorldAccessor worldForResolve)
        {
            base.CreateBehaviors(block, worldForResolve);

            // When the block defines no consumer behavior, mpc stays null, no callbacks are hooked
            // and automated stays false.
            mpc = GetBehavior<BEBehaviorMPConsumer>();
            if (mpc != null)
            {
                mpc.OnConnected = delegate ()
                {
                    automated = true;
                };
                mpc.OnDisconnected = delegate ()
                {
                    automated = false;
                };
            }
        }


        void OnSlotModifid(int slotid)
        {
            // Re-reads the block at this position so the cached Block matches the world before the
            // entity is marked dirty.
            Block = Api.World.BlockAccessor.GetBlock(this.Pos);
            // Passing true only on the server asks clients to redraw after the slot change; on the
            // client the call passes false.
            MarkDirty(Api.Side == EnumAppSide.Server, null);
            // Marking the chunk modified makes the slot change part of the chunk's saved data; the
            // null-conditional skips the call when no chunk is returned.
            Api.World.BlockAccessor.GetChunkAtBlockPos(Pos)?.MarkModified();
        }
        public void onTick(float par)
        {

        }

        public override void ToTreeAttributes(ITreeAttribute tree)
        {
            base.ToTreeAttributes(tree);
        }

        public override void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldForResolving)
        {
            base.FromTreeAttributes(tree, worldForResolving);
        }

        public override bool OnPlayerRightClick(IPlayer byPlayer, BlockSelection blockSel)
        {
            // Reports the click as handled without opening an inventory dialog.
            return true;
        }

        public override void OnReceivedClientPacket(IPlayer player, int packetid, byte[] data)
        {
            base.OnReceivedClientPacket(player, packetid, data);
        }

        public override void OnReceivedServerPacket(int packetid, byte[] data)
        {
            base.OnReceivedServerPacket(packetid, data);
            switch (packetid)
            {
                // On packet 1001 the client closes this inventory for its own player and disposes
                // the dialog; resetting invDialog to null means any later open has to build a new
                // dialog.
                case 1001:
                    {
                        (Api.World as IClientWorldAccessor).Player.InventoryManager.CloseInventory(base.Inventory);
                        invDialog?.TryClose();
                        invDialog?.Dispose();
                        invDialog = null;
                        break;
                    }
            }
        }

        public override void OnBlockRemoved()
        {
            base.OnBlockRemoved();
        }

        public override void OnBlockBroken(IPlayer? byPlayer = null)
        {
            base.OnBlockBroken(byPlayer);
        }

        public override void OnBlockUnloaded()
        {
            base.OnBlockUnloaded();
        }


        public override bool OnTesselation(ITerrainMeshPool mesher, ITesselatorAPI tesselator)
        {
            mesher.AddMeshData(plane);
            // A true result suppresses the block's default static mesh while any animation is
            // active, so the animator draws the block; false lets the default mesh be drawn.
            if ((animUtil?.activeAnimationsByAnimCode.Count > 0 || (animUtil?.animator != null && animUtil.animator.ActiveAnimationCount > 0)))
            {
                return true;
            }
            return false;
        }

        public override void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc)
        {
            if (CanStartChargingMachineBatteries())
            {
                String[] lines = new String[] { Lang.Get("brirazo:blockinfo-machinecharger-recharging-1"), Lang.Get("brirazo:blockinfo-machinecharger-recharging-2"), Lang.Get("brirazo:blockinfo-machinecharger-recharging-3") };
                // The wait shrinks linearly with speed: with a tick time of 10 and a TrueSpeed of
                // 0.4, the result is 10 - 4 = 6, and the int cast truncates any fraction.
                int rechargeSeconds = (int)(BriraZo.config.MACHINE_FUELTICKTIME - (this.mpc.TrueSpeed * (float)BriraZo.config.MACHINE_FUELTICKTIME));

                // Whole seconds of elapsed time, taken modulo 3, rotate through the three lines
                // once per second; at 4500 ms, 4 % 3 = 1 selects the second line.
                dsc.AppendLine(lines[(int)(Api.World.ElapsedMilliseconds / 1000) % 3]);
                dsc.AppendLine(Lang.Get(""));
                dsc.AppendLine(Lang.Get("brirazo:blockinfo-machinecharger-poweroffmachinenearbytorechargebatteries"));
                dsc.AppendLine(Lang.Get(""));
                dsc.AppendLine(Lang.Get("brirazo:blockinfo-machinecharger-addsxchargeeveryx", BriraZo.config.MACHINE_FUELAMOUNT, rechargeSeconds));
            }
            else
            {
                String[] lines = new String[] { Lang.Get("brirazo:blockinfo-machinecharger-off-1"), Lang.Get("brirazo:blockinfo-machinecharger-off-2"), Lang.Get("brirazo:blockinfo-machinecharger-off-3") };

                dsc.AppendLine(lines[(int)(Api.World.ElapsedMilliseconds / 1000) % 3]);
                dsc.AppendLine(Lang.Get(""));
                dsc.AppendLine(Lang.Get("brirazo:blockinfo-machinecharger-unabletorechargemachines"));
                dsc.AppendLine(Lang.Get(""));
                dsc.AppendLine(Lang.Get("brirazo:blockinfo-machinecharger-insufficientmechanicalpower"));
            }
        }

        private bool CanStartChargingMachineBatteries()
        {
            // The comparison is strict, so a speed of exactly 0.15 does not count as charging.
            return this.mpc.TrueSpeed > 0.15;
        }
    }
}
