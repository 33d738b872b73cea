/*
 * Tracks a mounted machine's movement and skill keys on the client, and sends them when they
 * differ from the machine's synced watched attributes. SetWatchedAttributes sets the nine
 * input-*_vcm booleans to false. MachineMovementHandler and MachineSkillsHandler then read the
 * keyboard on each call, update the press* fields, and compare each field with its attribute. When
 * any pair differs, the whole object goes to EntityMachineCore.SendKeyInput, so the fields hold
 * the client's pending state and the attributes hold the last accepted state. The handlers write
 * only the fields and never the attributes.
 */
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.GameContent;
using brirazo.src.common.entity;

namespace brirazo.src.common.entity.features
{
    public class KeyInput : IWatchedAttributes
    {
        /// <summary>
        /// Machine whose WatchedAttributes hold the synced input flags and whose SendKeyInput sends
        /// this object.
        /// </summary>
        public EntityMountable EntityMachineCore;
        public long EntityID;
        /// <summary>
        /// Pending key states. Each one is compared with its matching input-*_vcm attribute and
        /// sent when the two differ.
        /// </summary>
        public bool pressforward = false;
        public bool pressbackward = false;
        public bool pressleft = false;
        public bool pressright = false;
        public bool pressup = false;
        public bool pressdown = false;
        public bool presssprint = false;
        public bool pressdismount = false;
        public bool pressability = false;

