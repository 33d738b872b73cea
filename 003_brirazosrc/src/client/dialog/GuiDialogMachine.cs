/*
 * Shows the client-side menu for one machine entity as a set of GUI composers built from the
 * machine's inventory and its watched attributes. Opening the dialog subscribes to slot changes
 * and composes the screen. Each 3D frame then re-reads the assembly slot and the four storage-box
 * slots into the carrier, hauler and row flags, rebuilds every screen when those flags change, and
 * recomposes the overlay of health, charge and recharge lights on top of the main composer. Item
 * moves in the slot grids go to the server as entity packets through DoSendPacket, and the buttons
 * send messages on NetworkHandler.clientChannel. Closing unsubscribes and tells the server the
 * inventory is closed.
 */
using Cairo;
using System;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;
using rustboundmagic.src.client.dialog;
using brirazo.src.common.entity;
using brirazo.src.system;

#nullable disable

namespace brirazo.src.client.dialog
{
    /// <summary>
    /// Builds its screens as named composers ("vc-machinedialog-main", its overlay,
    /// "vcm-machinedialog-storagecrates" and "vcm-machinedialog-storagecrates-inventory"). Every
    /// rebuild writes to the same keys, so a screen of the same kind replaces the previous one
    /// rather than adding to it.
    /// </summary>
    public class GuiDialogMachine : GuiDialogGeneric
    {
        /// <summary>
        /// Shared by every slot grid here. The assembly, fuel and storage-box positions come from
        /// OwningEntity.StorageVCM, while the storage rows address slots 1 to 32 by literal index.
        /// </summary>
        private InventoryGeneric MachineInventory;
        /// <summary>
        /// Assigned with an as-cast, so the entity passed in must be an EntityMachineComplete.
        /// Every screen, the frame handler and the buttons read its attributes, StorageVCM and
        /// EntityId without a null check.
        /// </summary>
        private EntityMachineComplete OwningEntity;
        /// <summary>
        /// Only its PlayerUID is read, in IsInteractingPlayerOwner, to compare against the owner
        /// attribute.
        /// </summary>
        private EntityPlayer PlayerEntity;
        /// <summary>
        /// The value returned here gives this dialog's place in the GUI draw order.
        /// </summary>
        public override double DrawOrder
        {
            get
            {
                return 0.2;
            }
        }
        /// <summary>
        /// Set when the assembly item's code path contains "carrier", and cleared whenever the
        /// hauler flag is set, so at most one of the two holds after an update.
        /// </summary>
        private bool ItemslotHasCarrier { get; set; }
        /// <summary>
        /// Set when the assembly item's code path contains "hauler". With the carrier flag it picks
        /// which storage-box composer SetupDialogCompleteData adds.
        /// </summary>
        private bool ItemslotHasHauler { get; set; }
        /// <summary>
        /// The four ShouldShowInventory flags are kept one-hot by the frame handler: the one whose
        /// number matches the count of filled storage boxes is true, and all are false at zero.
        /// </summary>
        private bool ShouldShowInventory1 { get; set; }
        private bool ShouldShowInventory2 { get; set; }
        private bool ShouldShowInventory3 { get; set; }
        private bool ShouldShowInventory4 { get; set; }
        /// <summary>
        /// Divisor for the recharge cover height and upper bound for showing the cover. It is set
        /// once in the constructor from the configured fuel tick time.
        /// </summary>
        private float BatteryBarOverlayTimer { get; set; }
        /// <summary>
        /// Holds capi.ElapsedMilliseconds from the most recent compose of any screen.
        /// </summary>
        private long lastRedrawMs;
        /// <summary>
        /// Written by onTabClicked.
        /// </summary>
        private int curTab = 0;
        /// <summary>
        /// Column count for the SlotGrid bounds in the assembly layouts. The constructor overwrites
        /// it from its cols argument, which defaults to 4.
        /// </summary>
        private int cols = 1;
        /// <summary>
        /// Row count paired with cols in those SlotGrid bounds.
        /// </summary>
        private int rows = 1;
        //constructor
        public GuiDialogMachine(InventoryGeneric MachineInventoryIn, Entity OwningEntityIn, EntityPlayer playerIn, ICoreClientAPI capi, int rows = 4, int cols = 4) : base("machine-complete-primary-dialog", capi)
        {
            // The inventory is kept by reference, so slot changes made elsewhere show up here and
            // raise SlotModified.
            MachineInventory = MachineInventoryIn;
            OwningEntity = OwningEntityIn as EntityMachineComplete;
            this.PlayerEntity = playerIn;
            this.cols = cols;
            // Two fuel ticks minus one. For example, a MACHINE_FUELTICKTIME of 10 gives 19, so a
            // recharge timer of 19 yields a full 20-pixel cover and a timer of 0 yields none.
            this.BatteryBarOverlayTimer = ((float)BriraZo.config.MACHINE_FUELTICKTIME * 2f) - 1;
            // All storage flags start false. The first frame after opening derives them from the
            // inventory, and the rebuild check fires if any of them ends up true.
            this.ItemslotHasCarrier = false;
            this.ItemslotHasHauler = false;
            this.ShouldShowInventory1 = false;
            this.ShouldShowInventory2 = false;
            this.ShouldShowInventory3 = false;
            this.ShouldShowInventory4 = false;
        }

        /// <summary>
        /// Clears every composer and rebuilds the screens the machine's state calls for: anyone but
        /// the owner of a locked machine gets the locked screen; with the assembly slot empty the
        /// no-assembly screen takes the main one's place; otherwise the main screen, with the
        /// carrier's or hauler's storage boxes and the storage rows their filled boxes give. The
        /// overlay reappears on the next frame through OnBeforeRenderFrame3D.
        /// </summary>
        private void SetupDialogCompleteData()
        {
            // Dropping every composer first keeps a screen from an earlier state, such as the
            // hauler's storage boxes after the assembly item is removed, from staying on screen.
            ClearComposers();
            // The lock attribute defaults to false, so a machine whose attribute was never set is
            // treated as unlocked.
            if (OwningEntity.WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false) && !IsInteractingPlayerOwner())
            {
                SetupDialogLockedNotOwner();
                return;
            }
            // The assembly slot decides between the no-assembly layout and the main layout. The
            // storage screens below are only reached with an item in it.
            if (MachineInventory[OwningEntity.StorageVCM.InventorySlotAssembly].Empty)
            {
                SetupDialogNoAssembly();
                return;
            }
            SetupDialogMain();
            // Carrier machines use one 4-slot storage row whatever the count of filled boxes, so
            // any of the four row flags opens it.
            if (ItemslotHasCarrier)
            {
                SetupDialogStorageBoxCarrier();
                if (ShouldShowInventory1 || ShouldShowInventory2 || ShouldShowInventory3 || ShouldShowInventory4) { SetupDialogStorageCarrierInventory(); }
            }
            // Hauler screens all write the same composer key and the flags are one-hot, so at most
            // one row screen of 1 to 4 rows is composed.
            if (ItemslotHasHauler)
            {
                SetupDialogStorageBoxHauler();
                if (ShouldShowInventory1) { SetupDialogStorageBoxInventory1(); }
                if (ShouldShowInventory2) { SetupDialogStorageBoxInventory2(); }
                if (ShouldShowInventory3) { SetupDialogStorageBoxInventory3(); }
                if (ShouldShowInventory4) { SetupDialogStorageBoxInventory4(); }
            }
        }
        /// <summary>
        /// The storage flags as one number, so the frame handler can tell when they change.
        /// </summary>
        private int StorageScreensShown()
        {
            // Each flag takes its own bit. For example, a hauler with two filled boxes gives 2 | 8
            // = 10, and a carrier with one filled box gives 1 | 4 = 5.
            return (ItemslotHasCarrier ? 1 : 0) | (ItemslotHasHauler ? 2 : 0) | (ShouldShowInventory1 ? 4 : 0) | (ShouldShowInventory2 ? 8 : 0) | (ShouldShowInventory3 ? 16 : 0) | (ShouldShowInventory4 ? 32 : 0);
        }
        /// <summary>
        /// Recomposed every frame so the health, charge and recharge values read from watched
        /// attributes stay current. It positions itself relative to whichever main composer is
        /// present.
        /// </summary>
        private void SetupDialogMainOverlay()
        {
            // The slot padding used as a base offset in the text positions below.
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            int statusTop = 54;
            // A fixed child inside a parent that fits to its children sets the overlay's size. No
            // background is drawn for it, so only the bars, lights and texts show.
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, infoSectionHeight + 21.0d, 387d, 171.0d);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // The LeftMiddle alignment and its offset apply to the overlay's own bounds, which are
            // then given the main composer as parent.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.LeftMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding - 67, 0);

