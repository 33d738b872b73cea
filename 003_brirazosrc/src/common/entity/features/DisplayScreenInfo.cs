/*
 * Chooses which screen-bar texture the complete machine shows by turning its battery charge into a
 * percentage of its capacity and storing the matching variant name under one watched-attribute
 * key. SetWatchedAttributes seeds that key with screenbar0, UpdateMachineDisplayFuelAmount
 * overwrites it with one of sixteen level bars, sixteen charging bars or a not-charging bar, and
 * GetDisplayScreenbarString reads it back. All state lives on the machine entity, so the stored
 * name is the only link between the update and whatever reads it.
 */
using System.Text;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.API.Config;
using brirazo.src.common.entity.thrown;
using brirazo.src.common.item;
using Newtonsoft.Json.Linq;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features
{
    // System of handling the display screen information of vmachine
    // It handles checking the graphical units of both fuel level progress bar.
	public class DisplayScreenInfo : IWatchedAttributes
    {
        /// <summary>
        /// Supplies the watched attributes for every read and write here, and the battery capacity
        /// used as the percentage divisor.
        /// </summary>
        public EntityMachineComplete EntityMachineCore;
        public SetupMachine MachineVCM;
		public DisplayScreenInfo(EntityMachineComplete entityMachine, SetupMachine machineSystem)
        {
            this.EntityMachineCore = entityMachine;
            this.MachineVCM = machineSystem;
		}

        /// <summary>
        /// Seeds the key only when missing, so an already chosen bar survives; screenbar0 is never
        /// written by the update method, so it shows only until the first update runs.
        /// </summary>
        public void SetWatchedAttributes()
        {
            if (!EntityMachineCore.WatchedAttributes.HasAttribute(Variables.s_vCDisplay_screenbartexture))
            {
                EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar0.ToString());
            }
        }

        /// <summary>
        /// Pass-through to the machine's attribute tree; works for any key, not only the screen-bar
        /// one.
        /// </summary>
        public IAttribute GetWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
        }

        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }

        /// <summary>
        /// Can return a name from either EMachineDisplayScreenVariant or
        /// EMachineDisplayScreenRechargeVariant, since both are written as plain strings to the
        /// same key.
        /// </summary>
        public string GetDisplayScreenbarString()
        {
            return EntityMachineCore.WatchedAttributes.GetString(Variables.s_vCDisplay_screenbartexture);
        }

        /// <summary>
        /// Recomputes the bar from current attributes on each call and keeps no state of its own;
        /// the charger flag picks the charging set, the too-weak flag overrides that with the
        /// single not-charging bar, and otherwise the plain level set is used.
        /// </summary>
        public void UpdateMachineDisplayFuelAmount()
        {
            // Charge over capacity, scaled to 0–100; e.g. 300 of 1000 gives 30. Both operands are
            // cast to float, so there is no integer truncation, and a capacity of 0 gives Infinity
            // or NaN instead of an exception.
            float percentage = ((float)EntityMachineCore.WatchedAttributes.GetInt(Variables.s_vCFuel_batterycharge)
                / (float)EntityMachineCore.UpdateMaxStoredEnergyCapByBattery() * 100);

            // Only the charger flag decides which set of textures is used; the powered state is
            // not consulted here.
            if (EntityMachineCore.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger) == true)
            {
                // When the charger is too weak the percentage is ignored and the not-charging
                // texture is shown at any charge level.
                if (EntityMachineCore.WatchedAttributes.GetBool(Variables.s_vCFuel_batteryRechargeFromCharger_TooWeak) == true)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarnotcharging.ToString());
                }

                else
                {
                    // Bands are checked upward with inclusive bounds, so the first match wins: 0–8
                    // is bar 1, then six-point steps up to 68, one seven-point step to 75, and
                    // six-point steps again to 93. E.g. 30 fails 8, 14, 20 and 26 and stops at 32,
                    // giving screenbarcharging5; exactly 8 still gives bar 1, 8.5 gives bar 2. A
                    // negative charge also lands in bar 1.
                    if (percentage <= 8)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging1.ToString());
                    }
                    else if (percentage <= 14)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging2.ToString());
                    }
                    else if (percentage <= 20)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging3.ToString());
                    }
                    else if (percentage <= 26)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging4.ToString());
                    }
                    else if (percentage <= 32)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging5.ToString());
                    }
                    else if (percentage <= 38)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging6.ToString());
                    }
                    else if (percentage <= 44)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging7.ToString());
                    }
                    else if (percentage <= 50)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging8.ToString());
                    }
                    else if (percentage <= 56)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging9.ToString());
                    }
                    else if (percentage <= 62)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging10.ToString());
                    }
                    else if (percentage <= 68)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging11.ToString());
                    }
                    else if (percentage <= 75)
                    {
                        // The only band seven points wide, from above 68 up to and including 75;
                        // moving either bound changes which bar a value such as 72 or 75 shows.
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging12.ToString());
                    }
                    else if (percentage <= 81)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging13.ToString());
                    }
                    else if (percentage <= 87)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging14.ToString());
                    }
                    else if (percentage <= 93)
                    {
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging15.ToString());
                    }
                    else
                    {
                        // Everything above 93 lands here, including values over 100 and the
                        // Infinity or NaN from a zero capacity, since NaN fails every comparison
                        // above.
                        EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenRechargeVariant.screenbarcharging16.ToString());
                    }
                }
                
            }
            else
            {
                // Same thresholds as the charging set but writing the plain level variants, so a
                // given percentage maps to the same bar number whether or not the charger flag is
                // set.
                if (percentage <= 8)
                {
                    // Lowest level bar, reached by any percentage at or below 8, including 0 for
                    // an empty battery.
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar1.ToString());
                }
                else if (percentage <= 14)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar2.ToString());
                }
                else if (percentage <= 20)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar3.ToString());
                }
                else if (percentage <= 26)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar4.ToString());
                }
                else if (percentage <= 32)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar5.ToString());
                }
                else if (percentage <= 38)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar6.ToString());
                }
                else if (percentage <= 44)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar7.ToString());
                }
                else if (percentage <= 50)
                {
                    // Half charge, e.g. 500 of 1000, is exactly 50 and so stays in bar 8 rather
                    // than bar 9.
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar8.ToString());
                }
                else if (percentage <= 56)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar9.ToString());
                }
                else if (percentage <= 62)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar10.ToString());
                }
                else if (percentage <= 68)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar11.ToString());
                }
                else if (percentage <= 75)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar12.ToString());
                }
                else if (percentage <= 81)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar13.ToString());
                }
                else if (percentage <= 87)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar14.ToString());
                }
                else if (percentage <= 93)
                {
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar15.ToString());
                }
                else
                {
                    // Top band: above 93, over 100, or NaN; a full battery of 1000 out of 1000
                    // (100) shows screenbar16.
                    EntityMachineCore.WatchedAttributes.SetString(Variables.s_vCDisplay_screenbartexture, EMachineDisplayScreenVariant.screenbar16.ToString());
                }
            }
        }
	}
}