        /// <summary>
        /// Only stores the machine and the id. The watched attributes are left alone until
        /// SetWatchedAttributes is called.
        /// </summary>
        public KeyInput(EntityMountable entityMachine, long entityId, ICoreAPI api)
        {
            EntityMachineCore = entityMachine;
            EntityID = entityId;
        }
        /// <summary>
        /// set watched attributes for machine's keys pressed
        /// </summary>
        public void SetWatchedAttributes()
        {
            // Writes false to all nine flags on every call, even if they already exist. Calling it
            // while a key is held makes the field and the attribute disagree, so the next handler
            // call sends the held key again.
            EntityMachineCore.WatchedAttributes.SetBool("input-forward_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-backward_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-turnleft_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-turnright_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-moveup_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-movedown_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-sprint_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-ability_vcm", false);
            EntityMachineCore.WatchedAttributes.SetBool("input-dismount_vcm", false);
        }
        /// <summary>
        /// gets current key press data
        /// </summary>
        /// <param name="keyIn"></param>
        /// <returns></returns>
        public IAttribute GetWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.GetAttribute(keyIn);
        }
        /// <summary>
        /// checks current key press data
        /// </summary>
        /// <param name="keyIn"></param>
        /// <returns></returns>
        public bool HasWatchedAttribute(string keyIn)
        {
            return EntityMachineCore.WatchedAttributes.HasAttribute(keyIn);
        }
        /// <summary>
        /// handles movements based on keys pressed
        /// </summary>
        /// <param name="apiIn"></param>
        /// <param name="machineIn"></param>
        /// <param name="playerIn"></param>
        public void MachineMovementHandler(ICoreAPI apiIn, EntityMachineComplete machineIn, EntityPlayer playerIn)
        {
            // Needs a client API, because capi is used below to read keyboard state.
            ICoreClientAPI capi = apiIn as ICoreClientAPI;

            EntityBehaviorSeatable machineSeats = EntityMachineCore.GetBehavior<EntityBehaviorSeatable>();
            // The seatable behaviour's Controller is set to null on every call, before any key is
            // read.
            machineSeats.Controller = null;

            IMountableSeat[] seats = machineSeats.Seats;
            // Seat 0 is treated as the driver. Reading seats[1] needs at least two seats, and a
            // driver seat that is not an EntityMountableSeat becomes null.
            EntityMountableSeat driverSeat = seats[0] as EntityMountableSeat;
            EntityMountableSeat secondSeat = seats[1] as EntityMountableSeat;
            /// check movement key bind kinetics //
            if (driverSeat.Passenger is EntityPlayer)
            {
                // Only the local player in the driver seat produces movement input. A passenger or
                // any other player leaves the fields unchanged.
                if (driverSeat.Passenger == playerIn)
                {
                    // Same test as CurrentKeyPressed, written inline.
                    if (capi.Input.KeyboardKeyState[capi.Input.HotKeys["hotkey-moveforward_vcm"].CurrentMapping.KeyCode])
                    {
                        // A field only moves toward the key state while the synced attribute
                        // disagrees with that state. For example, with the key held and the
                        // attribute false, pressforward becomes true and a send follows. Once the
                        // attribute reads true, nothing changes and nothing is sent.
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-forward_vcm", false) == false)
                        { 
                            pressforward = true;
                        }
                    }
                    else
                    {
                        // Release path: pressforward drops to false only while the attribute still
                        // reads true.
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-forward_vcm", false) == true)
                        { 
                            pressforward = false;
                        }
                    }
                    //
                    if (CurrentKeyPressed(capi, "hotkey-movebackward_vcm") == true)
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-backward_vcm", false) == false)
                        {
                            pressbackward = true;
                        }
                    }
                    else
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-backward_vcm", false) == true)
                        {
                            pressbackward = false;
                        }
                    }
                    //
                    if (CurrentKeyPressed(capi, "hotkey-moveturnleft_vcm") == true)
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-turnleft_vcm", false) == false)
                        {
                            pressleft = true;
                        }
                    }
                    else
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-turnleft_vcm", false) == true)
                        {
                            pressleft = false;
                        }
                    }
                    //
                    if (CurrentKeyPressed(capi, "hotkey-moveturnright_vcm") == true)
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-turnright_vcm", false) == false)
                        {
                            pressright = true;
                        }
                    }
                    else
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-turnright_vcm", false) == true)
                        {
                            pressright = false;
                        }
                    }
                    //
                    if (CurrentKeyPressed(capi, "hotkey-moveup_vcm") == true)
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-moveup_vcm", false) == false)
                        {
                            pressup = true;
                        }
                    }
                    else
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-moveup_vcm", false) == true)
                        {
                            pressup = false;
                        }
                    }
                    //
                    if (CurrentKeyPressed(capi, "hotkey-movedown_vcm") == true)
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-movedown_vcm", false) == false)
                        {
                            pressdown = true;
                        }
                    }
                    else
                    {
                        if (EntityMachineCore.WatchedAttributes.GetBool("input-movedown_vcm", false) == true)
                        {
                            pressdown = false;
                        }
                    }
                    // The non-short-circuit | evaluates all six reads but gives the same result as
                    // ||. Nothing here writes the attributes, so a mismatch is sent again on every
                    // call until the attributes are updated elsewhere.
                    if ((EntityMachineCore.WatchedAttributes.GetBool("input-forward_vcm", false) != pressforward) |
                        (EntityMachineCore.WatchedAttributes.GetBool("input-backward_vcm", false) != pressbackward) |
                        (EntityMachineCore.WatchedAttributes.GetBool("input-turnleft_vcm", false) != pressleft) |
                        (EntityMachineCore.WatchedAttributes.GetBool("input-turnright_vcm", false) != pressright) |
                        (EntityMachineCore.WatchedAttributes.GetBool("input-moveup_vcm", false) != pressup) |
                        (EntityMachineCore.WatchedAttributes.GetBool("input-movedown_vcm", false) != pressdown))
                    {
                        EntityMachineCore.SendKeyInput(capi, this);
                    }
                }
            }
        }
        /// <summary>
        /// handles machines sub skills controlled by keys
        /// </summary>
        /// <param name="apiIn"></param>
        public void MachineSkillsHandler(ICoreAPI apiIn)
        {
            ICoreClientAPI capi = apiIn as ICoreClientAPI;

            // There is no seat or passenger check here, so sprint and ability are read from the
            // keyboard of whichever client calls this.
            if (CurrentKeyPressed(capi, "hotkey-sprint_vcm") == true)
            {
                if (EntityMachineCore.WatchedAttributes.GetBool("input-sprint_vcm", false) == false)
                {
                    presssprint = true;
                }
            }
            else
            {
                if (EntityMachineCore.WatchedAttributes.GetBool("input-sprint_vcm", false) == true)
                {
                    presssprint = false;
                }
            }
            //
            if (CurrentKeyPressed(capi, "hotkey-ability_vcm") == true)
            {
                if (EntityMachineCore.WatchedAttributes.GetBool("input-ability_vcm", false) == false)
                {
                    pressability = true;
                }
            }
            else
            {
                if (EntityMachineCore.WatchedAttributes.GetBool("input-ability_vcm", false) == true)
                {
                    pressability = false;
                }
            }
            // Sprint and ability go through the same SendKeyInput as movement, passing the whole
            // object, so the current movement fields are sent with them.
            if (EntityMachineCore.WatchedAttributes.GetBool("input-sprint_vcm", false) != presssprint |
            EntityMachineCore.WatchedAttributes.GetBool("input-ability_vcm", false) != pressability)
            {
                EntityMachineCore.SendKeyInput(capi, this);
            }
        }
        /// <summary>
        /// checks current keypress data
        /// </summary>
        /// <param name="capi"></param>
        /// <param name="keyIn"></param>
        /// <returns></returns>
        public bool CurrentKeyPressed(ICoreClientAPI capi, string keyIn)
        {
            // Only the mapping's KeyCode is tested, so any modifier keys in the hotkey mapping are
            // ignored. keyIn must name a registered hotkey.
            return capi.Input.KeyboardKeyState[capi.Input.HotKeys[keyIn].CurrentMapping.KeyCode];
        }
    }
}
