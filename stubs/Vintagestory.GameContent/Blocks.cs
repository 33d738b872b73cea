// Stand-in of the game's API (Vintagestory.GameContent), written from this project's calls: block
// classes the project tells apart, containers with inventories, animated block entities, rooms
// and the sign-text renderer.
using System;
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent
{
    public class BlockLantern : Block { }
    public class BlockContainer : Block { }
    public class BlockGenericTypedContainer : Block { }
    public class BlockTrough : Block { }
    public class BlockFruitPress : Block { }
    public class BlockQuern : Block { }

    /// <summary>A block entity holding an inventory, saved with it.</summary>
    public abstract class BlockEntityContainer : BlockEntity
    {
        public virtual InventoryBase Inventory => null;
        public abstract string InventoryClassName { get; }

        public override void ToTreeAttributes(ITreeAttribute tree)
        {
            base.ToTreeAttributes(tree);
            var inventoryTree = new TreeAttribute();
            Inventory?.ToTreeAttributes(inventoryTree);
            tree.SetAttribute("inventory", inventoryTree);
        }

        public override void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldForResolving)
        {
            base.FromTreeAttributes(tree, worldForResolving);
            var inventoryTree = tree.GetTreeAttribute("inventory");
            if (inventoryTree != null) Inventory?.FromTreeAttributes(inventoryTree);
        }
    }

    /// <summary>A container a player opens with a right click; invDialog is its open dialog.</summary>
    public abstract class BlockEntityOpenableContainer : BlockEntityContainer
    {
        protected GuiDialogBlockEntity invDialog;

        public abstract bool OnPlayerRightClick(IPlayer byPlayer, BlockSelection blockSel);
    }

    /// <summary>An input and an output slot.</summary>
    public class InventoryQuern : InventoryGeneric
    {
        public InventoryQuern(string inventoryID, ICoreAPI api) : base(2, inventoryID, api) { }
    }

    /// <summary>Gives a block entity animations ("Animatable").</summary>
    public class BEBehaviorAnimatable : BlockEntityBehavior
    {
        public BlockEntityAnimationUtil animUtil;

        public BEBehaviorAnimatable(BlockEntity blockentity) : base(blockentity) { }

        public override void Initialize(ICoreAPI api, JsonObject properties)
        {
            base.Initialize(api, properties);
            animUtil = new BlockEntityAnimationUtil(api, Blockentity);
        }
    }

    /// <summary>Keeps which animations of a block entity run; the animator exists once initialised (on the client).</summary>
    public class BlockEntityAnimationUtil
    {
        private readonly ICoreAPI api;
        private readonly BlockEntity blockEntity;
        public Dictionary<string, AnimationMetaData> activeAnimationsByAnimCode = new Dictionary<string, AnimationMetaData>();
        public IAnimator animator;

        public BlockEntityAnimationUtil(ICoreAPI api, BlockEntity blockEntity)
        {
            this.api = api;
            this.blockEntity = blockEntity;
        }

        public void InitializeAnimator(string cacheDictKey, Shape shape = null, ITexPositionSource texSource = null, Vec3f rotationDeg = null)
        {
            animator = new RecordedAnimator(activeAnimationsByAnimCode);
        }

        public bool StartAnimation(AnimationMetaData meta)
        {
            activeAnimationsByAnimCode[meta.Code] = meta;
            return true;
        }

        public void StopAnimation(string code) => activeAnimationsByAnimCode.Remove(code);

        private class RecordedAnimator : IAnimator
        {
            private readonly Dictionary<string, AnimationMetaData> active;
            public RecordedAnimator(Dictionary<string, AnimationMetaData> active) { this.active = active; }
            public int ActiveAnimationCount => active.Count;
        }
    }

    /// <summary>Where a position is enclosed; the stand-in's world has no rooms.</summary>
    public class Room
    {
    }

    public class RoomRegistry : ModSystem
    {
        public Room GetRoomForPosition(BlockPos pos) => new Room();
    }

    public class TextAreaConfig
    {
    }

    /// <summary>Draws a sign's text on a block face.</summary>
    public class BlockEntitySignRenderer : IRenderer
    {
        protected ICoreClientAPI api;
        protected BlockPos pos;
        protected int TextWidth = 200;
        /// <summary>Radians about the vertical axis.</summary>
        protected float rotY;

        public BlockEntitySignRenderer(BlockPos pos, ICoreClientAPI api, TextAreaConfig config)
        {
            this.pos = pos;
            this.api = api;
        }

        public double RenderOrder => 0.5;
        public int RenderRange => 24;
        public virtual void OnRenderFrame(float deltaTime, EnumRenderStage stage) { }
        public virtual void Dispose() { }
    }

    /// <summary>
    /// Draws an entity's shape with its textures; the stand-in keeps the textures by code, built
    /// again each frame (and when the entity's shape is marked modified).
    /// </summary>
    public class EntityShapeRenderer : EntityRenderer
    {
        public readonly Dictionary<string, AssetLocation> Textures = new Dictionary<string, AssetLocation>();

        public EntityShapeRenderer(Entity entity, ICoreClientAPI api) : base(entity, api)
        {
            TesselateShape();
        }

        public virtual void TesselateShape() { }

        public override void OnRenderFrame(float deltaTime, EnumRenderStage stage)
        {
            if (stage == EnumRenderStage.Opaque) TesselateShape();
        }
    }
}