            int healthbarmargin = 10;
            // Read with a default of 0, so a machine without the attribute shows health 0 and
            // skips the health bar.
            int curhealth = OwningEntity.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0);
            // Scales health into 48 pixels (58 minus the 10-pixel margin). For example, 50 of a
            // maximum 100 gives 24. The float division does not throw when the maximum is 0; it
            // gives infinity or NaN.
            float healthBarWidth = (((float)curhealth / (float)OwningEntity.GetIntByTypeMaxDurability()) * (58 - healthbarmargin));
            // Charge as a share of the battery capacity, scaled to 55 pixels. For example, 300 of
            // 600 gives 27.5. The numerator is cast to float, so the result keeps its fraction.
            float chargeBarWidth = ((float)OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) / OwningEntity.UpdateMaxStoredEnergyCapByBattery()) * 55f;
            // Recharge timer as a share of BatteryBarOverlayTimer, scaled to 20 pixels. With a
            // divisor of 19, a timer of 19 gives 20 and a timer of 0 gives 0.
            float rechargeCoverHeight = ((float)OwningEntity.WatchedAttributes.GetInt("fuel-batterychargetimer_vcm", 0) / BatteryBarOverlayTimer) * 20;

            // These two offsets move the fuel bars and charge text as one group. For example, the
            // bar origin becomes (353 - 280, 92 + 102) = (73, 194).
            int xposition = -280;
            int yposition = 122 - 20 + 0;
            // Passed to CalcFuelTime, which does not read them.
            string fronttimecolor = "";
            string backtimecolor = "";

            // Both the health text and the health bar are placed from statusTop and pad.
            ElementBounds healthtextBounds = ElementBounds.Fixed(statusTop + pad + 15 + 3, pad + 58 + 0 + 40, 200, 25);
            ElementBounds energytextBounds = ElementBounds.Fixed(statusTop + pad + 15, pad + 58 + 56, 200, 25);
            ElementBounds fueltextBounds = ElementBounds.Fixed(statusTop + pad + 15, pad + 58 + 84, 200, 25);
            // The fuel bar's track has a fixed 50-pixel padding width. onDrawFuelBaseBarImage
            // paints it.
            ElementBounds baseBoundsBackgroundBar = ElementBounds.Fixed(353 + xposition, 92 + yposition).WithFixedPadding(50, 5);
            // Shares the track's origin, but its padding width is chargeBarWidth, so the coloured
            // bar drawn by onDrawFuelBarImage grows with the charge.
            ElementBounds baseBoundsFuelBar = ElementBounds.Fixed(353 + xposition, 92 + yposition).WithFixedPadding(chargeBarWidth, 5);
            // Every AddIf is decided here at compose time from the attributes of this frame. The
            // health bar appears only above zero health. The charge text uses a different color
            // once charge exceeds the battery cap. The fuel bar appears only above zero charge.
            // The green lamps need the machine unpowered with the fuel slot filled. The covers,
            // sized by rechargeCoverHeight and added after the lamps, need it unpowered with the
            // timer at or below BatteryBarOverlayTimer.
            Composers["vc-machinedialog-main-overlay"] =
                capi.Gui.CreateCompo("vc-machinedialog-main-overlay", DialogBoundsMain)
                .BeginChildElements(backgroundImageElementBoundsParent)
                    .AddStaticText(Lang.Get("Health") + ": " + curhealth + "/" + OwningEntity.GetIntByTypeMaxDurability(), CairoFont.WhiteDetailText(), healthtextBounds)
                    .AddStaticText(Lang.Get("Health") + ": " + curhealth + "/" + OwningEntity.GetIntByTypeMaxDurability(), CairoFont.WhiteDetailText(), healthtextBounds)
                    .AddStaticText(Lang.Get("Health") + ": " + curhealth + "/" + OwningEntity.GetIntByTypeMaxDurability(), CairoFont.WhiteDetailText(), healthtextBounds)
                    .AddIf(OwningEntity.WatchedAttributes.GetInt("wa-systemdurability-healthcurrent_vcm", 0) > 0)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(statusTop + 20, 120).WithFixedPadding(healthBarWidth, 5), onDrawDurabilityBarImage)
                    .EndIf()

                //LOW
                    .AddDynamicCustomDraw(baseBoundsBackgroundBar, onDrawFuelBaseBarImage)
                    .AddIf(OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) <= OwningEntity.UpdateMaxStoredEnergyCapByBattery())
                        .AddStaticText(CalcFuelTime(fronttimecolor, backtimecolor, OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0)), CairoFont.WhiteDetailText(), ElementBounds.Fixed(357 + pad + CalcFuelTimePosition() + xposition, 77 + pad - 7 + yposition, 90, 25))
                        .AddStaticText(CalcFuelTime(fronttimecolor, backtimecolor, OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0)), CairoFont.WhiteDetailText(), ElementBounds.Fixed(357 + pad + CalcFuelTimePosition() + xposition, 77 + pad - 7 + yposition, 90, 25))
                    .EndIf()
                    .AddIf(OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > OwningEntity.UpdateMaxStoredEnergyCapByBattery())
                        .AddStaticText(CalcFuelTime(fronttimecolor, backtimecolor, OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0)), CairoFont.WhiteDetailText().WithColor(ColorUtil.Hex2Doubles("#ff8484")), ElementBounds.Fixed(357 + pad + CalcFuelTimePosition() + xposition, 77 + pad - 7 + yposition, 90, 25))
                        .AddStaticText(CalcFuelTime(fronttimecolor, backtimecolor, OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0)), CairoFont.WhiteDetailText().WithColor(ColorUtil.Hex2Doubles("#ff8484")), ElementBounds.Fixed(357 + pad + CalcFuelTimePosition() + xposition, 77 + pad - 7 + yposition, 90, 25))
                    .EndIf()
                    .AddIf(OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > 0)
                    .AddDynamicCustomDraw(baseBoundsFuelBar, onDrawFuelBarImage)
                    .EndIf()

                //DYNAMIC MACHINE IS CHARGED
                    .AddIf(OwningEntity.WatchedAttributes.GetBool("wa-machine-status-powered_vcm", false) != true && !MachineInventory[OwningEntity.StorageVCM.InventorySlotFuel].Empty)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(219, 113+38).WithFixedPadding(7, 40), onDrawCanRechargeBatteryGreenLight)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(286, 113+38).WithFixedPadding(7, 40), onDrawCanRechargeBatteryGreenLight)
                    .EndIf()
                    .AddIf(OwningEntity.WatchedAttributes.GetBool("wa-machine-status-powered_vcm", false) != true && OwningEntity.WatchedAttributes.GetInt("fuel-batterychargetimer_vcm", 0) <= (int)BatteryBarOverlayTimer)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(219, 113+38).WithFixedPadding(7, rechargeCoverHeight), onDrawCanRechargeBatteryBlackCover)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(286, 113+38).WithFixedPadding(7, rechargeCoverHeight), onDrawCanRechargeBatteryBlackCover)
                    .EndIf()

                .EndChildElements();
            // Parenting to "vc-machinedialog-main" makes the overlay follow that composer. All
            // three main layouts write to that key, so one exists after each
            // SetupDialogCompleteData.
            Composers["vc-machinedialog-main-overlay"].Bounds.WithParent(Composers["vc-machinedialog-main"].Bounds);
            // The overlay composer is recreated under the same key each frame, replacing last
            // frame's.
            Composers["vc-machinedialog-main-overlay"].Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Layout used while the assembly slot is empty. It holds the assembly slot so an item can
        /// be placed, the fuel slot, the convert-to-item button, and the locking button, which
        /// appears only on an unbroken machine with an owner.
        /// </summary>
        private void SetupDialogNoAssembly()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            // These three values only offset the convert button and its icon. For example, the
            // button sits at (77 + 117, 0 + 62 + 0) = (194, 62) and the icon at (202, 68).
            int tabPosHigher = 77;
            int tabPosNoHigher = 0;
            int tabPos = 0;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, infoSectionHeight + 21.0d, 387d, 171.0d);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // Centered on screen and raised by 110 pixels; the main layout uses the same vertical
            // offset.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, -110);
            ElementBounds leftColumnBackgroundImageElementBounds = ElementBounds.Fixed(8d, testOrigHight + 15.0, 136, 136.0d);
            ElementBounds mainMenuTextElementBounds = ElementBounds.Fixed(pad + 60d, pad + 40, 200, 25);
            ElementBounds connectorBackgroundImageElementBounds = ElementBounds.Fixed(pad + 5, pad + 183.0d, 136, 82.0d);
            ElementBounds infoTextElementBounds = ElementBounds.Fixed(pad + 40d, pad + 188, 200, 25);
            // The grid's area comes from cols and rows, but only the single assembly slot is
            // placed in it.
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, cols, rows).WithFixedPosition(52d, 212);
            ElementBounds slotAssemblyRedPlateBarBoundary = ElementBounds.Fixed(40.0, pad + 185, 7, 65);
            ElementBounds slotAssemblyGreenPlateBarBoundary = ElementBounds.Fixed(105.0, pad + 185, 7, 65);
            ElementBounds metalpulsatingswitchbackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 35, 118, 70.0d);
            ElementBounds buttontextElementBounds = ElementBounds.Fixed(pad + 153 + 4, pad + 40, 120, 25);
            ElementBounds containerBackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 183, 248, 82.0d);
            ElementBounds itemMachineAssemblyElementBounds = ElementBounds.Fixed(pad + 172, pad + 199, 220, 60);
            ElementBounds convertBackgroundImageElementBounds = ElementBounds.Fixed(pad + 283.0d, pad + 35, 118, 136.0d);
            ElementBounds convertTextElementBounds = ElementBounds.Fixed(pad + 316, pad + 40, 55, 25);
            ElementBounds ignitionkeyslotElementBounds = ElementStdBounds.Slot(pad + 318, pad + 103 + 6);
            ElementBounds infoBackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 117, 118, 148.0d);
            ElementBounds infoTextElementBoundsLocking = ElementBounds.Fixed(pad + 184, pad + 122, 60, 25);
            // The assembly and fuel grids send their item moves through DoSendPacket. The convert
            // button runs OnConvertMachineToItem and the lock button OnToggleLocked. The lock
            // condition is checked once here, so a change to the broken or owner attribute shows
            // after the next rebuild.
            Composers["vc-machinedialog-main"] =
                capi.Gui.CreateCompo("vc-machinedialog-main", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                    .AddDialogTitleBar(Lang.Get("brirazo:gui-machine") + " " + Lang.Get("brirazo:gui-menu") + $" | ID: {OwningEntity.EntityId}", OnTitleBarClose, CairoFont.WhiteSmallText().WithWeight(FontWeight.Bold))
                    .BeginChildElements(backgroundImageElementBoundsParent)
                        //LEFT Background Image
                        .AddInset(leftColumnBackgroundImageElementBounds, 2, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-info"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Bold), mainMenuTextElementBounds)
                        .AddInset(connectorBackgroundImageElementBounds, 2, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-assembly"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Bold), infoTextElementBounds)
                        .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotAssembly }, gridSlotElementBounds, "slot-assembly")
                        .AddDynamicCustomDraw(ElementBounds.Fixed(39, 220).WithFixedPadding(10, 18), onDrawSlotAssemblyRed)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(104, 220).WithFixedPadding(41, 18), onDrawSlotAssemblyRed)
                        .AddDialogBG(slotAssemblyRedPlateBarBoundary, true, 1.0f)
                        .AddDialogBG(slotAssemblyGreenPlateBarBoundary, true, 1.0f)

                        //Mid Background Image
                        .AddInset(metalpulsatingswitchbackgroundImageElementBounds, 2, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-converttoitem"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Bold), buttontextElementBounds)
                        .AddSmallButton("     ", OnConvertMachineToItem, ElementBounds.Fixed(tabPosHigher + 117, tabPosNoHigher + 62 + tabPos).WithFixedPadding(10.0, 10.0), EnumButtonStyle.Small, "button-converttoitem")
                            .AddDynamicCustomDraw(ElementBounds.Fixed(tabPosHigher + 8 + 117, tabPosNoHigher + 68 + tabPos).WithFixedPadding(25, 25), onDrawIconConvertToItem)

                        //right background Image
                        .AddInset(convertBackgroundImageElementBounds, 1, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-battery"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Bold), convertTextElementBounds)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(296, 76+30).WithFixedPadding(50, 50), onDrawCanRechargeBattery)
                        .AddStaticText(Lang.Get("brirazo:gui-totalfueltime"), CairoFont.WhiteDetailText(), ElementBounds.Fixed(pad+311, pad + 58, 90, 25))
                        .AddStaticText(Lang.Get("brirazo:gui-totalfueltime"), CairoFont.WhiteDetailText(), ElementBounds.Fixed(pad + 311, pad + 58, 90, 25))
                        .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotFuel }, ignitionkeyslotElementBounds, "slot-fuel")
                        .AddInset(infoBackgroundImageElementBounds, 2, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-locking"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Bold), infoTextElementBoundsLocking)
                    //encase with secret locking button
                    .AddIf(OwningEntity.WatchedAttributes.GetBool("wa-machine-status-broken_vcm", false) != true && OwningEntity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
                        .AddSmallButton(Lang.Get("     "), OnToggleLocked, ElementBounds.Fixed(164, 144).WithFixedPadding(10.0, 10.0), EnumButtonStyle.Small, "button-locking")
                        .AddDynamicCustomDraw(ElementBounds.Fixed(225, 144).WithFixedPadding(41, 39), onDrawButtonBaseMetalImage)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(205, 160).WithFixedPadding(41, 39), onDrawButtonConnectorMetalImage)
                        .AddDynamicCustomDraw(ElementBounds.Fixed(172, 150).WithFixedPadding(25, 25), onDrawIconLocked)
                    .EndIf()

                    //info
                    .AddInset(containerBackgroundImageElementBounds, 2, 0.0f)
                    .AddStaticText(Lang.Get("brirazo:gui-noassemblyitem"), CairoFont.WhiteDetailText().WithWeight(FontWeight.Normal).WithColor([1.0, 0.0, 0.0]), itemMachineAssemblyElementBounds)
                    .EndChildElements()
                    .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// The only screen shown to a player who is not the owner of a locked machine. It holds an
        /// error text and no slots or buttons, so such a player cannot move the machine's items
        /// from here.
        /// </summary>
        private void SetupDialogLockedNotOwner()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, infoSectionHeight + 21.0d, 387d, 171.0d);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, -110);
            // The inset spans most of the dialog (396 by 230) so the error text sits inside one
            // panel.
            ElementBounds leftColumnBackgroundImageElementBounds = ElementBounds.Fixed(8d, testOrigHight + 15.0, 396, 230.0d);
            ElementBounds mainMenuTextElementBounds = ElementBounds.Fixed(pad + 60d, pad + 40, 200, 25);
            ElementBounds connectorBackgroundImageElementBounds = ElementBounds.Fixed(pad + 5, pad + 183.0d, 136, 82.0d);
            ElementBounds infoTextElementBounds = ElementBounds.Fixed(pad + 40d, pad + 188, 200, 25);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, cols, rows).WithFixedPosition(52d, 212);
            ElementBounds slotAssemblyRedPlateBarBoundary = ElementBounds.Fixed(40.0, pad + 185, 7, 65);
            ElementBounds slotAssemblyGreenPlateBarBoundary = ElementBounds.Fixed(105.0, pad + 185, 7, 65);
            ElementBounds metalpulsatingswitchbackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 35, 118, 70.0d);
            ElementBounds buttontextElementBounds = ElementBounds.Fixed(pad + 153 + 4, pad + 40, 120, 25);
            ElementBounds containerBackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 183, 248, 82.0d);
            ElementBounds itemMachineAssemblyElementBounds = ElementBounds.Fixed(pad + 32, pad + 109, 380, 60);
            ElementBounds convertBackgroundImageElementBounds = ElementBounds.Fixed(pad + 283.0d, pad + 35, 118, 136.0d);
            ElementBounds convertTextElementBounds = ElementBounds.Fixed(pad + 316, pad + 40, 55, 25);
            ElementBounds ignitionkeyslotElementBounds = ElementStdBounds.Slot(pad + 318, pad + 103 + 6);
            // Written to the main key like the other layouts, so the overlay that the frame
            // handler composes attaches to this screen too.
            Composers["vc-machinedialog-main"] =
                capi.Gui.CreateCompo("vc-machinedialog-main", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                    .AddDialogTitleBar(Lang.Get("brirazo:gui-machine") + " " + Lang.Get("brirazo:gui-menu") + $" | ID: {OwningEntity.EntityId}", OnTitleBarClose, CairoFont.WhiteSmallText().WithWeight(FontWeight.Bold))
                    .BeginChildElements(backgroundImageElementBoundsParent)

                        .AddInset(leftColumnBackgroundImageElementBounds, 2, 0.0f)
                        .AddStaticText(Lang.Get("brirazo:gui-lockednotownererror"), CairoFont.WhiteMediumText().WithWeight(FontWeight.Bold).WithColor([1.0, 0.0, 0.0]), itemMachineAssemblyElementBounds)

                    .EndChildElements()
                    .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Layout used once an assembly item is in place. It has a background image, the total fuel
        /// time and maximum capacity labels, the capacity value, and the fuel slot. The overlay
        /// adds the live values on top.
        /// </summary>
        private void SetupDialogMain()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(0.0d, 0.0d, 304, 166.0d);
            // Zero padding, so the background image at (0, 30) lines up with the dialog edge.
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(0);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // Unlike the other layouts, the horizontal offset is 0 rather than
            // DialogToScreenPadding.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(0, -110);
            ElementBounds leftColumnBackgroundImageElementBounds = ElementBounds.Fixed(8d, testOrigHight + 15.0, 136, 136.0d);
            ElementBounds mainMenuTextElementBounds = ElementBounds.Fixed(pad + 60d, pad + 40, 80, 25);
            ElementBounds connectorBackgroundImageElementBounds = ElementBounds.Fixed(pad + 5, pad + 183.0d, 136, 82.0d);
            ElementBounds infoTextElementBounds = ElementBounds.Fixed(pad + 40, pad + 188, 100, 25);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, cols, rows).WithFixedPosition(52d, 212);
            ElementBounds slotAssemblyRedPlateBarBoundary = ElementBounds.Fixed(40.0, pad + 185, 7, 65);
            ElementBounds slotAssemblyGreenPlateBarBoundary = ElementBounds.Fixed(105.0, pad + 185, 7, 65);
            ElementBounds metalpulsatingswitchbackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 35, 118, 70.0d);
            ElementBounds convertTextElementBounds = ElementBounds.Fixed(pad + 188, pad + 40, 50, 25);
            ElementBounds infoBackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 117, 118, 148.0d);
            ElementBounds infoTextElementBoundsLocking = ElementBounds.Fixed(pad + 184, pad + 122, 60, 25);
            ElementBounds storageTextElementBounds = ElementBounds.Fixed(pad + 170, pad + 188, 100, 25);
            ElementBounds gridSlotStorageElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, cols, rows).WithFixedPosition(191d, 212);
            ElementBounds slotStorageRedPlateBarBoundary = ElementBounds.Fixed(pad + 176, pad + 185, 7, 65);
            ElementBounds slotStorageGreenPlateBarBoundary = ElementBounds.Fixed(pad + 241, pad + 185, 7, 65);
            ElementBounds convertBackgroundImageElementBounds = ElementBounds.Fixed(pad + 283.0d, pad + 35, 118, 136.0d);

            //RIGHT BATTERY 
            ElementBounds powertextElementBounds = ElementBounds.Fixed(59, 62, 55, 25);
            ElementBounds totalFuelTextElementBounds = ElementBounds.Fixed(54, 118, 90, 25);
            ElementBounds currentMaxCapTextElementBounds = ElementBounds.Fixed(176, 61, 90, 25);
            // Shifts the capacity text right by the offset for its length. For example, a capacity
            // of 7200 seconds gives an offset of 3 and x = 179, while a capacity of 45 seconds
            // gives 32 and x = 208.
            ElementBounds currentMaxFuelCapTextElementBounds = ElementBounds.Fixed(176 + CalcFuelMaxTimePosition(OwningEntity.UpdateMaxStoredEnergyCapByBattery()), 79d, 90, 25);
            // The fuel slot used in this layout; the bounds after it are not placed in the
            // composer.
            ElementBounds ignitionkeyslotElementBoundsWindow = ElementStdBounds.Slot(195, 106);
            ElementBounds batteryTextElementBounds = ElementBounds.Fixed(pad + 315, pad + 188, 90, 25);
            ElementBounds ignitionkeyslotElementBounds = ElementStdBounds.Slot(pad + 318, pad + 209);
            ElementBounds inventoryBackgroundImageElementBounds = ElementBounds.Fixed(0.0d, 30, 304, 166.0d);

            // The capacity text is computed once per rebuild, unlike the overlay's charge text,
            // which is refreshed each frame.
            Composers["vc-machinedialog-main"] =
                capi.Gui.CreateCompo("vc-machinedialog-main", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                    .AddDialogTitleBar(Lang.Get("brirazo:gui-machine") + " " + Lang.Get("brirazo:gui-menu") + $" | ID: {OwningEntity.EntityId}", OnTitleBarClose, CairoFont.WhiteSmallText().WithWeight(FontWeight.Bold))
                    .BeginChildElements(backgroundImageElementBoundsParent)
                        .AddStaticImage(new AssetLocation("brirazo:dialogs/mainmachinemenu.png"), inventoryBackgroundImageElementBounds, Operator.Over)

                        .AddStaticText(Lang.Get("brirazo:gui-totalfueltime"), CairoFont.WhiteDetailText(), totalFuelTextElementBounds)
                        .AddStaticText(Lang.Get("brirazo:gui-totalfueltime"), CairoFont.WhiteDetailText(), totalFuelTextElementBounds)

                        .AddStaticText(Lang.Get("Max Capacity"), CairoFont.WhiteDetailText(), currentMaxCapTextElementBounds)
                        .AddStaticText(Lang.Get("Max Capacity"), CairoFont.WhiteDetailText(), currentMaxCapTextElementBounds)

                        .AddStaticText(CalcFuelTime("", "", OwningEntity.UpdateMaxStoredEnergyCapByBattery()), CairoFont.WhiteDetailText(), currentMaxFuelCapTextElementBounds)


                        .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotFuel }, ignitionkeyslotElementBoundsWindow, "slot-fuel")

                    .EndChildElements()
                    .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Side panel with one storage-box slot for carrier machines, placed to the right of the
        /// main dialog.
        /// </summary>
        private void SetupDialogStorageBoxCarrier()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, infoSectionHeight + 21.0d, 30, 120.0d);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // 284 pixels to the right of the centered main dialog and 85 up, so the panel sits
            // beside it.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding + 84 + 200, -85);
            ElementBounds leftColumnBackgroundImageElementBounds = ElementBounds.Fixed(8d, testOrigHight + 15.0, 136, 136.0d);
            ElementBounds mainMenuTextElementBounds = ElementBounds.Fixed(pad + 60, pad + 40, 200, 25);
            ElementBounds connectorBackgroundImageElementBounds = ElementBounds.Fixed(pad + 5, pad + 183.0d, 136, 82.0d);
            ElementBounds infoTextElementBounds = ElementBounds.Fixed(pad + 40, pad + 188, 200, 25);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, cols, rows).WithFixedPosition(52d, 212);
            ElementBounds slotAssemblyRedPlateBarBoundary = ElementBounds.Fixed(40.0, pad + 185, 7, 65);
            ElementBounds slotAssemblyGreenPlateBarBoundary = ElementBounds.Fixed(105.0, pad + 185, 7, 65);
            ElementBounds metalpulsatingswitchbackgroundImageElementBounds = ElementBounds.Fixed(pad + 153.0d, pad + 35, 344, 230.0d);
            ElementBounds buttontextElementBounds = ElementBounds.Fixed(pad + 188, pad + 40 + 38 - 8, 280, 40);
            ElementBounds convertBackgroundImageElementBounds = ElementBounds.Fixed(pad + 266, pad + 166, 150, 25);
            ElementBounds convertTextElementBounds = ElementBounds.Fixed(pad + 16, pad + 40, 90, 25);
            // Only this first slot position is used; the three below it are spaced 49 pixels apart
            // but not added to the composer.
            ElementBounds ignitionkeyslotElementBounds = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26 + 0);
            ElementBounds ignitionkeyslotElementBounds2 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26 + 49);
            ElementBounds ignitionkeyslotElementBounds3 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26 + 98);
            ElementBounds ignitionkeyslotElementBounds4 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26 + 147);
            // Same key as the hauler panel; SetupDialogCompleteData adds only one of the two,
            // chosen by the carrier and hauler flags.
            Composers["vcm-machinedialog-storagecrates"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar(" ", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotStorageBox1 }, ignitionkeyslotElementBounds, "slot-storagecrate1")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Side panel with four storage-box slots for hauler machines, spaced 50 pixels apart
        /// vertically.
        /// </summary>
        private void SetupDialogStorageBoxHauler()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            double infoSectionHeight = 84.0;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, infoSectionHeight + 20.0d, 30, 120.0d);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding + 84 + 200, -87);
            // A 1-by-4 slot-grid area that only serves as the hover area for the storage hint
            // text.
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.RightTop, 0, 0, 1, 4).WithFixedPosition(pad - 5, pad + 26);
            // The four slot rows sit at 26 + 4, 54, 104 and 154, a step of 50 each.
            ElementBounds ignitionkeyslotElementBounds = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26+4);
            ElementBounds ignitionkeyslotElementBounds2 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26+54);
            ElementBounds ignitionkeyslotElementBounds3 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26+104);
            ElementBounds ignitionkeyslotElementBounds4 = ElementStdBounds.Slot(pad + 16, pad).WithFixedPosition(pad + 1, pad + 26+154);
            // Each box slot sends its moves through DoSendPacket. Filling or emptying one changes
            // the box count the frame handler reads, which changes the number of storage rows
            // shown.
            Composers["vcm-machinedialog-storagecrates"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar(" ", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddAutoSizeHoverText(Lang.Get("brirazo:gui-storageboxhovertext"), CairoFont.WhiteDetailText(), 200, gridSlotElementBounds)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotStorageBox1 }, ignitionkeyslotElementBounds, "slot-storagecrate1")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotStorageBox2 }, ignitionkeyslotElementBounds2, "slot-storagecrate2")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotStorageBox3 }, ignitionkeyslotElementBounds3, "slot-storagecrate3")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 1, new int[1] { OwningEntity.StorageVCM.InventorySlotStorageBox4 }, ignitionkeyslotElementBounds4, "slot-storagecrate4")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// One row of eight storage slots, shown while exactly one storage box is filled.
        /// </summary>
        private void SetupDialogStorageBoxInventory1()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            // A zero-size child at (25, 24) keeps a minimum extent for the fit-to-children parent.
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, 24, 0, 0);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // The vertical offset of 118 places this panel below the main dialog.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, 118);
            // An 8-by-1 grid placed 26 pixels down, below the title bar.
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 0);

            // The slot indices are literals, so slots 1 to 8 of MachineInventory hold the first
            // row whichever box is filled.
            Composers["vcm-machinedialog-storagecrates-inventory"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates-inventory", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar("Storage", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] {1,2,3,4,5,6,7,8}, gridSlotElementBounds, "slot-storagecrate1")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Two rows, slots 1 to 16, for two filled boxes.
        /// </summary>
        private void SetupDialogStorageBoxInventory2()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, 24, 0, 0);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            // Each added row raises the offset by about half a row (24 or 25 of 49), which with
            // CenterMiddle alignment offsets the upward shift that centering gives the taller
            // dialog.
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, 142);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 0);
            // Each further row is placed 49 pixels below the last.
            ElementBounds gridSlotElementBounds2 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 49);

            Composers["vcm-machinedialog-storagecrates-inventory"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates-inventory", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar("Storage", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 1, 2, 3, 4, 5, 6, 7, 8 }, gridSlotElementBounds, "slot-storagecrate1")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 9, 10,11,12,13,14,15,16 }, gridSlotElementBounds2, "slot-storagecrate2")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Three rows, slots 1 to 24, for three filled boxes.
        /// </summary>
        private void SetupDialogStorageBoxInventory3()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, 24, 0, 0);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, 167);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 0);
            ElementBounds gridSlotElementBounds2 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 49);
            ElementBounds gridSlotElementBounds3 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 98);

            Composers["vcm-machinedialog-storagecrates-inventory"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates-inventory", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar("Storage", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 1, 2, 3, 4, 5, 6, 7, 8 }, gridSlotElementBounds, "slot-storagecrate1")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 9, 10, 11, 12, 13, 14, 15, 16 }, gridSlotElementBounds2, "slot-storagecrate2")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 17, 18, 19, 20, 21, 22, 23, 24 }, gridSlotElementBounds3, "slot-storagecrate3")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Four rows, slots 1 to 32, for four filled boxes. The inventory needs at least 33 slots
        /// for index 32 to exist.
        /// </summary>
        private void SetupDialogStorageBoxInventory4()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, 24, 0, 0);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, 191);
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 0);
            ElementBounds gridSlotElementBounds2 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 49);
            ElementBounds gridSlotElementBounds3 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 98);
            ElementBounds gridSlotElementBounds4 = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 8, 1).WithFixedPosition(pad + 1, pad + 26 + 147);

            Composers["vcm-machinedialog-storagecrates-inventory"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates-inventory", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar("Storage", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 1, 2, 3, 4, 5, 6, 7, 8 }, gridSlotElementBounds, "slot-storagecrate1")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 9, 10, 11, 12, 13, 14, 15, 16 }, gridSlotElementBounds2, "slot-storagecrate2")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 17, 18, 19, 20, 21, 22, 23, 24 }, gridSlotElementBounds3, "slot-storagecrate3")
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[8] { 25, 26, 27, 28, 29, 30, 31, 32 }, gridSlotElementBounds4, "slot-storagecrate4")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// One row of four slots, 1 to 4, for carrier machines with any filled box. It uses the
        /// same key and offset as the first hauler row.
        /// </summary>
        private void SetupDialogStorageCarrierInventory()
        {
            double pad = GuiElementItemSlotGridBase.unscaledSlotPadding;
            double testOrigHight = 20.0 + pad;
            ElementBounds backgroundImageElementBounds = ElementBounds.Fixed(25.0d, 24, 0, 0);
            ElementBounds backgroundImageElementBoundsParent = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
            backgroundImageElementBoundsParent.BothSizing = ElementSizing.FitToChildren;
            backgroundImageElementBoundsParent.WithChildren(backgroundImageElementBounds);
            ElementBounds DialogBoundsMain = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle).WithFixedAlignmentOffset(GuiStyle.DialogToScreenPadding, 118);
            // Sized as 4 by 1 to match the four indices passed below.
            ElementBounds gridSlotElementBounds = ElementStdBounds.SlotGrid(EnumDialogArea.None, pad + 16, pad, 4, 1).WithFixedPosition(pad + 1, pad + 26 + 0);

            // The grid is given 8 as its column count but only four slot indices, so it fills a
            // single row of four.
            Composers["vcm-machinedialog-storagecrates-inventory"] =
                capi.Gui.CreateCompo("vcm-machinedialog-storagecrates-inventory", DialogBoundsMain)
                    .AddShadedDialogBG(backgroundImageElementBoundsParent, true)
                        .AddDialogTitleBar("Storage", OnTitleBarClose, CairoFont.WhiteDetailText())
                        .BeginChildElements(backgroundImageElementBoundsParent)
                            .AddItemSlotGrid(MachineInventory, DoSendPacket, 8, new int[4] { 1, 2, 3, 4 }, gridSlotElementBounds, "slot-storagecarrier1")
                        .EndChildElements()
                        .Compose(true);
            lastRedrawMs = capi.ElapsedMilliseconds;
        }
        /// <summary>
        /// Runs on every slot change while the dialog is open. It updates the carrier and hauler
        /// flags, rebuilds all screens and makes the entity refresh its shape.
        /// </summary>
        private void OnInventorySlotModified(int slotid)
        {
            if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotAssembly].Empty)
            {
                // Throws if the slot holds a block, since Itemstack.Item is then null.
                string itemname = MachineInventory[OwningEntity.StorageVCM.InventorySlotAssembly].Itemstack.Item.Code.Path;
                // The checks run in order. A path containing both words ends with the hauler flag,
                // and a path containing neither keeps whatever flags were set before.
                if (itemname.Contains("carrier") && ItemslotHasCarrier == false)
                {
                    ItemslotHasCarrier = true;
                    ItemslotHasHauler = false;
                }
                if (itemname.Contains("hauler") && ItemslotHasHauler == false)
                {
                    ItemslotHasCarrier = false;
                    ItemslotHasHauler = true;
                }
            }
            else
            {
                // An empty assembly slot clears both flags. The row flags are left for the frame
                // handler to clear.
                ItemslotHasCarrier = false;
                ItemslotHasHauler = false;
            }
            // Marking the slot dirty lets the inventory's sync pick up the change.
            MachineInventory.MarkSlotDirty(slotid);

            // A full rebuild so the layout matches the new assembly state at once, without waiting
            // for the frame handler.
            SetupDialogCompleteData();
            OwningEntity.MarkShapeModified();//this updates the model display
        }
        /// <summary>
        /// Runs every frame while open. It closes the dialog for anyone who is not the owner. It
        /// then recomputes the storage flags, rebuilds when they change, and recomposes the
        /// overlay.
        /// </summary>
        public override void OnBeforeRenderFrame3D(float deltaTime)
        {
            // A machine with no owner attribute also fails this test, so on an unowned machine the
            // dialog closes on its first frame.
            if(IsInteractingPlayerOwner() != true) { TryClose(); }
            // Taken before the flags are updated so the check at the end compares the old and new
            // screen sets.
            int storageScreensBefore = StorageScreensShown();
            if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotAssembly].Empty)
            {
                string itemname = MachineInventory[OwningEntity.StorageVCM.InventorySlotAssembly].Itemstack.Item.Code.Path;
                if (itemname.Contains("carrier") && ItemslotHasCarrier == false)
                {
                    ItemslotHasCarrier = true;
                    ItemslotHasHauler = false;
                }
                if (itemname.Contains("hauler") && ItemslotHasHauler == false)
                {
                    ItemslotHasCarrier = false;
                    ItemslotHasHauler = true;
                }

                // Counts filled boxes, not which ones are filled. For example, only box 3 filled
                // gives a count of 1 and shows the single row of slots 1 to 8.
                int NumberInventoryNotEmpty = 0;
                if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotStorageBox1].Empty) { NumberInventoryNotEmpty++; }
                if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotStorageBox2].Empty) { NumberInventoryNotEmpty++; }
                if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotStorageBox3].Empty) { NumberInventoryNotEmpty++; }
                if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotStorageBox4].Empty) { NumberInventoryNotEmpty++; }
                // Four or more boxes is the top case; with four box slots the count cannot exceed
                // 4.
                if (NumberInventoryNotEmpty >= 4) 
                { 
                    ShouldShowInventory1 = false; 
                    ShouldShowInventory2 = false; 
                    ShouldShowInventory3 = false; 
                    ShouldShowInventory4 = true;
                } else if (NumberInventoryNotEmpty >= 3) 
                { 
                    ShouldShowInventory1 = false; 
                    ShouldShowInventory2 = false; 
                    ShouldShowInventory3 = true; 
                    ShouldShowInventory4 = false;
                } else if (NumberInventoryNotEmpty >= 2) 
                { 
                    ShouldShowInventory1 = false; 
                    ShouldShowInventory2 = true;
                    ShouldShowInventory3 = false;
                    ShouldShowInventory4 = false;
                } else if (NumberInventoryNotEmpty >= 1) 
                { 
                    ShouldShowInventory1 = true; 
                    ShouldShowInventory2 = false; 
                    ShouldShowInventory3 = false; 
                    ShouldShowInventory4 = false;
                } else
                {
                    ShouldShowInventory1 = false;
                    ShouldShowInventory2 = false;
                    ShouldShowInventory3 = false;
                    ShouldShowInventory4 = false;
                }
            }
            else
            {
                // No assembly item means no storage screens, so every flag is cleared together.
                ItemslotHasCarrier = false;
                ItemslotHasHauler = false;
                ShouldShowInventory1 = false; ShouldShowInventory2 = false; ShouldShowInventory3 = false; ShouldShowInventory4 = false;
            }
            // The storage screens follow the flags above, so a change rebuilds the dialog.
            if (StorageScreensShown() != storageScreensBefore) { SetupDialogCompleteData(); }
            // Runs after any rebuild, so the new main composer is in place for the overlay to
            // attach to.
            SetupDialogMainOverlay();
        }
        /// <summary>
        /// Draws a circle and a health icon into a 25-by-25 square at the element's origin.
        /// </summary>
        private void onDrawIconPower(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            capi.Gui.Icons.DrawWaypointCircle(ctx, 0, 0, 25, 25, GuiStyle.DialogDefaultTextColor);
            capi.Gui.Icons.Drawhealth_svg(ctx, 0,0, 25, 25, GuiStyle.DialogDefaultTextColor);
        }
        /// <summary>
        /// Paints the icon drawn over the locking button, in the default dialog text color.
        /// </summary>
        private void onDrawIconLocked(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            capi.Gui.Icons.Drawnone_svg(ctx, 0, 0, 25, 25, GuiStyle.DialogDefaultTextColor);
        }
        /// <summary>
        /// Paints the 25-by-25 icon drawn over the convert-to-item button.
        /// </summary>
        private void onDrawIconConvertToItem(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            capi.Gui.Icons.Drawgrowshrink_svg(ctx, 0, 0, 25, 25, GuiStyle.DialogDefaultTextColor);
        }
        /// <summary>
        /// Paints a metal plate of three nested rectangles, each lighter and 2 pixels further in,
        /// with four one-pixel corner dots and a dark red inner label.
        /// </summary>
        private void onDrawButtonBaseMetalImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //metal bar  border drawing
            ctx.Rectangle(0.0, 0.0, 40.0, 38.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            // FillPreserve keeps the rectangle path after filling, so Stroke outlines it in the
            // same colour; the next Rectangle starts a new path.
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 37.0, 35.0);
            ctx.SetSourceRGBA(0.35, 0.35, 0.35, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(4.0, 4.0, 33.0, 31.0);
            ctx.SetSourceRGBA(0.5, 0.5, 0.5, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //screws in corners
            ctx.Rectangle(6.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(34.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(6.0, 32.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(34.0, 32.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base frame
            ctx.Rectangle(10.0, 10.0, 21.0, 19.0);
            ctx.SetSourceRGBA(0.0, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base red frame
            ctx.Rectangle(12.0, 12.0, 17.0, 15.0);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Paints a short two-tone bar, 19 by 6 with a lighter 16-by-3 inner strip.
        /// </summary>
        private void onDrawButtonConnectorMetalImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //back metal bar  border drawing
            ctx.Rectangle(0.0, 0.0, 19.0, 6.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 16.0, 3.0);
            ctx.SetSourceRGBA(0.35, 0.35, 0.35, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Fills the same inner label area as the dark red label of onDrawButtonBaseMetalImage, in
        /// green.
        /// </summary>
        private void onDrawPoweredOn(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //inner label base green frame
            ctx.Rectangle(12.0, 12.0, 17.0, 15.0);
            ctx.SetSourceRGBA(0, 0.5, 0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// A thin green strip 2.75 wide and 30 high, offset 3 pixels in.
        /// </summary>
        private void onDrawIgnitionKeyCorrect(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(3, 0, 2.75, 30);
            ctx.SetSourceRGBA(0, 0.5, 0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// The green version of the strip that onDrawSlotAssemblyRed draws.
        /// </summary>
        private void onDrawSlotAssemblyGreen(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(3, 0, 2.75, 30);
            ctx.SetSourceRGBA(0, 0.5, 0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// The same three-step metal plate and corner dots as the battery panel, at 97 by 59,
        /// without the lamp recesses.
        /// </summary>
        private void onDrawEmptyplate(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //metal
            //metal bar  border drawing
            ctx.Rectangle(0.0, 0.0, 97.0, 59.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 94.0, 56.0);
            ctx.SetSourceRGBA(0.35, 0.35, 0.35, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(4.0, 4.0, 90.0, 52.0);
            ctx.SetSourceRGBA(0.5, 0.5, 0.5, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //screws in corners
            ctx.Rectangle(6.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(6.0, 53.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(91.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(91.0, 53.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Paints the battery panel: a 97-by-59 metal plate with corner dots and two lamp recesses,
        /// each a black 9-by-40 frame with a gray 5-by-36 inside.
        /// </summary>
        private void onDrawCanRechargeBattery(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //metal
            //metal bar  border drawing
            ctx.Rectangle(0.0, 0.0, 97.0, 59.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 94.0, 56.0);
            ctx.SetSourceRGBA(0.35, 0.35, 0.35, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(4.0, 4.0, 90.0, 52.0);
            ctx.SetSourceRGBA(0.5, 0.5, 0.5, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //screws in corners
            ctx.Rectangle(6.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(6.0, 53.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(91.0, 6.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(91.0, 53.0, 1.0, 1.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base frame BLACK
            ctx.Rectangle(11.0, 10.0, 9.0, 40.0);
            ctx.SetSourceRGBA(0.0, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base frame
            ctx.Rectangle(13.0, 12.0, 5.0, 36.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();



            //inner label base frame BLACK
            ctx.Rectangle(78.0, 10.0, 9.0, 40.0);
            ctx.SetSourceRGBA(0.0, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base frame
            ctx.Rectangle(80.0, 12.0, 5.0, 36.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Restore();
        }
        /// <summary>
        /// Fills both lamp interiors in dark red, at the same rectangles as the gray insides of
        /// onDrawCanRechargeBattery.
        /// </summary>
        private void onDrawCanRechargeBatteryRedLight(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            //inner label base red frame
            ctx.Rectangle(13.0, 12.0, 5.0, 36.0);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();

            //inner label base red frame
            ctx.Rectangle(80.0, 12.0, 5.0, 36.0);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Fills a 7-by-38 area in the recess gray. The overlay adds it after the green lamps and
        /// sizes its element by rechargeCoverHeight, so it covers the lamp from the top in
        /// proportion to the recharge timer.
        /// </summary>
        private void onDrawCanRechargeBatteryBlackCover(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(0.0, 0.0, 7.0, 38.0);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Restore();
        }
        /// <summary>
        /// Fills a 6-by-37 green lamp; the overlay places one at x 219 and one at x 286.
        /// </summary>
        private void onDrawCanRechargeBatteryGreenLight(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(0.0, 0.0, 6.0, 37.0);
            ctx.SetSourceRGBA(0, 0.5, 0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Restore();
        }
        /// <summary>
        /// Draws a thin dark red strip. The no-assembly layout places it twice beside the empty
        /// assembly slot.
        /// </summary>
        private void onDrawSlotAssemblyRed(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(3, 0, 2.75, 30);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// A 115-by-5 track with a black 112-by-2 groove.
        /// </summary>
        private void onDrawBaseBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(0.0, 0.0, 115, 5);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 112, 2);
            ctx.SetSourceRGBA(0, 0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// A dark red 112-by-2 fill matching the groove of onDrawBaseBarImage.
        /// </summary>
        private void onDrawHealthBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(2.0, 2.0, 112, 2);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// A dark yellow 112-by-2 fill matching the same groove.
        /// </summary>
        private void onDrawEnergyBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(2.0, 2.0, 112, 2);
            ctx.SetSourceRGBA(0.5, 0.5, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// The overlay's health bar. The length shown depends on the element's padding width,
        /// healthBarWidth.
        /// </summary>
        private void onDrawDurabilityBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(2.0, 2.0, 112, 2);
            ctx.SetSourceRGBA(0.5, 0.0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// The fuel bar's track: 97 by 5 with a black 94-by-2 groove.
        /// </summary>
        private void onDrawFuelBaseBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(0.0, 0.0, 97, 5);
            ctx.SetSourceRGBA(0.25, 0.25, 0.25, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
            ctx.Rectangle(2.0, 2.0, 94, 2);
            ctx.SetSourceRGBA(0, 0, 0.0, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Fills the groove in cyan-green. Its element's width is chargeBarWidth, so the visible
        /// length follows the charge.
        /// </summary>
        private void onDrawFuelBarImage(Context ctx, ImageSurface surface, ElementBounds currentBounds)
        {
            ctx.Rectangle(2.0, 2.0, 94, 2);
            ctx.SetSourceRGBA(0, 0.9, 0.7, 1.0);
            ctx.FillPreserve();
            ctx.Stroke();
        }
        /// <summary>
        /// Every slot grid here hands its packets to this method, which sends them addressed to the
        /// machine's EntityId so the server applies the inventory change to that entity.
        /// </summary>
        private void DoSendPacket(object p)
        {
            capi.Network.SendEntityPacket(OwningEntity.EntityId, p);
        }
        /// <summary>
        /// The title bar close on every screen ends here, so closing any of the panels closes the
        /// whole dialog.
        /// </summary>
        private void OnTitleBarClose()
        {
            TryClose();
        }
        /// <summary>
        /// Subscribes before composing so slot changes are caught from the first composed screen
        /// on.
        /// </summary>
        public override void OnGuiOpened()
        {
            base.OnGuiOpened();
            // Adds one handler per opening; OnGuiClosed removes it, which keeps repeated open and
            // close cycles from stacking handlers.
            MachineInventory.SlotModified += OnInventorySlotModified;
            SetupDialogCompleteData();
        }
        public override void OnGuiClosed()
        {
            // Unsubscribes first so the handler does not rebuild the screens of a dialog that is
            // closing.
            MachineInventory.SlotModified -= OnInventorySlotModified;
            // Tells the server this player has closed the machine inventory.
            capi.Network.SendPacketClient(capi.World.Player.InventoryManager.CloseInventory(MachineInventory));
            base.OnGuiClosed();
        }
        /// <summary>
        /// Closes the dialog and returns true, the value button handlers here return when handled.
        /// </summary>
        private bool OnByeClicked()
        {
            TryClose();
            return true;
        }
        /// <summary>
        /// Stores the tab and rebuilds all screens.
        /// </summary>
        private void onTabClicked(int tabid)
        {
            curTab = tabid;
            SetupDialogCompleteData();
        }
        /// <summary>
        /// Sends a power-off request only when the battery charge is above 0; at zero charge it
        /// sends the refusal message instead and returns false.
        /// </summary>
        private bool OnTogglePowerOff()
        {
            if (OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > 0)
            {
                NetworkHandler.clientChannel.SendPacket(new NetworkMessageMachinePower()
                {
                    togglepower = false,
                    inputEntityID = OwningEntity.EntityId
                });
                // Sets the powered attribute on the client right away so the rebuild below already
                // sees the machine as unpowered.
                OwningEntity.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", false);
                OwningEntity.WatchedAttributes.MarkPathDirty("wa-machine-status-powered_vcm");
                SetupDialogCompleteData();

                return true;
            }
            else
            {
                // Sends a language key instead of text; the receiving side turns it into the
                // message.
                NetworkHandler.clientChannel.SendPacket(new NetworkMessageSendMessgeToPlayer()//FOR SERVER INFO
                {
                    inputMessage = "msg-entitymachinecomplete-nobatterychargeunabletopoweron"
                });
                return false;
            }
        }
        /// <summary>
        /// Sends a power-on request only when the battery charge is above 0; otherwise it asks the
        /// server to send the no-charge message and returns false.
        /// </summary>
        private bool OnTogglePowerOn()
        {
            if (OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0) > 0)
            {
                NetworkHandler.clientChannel.SendPacket(new NetworkMessageMachinePower()
                {
                    togglepower = true,
                    inputEntityID = OwningEntity.EntityId
                });
                // Sets the powered attribute locally so the overlay's lamp and cover checks change
                // before the server's update arrives.
                OwningEntity.WatchedAttributes.SetBool("wa-machine-status-powered_vcm", true);
                OwningEntity.WatchedAttributes.MarkPathDirty("wa-machine-status-powered_vcm");
                SetupDialogCompleteData();

                return true;
            }
            else
            {
                NetworkHandler.clientChannel.SendPacket(new NetworkMessageSendMessgeToPlayer()//FOR SERVER INFO
                {
                    inputMessage = "msg-entitymachinecomplete-nobatterychargeunabletopoweron"
                });
                return false;
            }
        }
        /// <summary>
        /// Asks the server to set the opposite of the current lock state. The local attribute is
        /// not changed, so the rebuild below still shows the old state until the server's update
        /// arrives.
        /// </summary>
        private bool OnToggleLocked()
        {
            NetworkHandler.clientChannel.SendPacket(new NetworkMessageMachineLocked()
            {
                togglelocked = !OwningEntity.WatchedAttributes.GetBool("wa-machine-status-locked_vcm", false),
                inputEntityID = OwningEntity.EntityId
            });
            SetupDialogCompleteData();
            return true;
        }
        /// <summary>
        /// Asks the server to turn the machine into an item, then closes the GUI through the
        /// entity, so no rebuild follows.
        /// </summary>
        private bool OnConvertMachineToItem()
        {
            NetworkHandler.clientChannel.SendPacket(new NetworkMessageMachineConvertToItem()
            {
                inputEntityID = OwningEntity.EntityId
            });
            OwningEntity.CloseOutOfGUI();
            return true;
        }
        /// <summary>
        /// The shift for the live charge time follows the same unit scheme as
        /// CalcFuelMaxTimePosition, based on the current battery charge. Hours are counted in
        /// whole, days included, so 24 hours gets the hours offset.
        /// </summary>
        private int CalcFuelTimePosition()
        {
            // The offsets grow as the text gets shorter, so longer text starts further left.
            int offset;
            int time = OwningEntity.WatchedAttributes.GetInt("fuel-batterycharge_vcm", 0);
            // A negative charge gives negative TimeSpan components. None of the tests below pass
            // then, so the widest offset, 36, is used.
            TimeSpan ts = TimeSpan.FromSeconds(time);
            // For example, 7200 gives 3, 125 gives 16 and 45 gives 32.
            if(ts.TotalHours >= 1)
            {
                offset = 003;
            } else if (ts.Minutes > 0)
            {
                offset = 016;
            }
            else if (ts.Seconds > 0)
            {
                offset = 032;
            }
            else
            {
                // A charge of 0 lands here, the case CalcFuelTime shows as "---".
                offset = 036;
            }

            return offset;
        }
        /// <summary>
        /// Formats seconds as "hh h:mm m:ss s", "mm m:ss s" or "ss s" depending on the largest
        /// non-zero unit. For example, 3725 gives "01h:02m:05s" and 65 gives "01m:05s". Days count
        /// as hours, so 90000 s shows "25h:00m:00s". The two color arguments are not read.
        /// </summary>
        private string CalcFuelTime(string fronttimecolor1In, string backtimecolor1In, int numberIn)
        {
            // The fuel slot picks a branch, but both branches format the same way, so the result
            // depends only on numberIn.
            string timeText;
            //for active battery calc 
            if (!MachineInventory[OwningEntity.StorageVCM.InventorySlotFuel].Empty)
            {
                // FromSeconds takes a double, so any int converts without overflow.
                TimeSpan ts = TimeSpan.FromSeconds(numberIn);
                // Negative input gives negative components, which D2 formats with a sign; for
                // example, -5 gives "-05s".
                if (ts.TotalHours >= 1)
                {
                    // TotalHours is truncated to a whole number, and the minutes and seconds are
                    // the remainders within the hour and minute.
                    timeText = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                }
                else if (ts.Minutes > 0)
                {
                    timeText = string.Format("{0:D2}m:{1:D2}s", ts.Minutes, ts.Seconds);
                }
                else
                {
                    timeText = string.Format("{0:D2}s", ts.Seconds);
                }
            }
            else //for no battery setting
            {
                TimeSpan ts = TimeSpan.FromSeconds(numberIn);
                if (ts.TotalHours >= 1)
                {
                    timeText = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                }
                else if (ts.Minutes > 0)
                {
                    timeText = string.Format("{0:D2}m:{1:D2}s", ts.Minutes, ts.Seconds);
                }
                else
                {
                    timeText = string.Format("{0:D2}s", ts.Seconds);
                }
            }


            // Zero formats as "00s" and is shown as "---".
            if (timeText == "00s")
            {
                timeText = $"---";
            }
            return timeText;
        }
        /// <summary>
        /// Same thresholds as CalcFuelTimePosition but for a value passed in; the main layout uses
        /// it to place the capacity text. For example, 0 gives 36 and 7200 gives 3.
        /// </summary>
        private int CalcFuelMaxTimePosition(int numberIn)
        {
            int offset;
            TimeSpan ts = TimeSpan.FromSeconds(numberIn);
            if (ts.TotalHours >= 1)
            {
                offset = 003;
            }
            else if (ts.Minutes > 0)
            {
                offset = 016;
            }
            else if (ts.Seconds > 0)
            {
                offset = 032;
            }
            else
            {
                offset = 036;
            }

            return offset;
        }
        /// <summary>
        /// Returns true only when the owner attribute exists and equals the interacting player's
        /// UID. The frame handler closes the dialog on false.
        /// </summary>
        private bool IsInteractingPlayerOwner()
        {
            // Starts false, so a missing owner attribute or a different UID both give false.
            bool res = false;

            if (OwningEntity.WatchedAttributes.HasAttribute("wa-machine-status-owner_vcm"))
            {
                // string.Equals compares ordinally and case-sensitively. When the attribute yields
                // null, Equals(null) is false rather than throwing.
                if (PlayerEntity.PlayerUID.Equals(OwningEntity.WatchedAttributes.GetString("wa-machine-status-owner_vcm", null)))
                {
                    res = true;
                } 
            }

            return res;
        }
    }
}
