/*
 * Tooltip item that plays the two-handed large hold animation when held and lists a battery
 * capacity as readable time. GetHeldItemInfo reads the third dash part of the item code to choose
 * one of three configured capacities. It formats that number of seconds with CalcFuelTime, writes
 * it into a translated line, and then adds the base item info below.
 */
using System;
using System.Text;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Config;

namespace brirazo.src.common.item.rideableaccessories.basic
{
    public class ItemBasicEngineBatteryVM : Item
    {
        public ItemBasicEngineBatteryVM() : base()
        {

        }

        //The idle animation that's triggered when entity is holding the item
        public override string GetHeldTpIdleAnimation(ItemSlot activeHotbarSlot, Entity forEntity, EnumHand hand)
        {
            return "holdbothhandslarge";
        }

        //Item info display stuff
        public override void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo)
        {

            string firstp = inSlot.Itemstack.Collectible.FirstCodePart(0);
            string secondp = inSlot.Itemstack.Collectible.FirstCodePart(1);
            string thirdp = inSlot.Itemstack.Collectible.FirstCodePart(2);
            // Starts from the basic capacity, so a third code part that matches none of the three
            // tiers below still shows the basic value; a part of "advanced" replaces it with the
            // advanced capacity.
            string batterypower = CalcFuelTime(BriraZo.config.MACHINE_BASIC_MAXBATTERYCAPACITY);

            if (thirdp.Equals("basic"))
            {
                batterypower = CalcFuelTime(BriraZo.config.MACHINE_BASIC_MAXBATTERYCAPACITY);
            }
            if (thirdp.Equals("advanced"))
            {
                batterypower = CalcFuelTime(BriraZo.config.MACHINE_ADVANCED_MAXBATTERYCAPACITY);
            }
            if (thirdp.Equals("mastercraft"))
            {
                batterypower = CalcFuelTime(BriraZo.config.MACHINE_MASTERCRAFT_MAXBATTERYCAPACITY);
            }

            // The key is built from the first two code parts plus "-1", and Lang.Get puts the
            // formatted time into the translation's placeholder; a code such as "a-b-basic" gives
            // "brirazo:tooltip-item-a-b-1".
            dsc.AppendLine(Lang.Get("brirazo:tooltip-item-" + firstp + "-" + secondp + "-1", [batterypower]));
            dsc.AppendLine(Lang.Get(" "));

            // Base info is added after the custom lines, so those lines sit at the top of the
            // tooltip.
            base.GetHeldItemInfo(inSlot, dsc, world, withDebugInfo);
        }

        /// <summary>
        /// Formats a count of seconds, e.g. 3725 gives "01h:02m:05s" and 125 gives "02m:05s". Days
        /// count as hours, so 90000 seconds (one day and one hour) shows "25h:00m:00s".
        /// </summary>
        private string CalcFuelTime(int numberIn)
        {
            string buildTime;
            TimeSpan time = TimeSpan.FromSeconds(numberIn);

            // TotalHours includes whole days, which is why the hour field is cast from it rather
            // than read from Hours.
            if (time.TotalHours >= 1)
            {
                buildTime = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
            else if (time.Minutes > 0)
            {
                // Reached only below one hour, so Minutes is the full minute count; 600 gives
                // "10m:00s".
                buildTime = string.Format("{0:D2}m:{1:D2}s", time.Minutes, time.Seconds);
            }
            else
            {
                // Below a minute, e.g. 45 gives "45s" and 0 gives "00s", which the check below
                // replaces.
                buildTime = string.Format("{0:D2}s", time.Seconds);
            }
            // Zero capacity shows "---".
            if (buildTime == "00s")
            {
                buildTime = "---";
            }
            return buildTime;
        }
        public static string NAME { get; } = "ItemBasicEngineBatteryVM";
    }
}
