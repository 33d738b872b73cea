/*
 * Drives the machine's looping animations by writing additive entries straight into
 * AnimManager.ActiveAnimationsByAnimCode and stopping them by code. SetAnimation and
 * SetSkidAnimation both add a missing entry with the given speed, but they differ for an entry
 * already present: the first applies easing and keeps the old speed, while the second replaces the
 * speed. RunSetupMachineAnimations chooses which codes run from the machine type and from whether
 * SystemFuel reports it powered with charge. For sea machines it also uses the driver's left and
 * right controls.
 */
using Vintagestory.API.Common;
using Vintagestory.GameContent;

namespace brirazo.src.common.entity.features;

public class SystemAnimation
{
    public EntityMachineComplete EntityMachineCore;

    public SystemAnimation(EntityMachineComplete entityMachine)
    {
        EntityMachineCore = entityMachine;
    }

    public void SetAnimation(string animCode, float speed)
    {
        // A new entry uses animCode as both its code and its animation name, so later lookups by
        // animCode find it.
        if (!EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode.TryGetValue(animCode, out var animation))
        {
            animation = new AnimationMetaData()
            {
                Code = animCode,
                Animation = animCode,
                AnimationSpeed = speed,
                BlendMode = EnumAnimationBlendMode.Add
            };
            EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode[animation.Animation] = animation;
        }
        else
        {
            // For an entry already running, the speed argument is ignored; only ease-in 6,
            // ease-out 16 and additive blending are applied.
            EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode[animation.Animation] = animation;
            animation.EaseInSpeed = 6f;
            animation.EaseOutSpeed = 16f;
            animation.BlendMode = EnumAnimationBlendMode.Add;
        }
    }

    public void SetSkidAnimation(string animCode, float speed)
    {
        if (!EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode.TryGetValue(animCode, out var animation))
        {
            animation = new AnimationMetaData()
            {
                Code = animCode,
                Animation = animCode,
                AnimationSpeed = speed,
                BlendMode = EnumAnimationBlendMode.Add
            };
            EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode[animation.Animation] = animation;
        }
        else
        {
            EntityMachineCore.AnimManager.ActiveAnimationsByAnimCode[animation.Animation] = animation;
            // Unlike SetAnimation, an existing entry takes the new speed here, and its easing is
            // left as it was.
            animation.AnimationSpeed = speed;
            animation.BlendMode = EnumAnimationBlendMode.Add;
        }
    }

    public void RunSetupMachineAnimations()
    {
        var seatable = EntityMachineCore.GetBehavior<EntityBehaviorSeatable>();
        seatable.Controller = null;
        var seats = seatable.Seats;
        // Seat 0 is treated as the driver seat. The sea branch reads its controls, so that seat
        // must be an EntityMountableSeat.
        var driverSeat = seats[0] as EntityMountableSeat;

        /***********************
        * Ground Start
        */
        if (EntityMachineCore.IsMachineTypeGround())
        {
            // Ground machines play groundpoweredon and skidsup only while powered with charge
            // left; losing either stops both.
            if (EntityMachineCore.MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge())
            {

                EntityMachineCore.MachineVCM.AnimationVCM.SetAnimation(
                "groundpoweredon",
                1f
                );

                EntityMachineCore.MachineVCM.AnimationVCM.SetSkidAnimation(
                "skidsup",
                1f
                );
            }
            else
            {

                EntityMachineCore.StopAnimation("groundpoweredon");
                EntityMachineCore.StopAnimation("skidsup");
            }
        }
        /***********************
        * Ground End
        */

        /***********************
        * Sea Start
        */
        if (EntityMachineCore.IsMachineTypeSea())
        {
            if (EntityMachineCore.MachineVCM.FuelVCM.PoweredOnAndUsingBatteryCharge())
            {
                // Left and right are checked independently, so holding both plays both turn
                // animations.
                if (driverSeat.controls.Left)
                {
                    EntityMachineCore.MachineVCM.AnimationVCM.SetAnimation(
                    "seaturnleft",
                    1f
                    );
                }
                else
                {
                    EntityMachineCore.StopAnimation("seaturnleft");
                }

                if (driverSeat.controls.Right)
                {
                    EntityMachineCore.MachineVCM.AnimationVCM.SetAnimation(
                    "seaturnright",
                    1f
                    );
                }
                else
                {
                    EntityMachineCore.StopAnimation("seaturnright");
                }
            }
            else
            {
                // With no power or no charge, both turns stop whatever the controls say.
                EntityMachineCore.StopAnimation("seaturnleft");
                EntityMachineCore.StopAnimation("seaturnright");
            }
        }
        /***********************
        * Sea End
        */
    }
}
