/*
 * Builds the multi-line text shown above machine entities, with one static method for a chassis
 * and one for a complete machine, each reading the entity's watched attributes plus a few lookups.
 * Both return an empty string on the server because all appending sits inside a client-side check.
 * The chassis text lists which detailing parts are still missing and which textures are applied;
 * the complete-machine text reports durability, battery or charging state, owner, lock state and a
 * broken warning, in that order.
 */
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Config;
using brirazo.src.common.entity.thrown;

namespace brirazo.src.common.entity.features
{
    // System for overhead / text for entity display above the machines
    public class OverheadDisplayInfo
    {
        /// <summary>
        /// Holds no state; the two static methods can be called without an instance.
        /// </summary>
        public OverheadDisplayInfo()
		{

		}

		/// <summary>
		/// Only panel, metal and cloth are checked here; the frame texture key plays no part in the
		/// chassis text.
		/// </summary>
		public static string GetMachineChassisInfoText(EntityMachineChassis chassisMachineIn)
		{
			StringBuilder sb = new StringBuilder();

            // On the server side the builder stays empty and the method returns an empty string.
            if (chassisMachineIn.World.Side == EnumAppSide.Client)
			{
				// color modification clothes, panels, and metal
				if (!((chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_PanelTexture)
					&& chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_MetalTexture))
					&& chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_ClothTexture)))
				{
                    // Reached when at least one of the three keys is absent, since the negated
                    // conjunction is false only when all three exist.
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues6));
					// Passed through Lang.Get like a key and used as a spacer line between the
					// header and the list.
					sb.AppendLine(Lang.Get(" "));
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues2));

					// Lists each missing detailing part, then the parts already applied, so one
					// part never appears in both lists; an applied part names its texture, as below.
					if (!chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_PanelTexture))
					{
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues3));
					}
					if (!chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_MetalTexture))
					{
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues4));
					}
					if (!chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_ClothTexture))
					{
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues5));
					}

					sb.AppendLine(Lang.Get(" "));
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues9));
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_PanelTexture))
                    {
                        // The stored variant name is passed raw as the format argument, e.g. a
                        // panel set to plank_basic is shown under that name rather than a
                        // translated label.
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues10, chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_PanelTexture)));
                    }
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_MetalTexture))
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues11, chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_MetalTexture)));
                    }
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_ClothTexture))
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues12, chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_ClothTexture)));
                    }
                }
                else
				{
                    // All three parts are present here, so only the header lines and the
                    // applied-texture list are shown; the HasAttribute checks below are then
                    // always true but keep the same shape as the other branch.
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues7));
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues8));

					sb.AppendLine(Lang.Get(" "));
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues9));
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_PanelTexture))
                    {
						string panelTexture = chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_PanelTexture);
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues10, panelTexture));
                    }
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_MetalTexture))
                    {
						string metalTexture = chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_MetalTexture);
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues11, metalTexture));
                    }
                    if (chassisMachineIn.WatchedAttributes.HasAttribute(Variables.s_activeDetailingKit_ClothTexture))
                    {
						string clothTexture = chassisMachineIn.WatchedAttributes.GetString(Variables.s_activeDetailingKit_ClothTexture);
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_Chassis_HeldValues12, clothTexture));
                    }
                }
            }

			return sb.ToString();
        }
        /// <summary>
        /// Client-only like the chassis text; each section reads watched attributes directly, so
        /// the text reflects the entity's current attribute values.
        /// </summary>
        public static string GetCompleteMachineInfoText(EntityMachineComplete completeMachineIn)
        {
            StringBuilder sb = new StringBuilder();
            if (completeMachineIn.World.Side == EnumAppSide.Client)
            {
                // List Timers and values
                // Durability
                sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_durability, (float)completeMachineIn.WatchedAttributes.GetInt(Variables.s_vCTimer_healthCurrent)
                    , (float)completeMachineIn.GetIntByTypeMaxDurability()));


                // Battery Percentage 
                var percentage = ((float)completeMachineIn.WatchedAttributes.GetInt(Variables.s_vCFuel_batterycharge)
                    / (float)completeMachineIn.UpdateMaxStoredEnergyCapByBattery() * 100);
                // Truncates toward zero, so 99.9 shows as 99 and the display reads 100 only once
                // charge reaches capacity; the same whole number feeds every battery line below.
                // The value above it is charge over capacity times 100, e.g. 250 of 1000 gives 25.
                var percentageInt = (int)percentage;

                // Branch order matters: an active, strong charger wins; then a too-weak charger;
                // then an unpowered machine with fuel loaded; otherwise the plain battery line.
                // Exactly one battery line is appended.
                if (completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger) == true
                    && completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger_TooWeak) == false)
                {
                    // electrical is charging up
                    if (completeMachineIn.WatchedAttributes.GetInt(Variables.s_vCFuel_batterycharge) < completeMachineIn.UpdateMaxStoredEnergyCapByBattery())
                    {
                        // Below capacity while charging; once charge equals or exceeds capacity
                        // the full message is used instead.
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_batteryCharging, percentageInt));
                    }
                    else
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_batteryChargingFull, percentageInt));
                    }
                }
                else if (completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger) == true
                && completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger_TooWeak) == true)
                {
                    // Too-weak charging is reported regardless of how full the battery is.
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_batteryChargingTooWeak, percentageInt));
                }
                else if (completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCStatus_powered) == false
                    && !completeMachineIn.StorageVCM.Inventory[completeMachineIn.StorageVCM.InventorySlotFuel].Empty)
                {

                    // not powered but fuel is in the fuel slot
                    if (completeMachineIn.WatchedAttributes.GetInt(Variables.s_vCFuel_batterycharge) + BriraZo.config.MACHINE_FUELAMOUNT
                        < completeMachineIn.UpdateMaxStoredEnergyCapByBattery())
                    {
                        // Projects one more fuel load onto the current charge: with charge 900, a
                        // MACHINE_FUELAMOUNT of 200 and capacity 1000, 1100 is not below 1000 so
                        // the full message is shown; with charge 700, 900 is below it and the
                        // charging message is shown. The fuel slot is only checked for emptiness,
                        // not for amount.
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_batteryCharging, percentageInt));
                    }
                    else
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_batteryChargingFull, percentageInt));
                    }
                }
                else
                {
                    // Reached when no charger is flagged and the machine is either powered or has
                    // an empty fuel slot.
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_battery, percentageInt));
                }


                // Skip a line
                sb.AppendLine(" ");

                // Owner information ( owner's name, offline owner, or no owner at all )
                if (completeMachineIn.WatchedAttributes.HasAttribute(Variables.s_vCStatus_Owner))
                {
                    // Starts as the offline label; it becomes the player's name only when
                    // PlayerByUid returns a player for the stored owner UID.
                    string ownerName = Lang.Get(Variables.s_belongsto_Offline);
                    if (completeMachineIn.World.PlayerByUid(completeMachineIn.WatchedAttributes.GetString(Variables.s_vCStatus_Owner)) != null)
                    {
                        ownerName = completeMachineIn.World.PlayerByUid(completeMachineIn.WatchedAttributes.GetString(Variables.s_vCStatus_Owner)).PlayerName;
                    }
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_belongsto, ownerName));
                }
                else
                { sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_belongsto_NoOwner)); }


                // Lock Information
                // This only shows up if the lock state has been set
                if (completeMachineIn.WatchedAttributes.HasAttribute(Variables.s_vCStatus_Locked))
                {
                    // A stored false gives the unlocked line, while an absent key gives no lock
                    // line at all.
                    if (completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCStatus_Locked) == true)
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_locked));
                    }
                    else
                    {
                        sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_unlocked));
                    }
                }


                // Miscellaneous
                // Health information destroyed or repair required order.
                if (completeMachineIn.WatchedAttributes.GetBool(Variables.s_vCStatus_broken))
                {
                    // A blank spacer precedes the two broken-state lines; the flag is read with
                    // GetBool, so a missing key counts as not broken.
                    sb.AppendLine(" ");
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_brokenLines1));
                    sb.AppendLine(Lang.Get(Variables.s_overheaddisplay_CompleteMachine_brokenLines2));
                }
            }

            // Sections are appended in a fixed order: durability, battery, blank line, owner,
            // lock, broken.
            return sb.ToString();
        }
    }
}
