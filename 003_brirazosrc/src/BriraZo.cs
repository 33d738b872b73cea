/*
 * Registers the mod's content with the game on each side that loads it. Start loads the mod config
 * into a static field, then registers item, block, block entity, entity and mountable classes by
 * their code names. The client side adds the hotkeys for opening the machine dialog and for
 * driving, plus the machine entity renderer. The server side adds nothing beyond the base class.
 */
using brirazo.src.common.item.rideableaccessories.basic;
using brirazo.src.common;
using brirazo.src.common.entity;
using brirazo.src.common.entity.features.systems;
using brirazo.src.common.entity.thrown;
using brirazo.src.common.item;
using brirazo.src.common.item.wipdisabled;
using brirazo.src.client;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace brirazo.src
{
    public class BriraZo : ModSystem
    {
        /// <summary>
        /// Stays null until Start assigns it, so any read before the mod has started sees null.
        /// </summary>
        public static VMModConfig config = null;

        public override void Start(ICoreAPI api)
        {
            base.Start(api);
            // Start runs on both client and server, so each side loads and holds its own copy of
            // the config. The load comes before the registrations below.
            config = VMModConfig.Load(api);
            
            // Each class is registered under its own NAME constant. Item assets whose class field
            // holds that string are created as the matching type.
            api.RegisterItemClass(ItemGeneric.NAME, typeof(ItemGeneric));
            api.RegisterItemClass(ItemGenericBig.NAME, typeof(ItemGenericBig));

            api.RegisterItemClass(ItemToolArcSpanner.NAME, typeof(ItemToolArcSpanner));

            api.RegisterItemClass(ItemMachineChassis.NAME, typeof(ItemMachineChassis));


            api.RegisterItemClass(ItemPanelConstructionKit.NAME, typeof(ItemPanelConstructionKit));
            api.RegisterItemClass(ItemMetalConstructionKit.NAME, typeof(ItemMetalConstructionKit));
            api.RegisterItemClass(ItemClothConstructionKit.NAME, typeof(ItemClothConstructionKit));
            api.RegisterItemClass(ItemMachineComplete.NAME, typeof(ItemMachineComplete));


            api.RegisterItemClass(ItemPanelDetailingKit.NAME, typeof(ItemPanelDetailingKit));
            api.RegisterItemClass(ItemMetalDetailingKit.NAME, typeof(ItemMetalDetailingKit));
            api.RegisterItemClass(ItemClothDetailingKit.NAME, typeof(ItemClothDetailingKit));
            api.RegisterItemClass(ItemFrameDetailingKit.NAME, typeof(ItemFrameDetailingKit));

            api.RegisterItemClass(ItemAdminTool.NAME, typeof(ItemAdminTool));

            api.RegisterItemClass(ItemMachineSchematic.NAME, typeof(ItemMachineSchematic));

            api.RegisterItemClass(ItemBasicIgnitionKeyVM.NAME, typeof(ItemBasicIgnitionKeyVM));
            api.RegisterItemClass(ItemBasicLockingKeyVM.NAME, typeof(ItemBasicLockingKeyVM));
            api.RegisterItemClass(ItemBasicRidingSeatVM.NAME, typeof(ItemBasicRidingSeatVM));
            api.RegisterItemClass(ItemBasicStorageContainerVM.NAME, typeof(ItemBasicStorageContainerVM));
            api.RegisterItemClass(ItemBasicTemporalAssemblyVM.NAME, typeof(ItemBasicTemporalAssemblyVM));
            api.RegisterItemClass(ItemBasicSpeedAdapterVM.NAME, typeof(ItemBasicSpeedAdapterVM));
            api.RegisterItemClass(ItemBasicEngineBatteryVM.NAME, typeof(ItemBasicEngineBatteryVM));
            api.RegisterItemClass(ItemBasicRidingSeatVM.NAME, typeof(ItemBasicRidingSeatVM));
            // The temporal assembly that sets a machine's type from its storage's assembly slot.
            api.RegisterItemClass(ItemTemporalAssembly.NAME, typeof(ItemTemporalAssembly));

            // The charger block and its block entity are registered as a pair so the block can
            // have a block entity of its own type.
            api.RegisterBlockClass(BlockMachineChargerVM.NAME, typeof(BlockMachineChargerVM));
            api.RegisterBlockEntityClass(BlockEntityMachineChargerVM.NAME, typeof(BlockEntityMachineChargerVM));

            api.RegisterEntity(EntityMachineThrown.NAME, typeof(EntityMachineThrown));
            api.RegisterEntity(EntityMachineChassis.NAME, typeof(EntityMachineChassis));
            api.RegisterEntity(EntityMachineComplete.NAME, typeof(EntityMachineComplete));
            // This entity is registered under a literal code rather than a NAME constant, so
            // renaming the type leaves its registered code unchanged.
            api.RegisterEntity("EntityMountableConstruction", typeof(EntityMountableConstruction));

            // Mountable lookups under the EntityMountableSeat code call
            // EntityRideableSeat.GetMountable to build the mountable object.
            api.RegisterMountable(EntityMountableSeat.NAME, EntityRideableSeat.GetMountable);
        }

        /// <summary>
        /// Adds no server-only setup; all shared registration already happened in Start.
        /// </summary>
        public override void StartServerSide(ICoreServerAPI api)
        {
            base.StartServerSide(api);
        }

        public override void StartClientSide(ICoreClientAPI api)
        {
            base.StartClientSide(api);

            // The R key opens the machine dialog through SystemMachineGUI.OpenForRider. The
            // handler must be set under the same code that was registered here.
            api.Input.RegisterHotKey("hotkey-opendialog_vcm", Lang.Get("brirazo:hotkey-opendialog"), GlKeys.R, HotkeyType.CharacterControls);
            // The key combination argument is ignored, and the handler returns whatever
            // OpenForRider returns.
            api.Input.SetHotKeyHandler("hotkey-opendialog_vcm", (KeyCombination _) => SystemMachineGUI.OpenForRider(api));

            // The driving and skill keys KeyInput reads while a player drives a machine. Reading a
            // code that was never registered throws, so all of them are registered here.
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVEFORWARD, Lang.Get("brirazo:hotkey-moveforward"), GlKeys.W, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVEBACKWARD, Lang.Get("brirazo:hotkey-movebackward"), GlKeys.S, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVETURNLEFT, Lang.Get("brirazo:hotkey-moveturnleft"), GlKeys.A, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVETURNRIGHT, Lang.Get("brirazo:hotkey-moveturnright"), GlKeys.D, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVEUP, Lang.Get("brirazo:hotkey-moveup"), GlKeys.Space, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_MOVEDOWN, Lang.Get("brirazo:hotkey-movedown"), GlKeys.ShiftLeft, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_SPRINT, Lang.Get("brirazo:hotkey-sprint"), GlKeys.ControlLeft, HotkeyType.CharacterControls);
            api.Input.RegisterHotKey(VMReferences.HOTKEY_MACHINE_ABILITY, Lang.Get("brirazo:hotkey-ability"), GlKeys.F, HotkeyType.CharacterControls);

            // Renderers exist only on the client, so the renderer class is registered here and not
            // in Start. Entity types that name ShapeEntityMachineRenderer are drawn by this type.
            api.RegisterEntityRendererClass("ShapeEntityMachineRenderer", typeof(ShapeEntityMachineRenderer));
        }

        /// <summary>
        /// Returning true loads the system on both client and server. Each side then runs Start and
        /// its own side-specific setup.
        /// </summary>
        public override bool ShouldLoad(EnumAppSide side)
        {
            return true;
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
