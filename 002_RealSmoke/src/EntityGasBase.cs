/*
 * Base gas entity that keeps its state in watched attributes: amount, total thermal energy, volume
 * and the surrounding temperature. Temperature is derived as energy per unit of amount and
 * specific heat, so adding or removing gas or heat works through Energy and Amount. MergeOrRepel
 * chooses between Merge, which pools a nearby gas into this one, and Repel, which pushes the two
 * apart, using Obstructed to test the line between them. Buoyancy feeds the vertical acceleration
 * in the gas physics behavior.
 */
using System;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;
using Vintagestory.GameContent;

namespace RealSmoke;

public abstract class EntityGasBase : Entity
{
    public static readonly int MaxAmount = 64;

    public virtual float DragCoefficient => 0.5f;
    public virtual float Density => 1;
    public virtual float SpecificHeat => 1;
    /// <summary>
    /// Each setter marks its attribute path dirty, so the new value goes out with the watched
    /// attributes.
    /// </summary>
    public float EnvironmentTemperature {
        get => WatchedAttributes.GetFloat("environmentTemperature", 0);
        protected set {
            WatchedAttributes.SetFloat("environmentTemperature", value);
            WatchedAttributes.MarkPathDirty("environmentTemperature");
        }
    }
    public int Amount {
        get => WatchedAttributes.GetInt("amount", 0);
        protected set {
            // Any value set, including 0 or a negative one, is stored as at least 1 and at most
            // MaxAmount.
            WatchedAttributes.SetInt("amount", GameMath.Clamp(value, 1, MaxAmount));
            WatchedAttributes.MarkPathDirty("amount");
        }
    }
    
    public float Energy {
        get => WatchedAttributes.GetFloat("energy", 0);
        protected set {
            WatchedAttributes.SetFloat("energy", value);
            WatchedAttributes.MarkPathDirty("energy");
        }
    }

    public float Volume {
        get => WatchedAttributes.GetFloat("volume", 1);
        protected set {
            WatchedAttributes.SetFloat("volume", value);
            WatchedAttributes.MarkPathDirty("volume");
        }
    }

    /// <summary>
    /// Energy 5863 over amount 20 and specific heat 1 gives 293.15 K, which is 20 °C. With no
    /// amount the property returns 0.0001 instead of dividing by zero.
    /// </summary>
    protected float TemperatureKelvin =>
        Amount > 0
            ? (Energy / (Amount * SpecificHeat))
            : 0.0001f;
    
    public float Temperature 
    {
        get => FromKelvin(TemperatureKelvin);
        // Setting a temperature rewrites the energy for the current amount, so Amount must be set
        // first.
        set => Energy = ToKelvin(value) * Amount * SpecificHeat;
    }
    
    public void Compress(float newVolume)
    {
        Volume = newVolume;
        ExplosionCheck();
    }

    /// <summary>
    /// Pressure is nonzero only when compressed below volume 1, and it grows sharply as the volume
    /// nears 0: amount 10 at 300 K and volume 0.5 gives 3000 / 0.5 = 6000.
    /// </summary>
    protected float _pressure => Volume < 1f ? ((Amount * TemperatureKelvin) / (1f - Volume)) : 0f;
    public float Pressure => _pressure;

    public void Decompress()
    {
        Volume = 1;
    }

    /**
     * Not a real physics formula
     */
    public float Diffusion()
    {
        return Temperature / Density;
    }

    public void ApplyWattsHeatOrCold(float deltaTime, float watts)
    {
        float step = 0.1f;
        // The loop also runs at deltaTime 0 and adds 0.1 x watts per pass. A deltaTime of 0.25
        // passes at 0.25, 0.15 and 0.05, so it adds three steps.
        for (; deltaTime >= 0f; deltaTime -= step)
        {
            AddEnergy(step * watts);
        }
        
        ExplosionCheck();
    }

    public void ApplyEnvironmentalHeatOrCold(float deltaTime)
    {
        float step = 0.01f;
        for (; deltaTime >= 0f; deltaTime -= step)
        {
            // Each 0.01 s pass moves the temperature 2.5 percent of the way toward the surrounding
            // temperature, and the gap is recomputed after every pass.
            float tempDif = EnvironmentTemperature - Temperature;
            AddEnergy(0.025f * tempDif * Amount * SpecificHeat);
        }

        ExplosionCheck();
    }

    public void AddEnergy(float energy)
    {
        Energy += energy;
        ExplosionCheck();
    }

    public int TransferGas(ref int receivable, float temperature)
    {
        // Takes as much of receivable as fits under MaxAmount and lowers receivable by that much:
        // amount 60 and receivable 10 move 4 units and leave receivable at 6. The incoming units
        // bring energy at their own kelvin temperature, so the mix settles at the amount-weighted
        // mean temperature.
        int transfer = Math.Min(receivable, MaxAmount - Amount);

        if (transfer <= 0) return transfer;

        Amount += transfer;
        Energy +=
            (ToKelvin(temperature) * transfer * SpecificHeat);
        receivable -= transfer;

        return transfer;
    }

    public void RemoveGas(int amount)
    {
        int removed = Math.Min(Amount, amount);
        
        // Energy leaves at the current temperature, so after a partial removal the remaining gas
        // keeps the same energy per unit and the same temperature.
        Energy -= (removed * TemperatureKelvin * SpecificHeat);
        Amount -= removed;
    }

    public virtual void Dissipate()
    {
        Amount -= 1;
    }

    public bool MergeOrRepel(EntityGasBase other, bool allowedToMerge)
    {
        if (other == null) return false;

        var pos1 = ServerPos.XYZ;
        var pos2 = other.ServerPos.XYZ;

        double dx = pos2.X - pos1.X;
        double dy = pos2.Y - pos1.Y;
        double dz = pos2.Z - pos1.Z;

        // Gases whose centres are more than one block apart do not interact, and the call returns
        // false. Otherwise it returns true, whether the gases merged or repelled.
        if (Math.Sqrt(dx * dx + dy * dy + dz * dz) > 1) return false;

        if (allowedToMerge && Amount + other.Amount <= MaxAmount && !Obstructed(other))
        {
            Merge(other);
        }
        else
        {
            Repel(other);
        }

        return true;
    }

    public void Merge(EntityGasBase other)
    {
        int combinedAmount = Amount + other.Amount;

        // Motion and position become amount-weighted means: 10 units at X 0 and 30 units at X 1
        // end up at X 0.75.
        ServerPos.Motion =
            (ServerPos.Motion *
             Amount + other.ServerPos.Motion *
             other.Amount) /
            combinedAmount;
        ServerPos.SetFrom(
            (ServerPos.XYZ *
             Amount + other.ServerPos.XYZ *
             other.Amount) / combinedAmount);

        Amount += other.Amount;
        Energy += other.Energy;

        other.RemoveGas(other.Amount);
        WatchedAttributes.MarkAllDirty();
        
        ExplosionCheck();
    }
    
    /// <summary>
    /// Within -0.5 to 0.5 the change is added and the result is clamped to that range. Beyond it,
    /// only a change toward zero is applied: 0.7 with +0.1 stays 0.7, and with -0.1 it becomes 0.6.
    /// </summary>
    internal static void AddLimitedMotion(ref double motion, double modifier)
    {
        if (motion < -0.5)
        {
            if (modifier > 0)
                motion += modifier;
        }
        else if (motion > 0.5)
        {
            if (modifier < 0)
                motion += modifier;
        }
        else
        {
            motion = GameMath.Clamp(motion + modifier, -0.5, 0.5);
        }
    }

    public void Repel(EntityGasBase other)
    {
        Vec3d distance = other.ServerPos.XYZ - ServerPos.XYZ;

        // The squared distance is floored at 0.1, which caps the force between gases that nearly
        // overlap.
        float lengthSq = (float)Math.Max(0.1, distance.LengthSq());
        float length = MathF.Sqrt(lengthSq);

        // The smaller gas, or the lower one when the amounts are equal, takes the first branch.
        // The vertical part becomes 5 times this gas's buoyancy sign, and near-zero X and Z become
        // 0.1, so vertically aligned gases still part sideways. The offset is then divided by the
        // length measured before these overrides.
        if ((Amount < other.Amount) || (Amount == other.Amount && ServerPos.Y < other.ServerPos.Y))
        {
            if (Math.Abs(distance.X) < 0.1) distance.X = 0.1;
            distance.Y = Math.Sign(Buoyancy()) * 5;
            if (Math.Abs(distance.Z) < 0.1) distance.Z = 0.1;
        }
        else
        {
            if (Math.Abs(distance.X) < 0.1) distance.X = -0.1;
            distance.Y = -Math.Sign(Buoyancy()) * 5;
            if (Math.Abs(distance.Z) < 0.1) distance.Z = -0.1;
        }
        
        Vec3d normalDistance = distance / length;

        // Example for amounts 10 and 20, 0.5 apart, with positive buoyancy and the first branch:
        // the force factor is 10 x 20 x 0.002 / 0.25 = 1.6 and the Y force is 10 x 1.6 = 16. This
        // gas's Y change of 1.6 clamps to 0.5 and is subtracted; the other gas's 0.8 clamps to
        // 0.15 and is added.
        float forceFactor = (Amount * other.Amount * 0.002f) / lengthSq;

        Vec3d force = normalDistance * forceFactor;

        double xTheoreticalOwnChange = GameMath.Clamp(force.X / Amount, -0.25, 0.25);
        double yTheoreticalOwnChange = GameMath.Clamp(force.Y / Amount, -0.15, 0.5);
        double zTheoreticalOwnChange = GameMath.Clamp(force.Z / Amount, -0.25, 0.25);

        double xTheoreticalOtherChange = GameMath.Clamp(force.X / other.Amount, -0.25, 0.25);
        double yTheoreticalOtherChange = GameMath.Clamp(force.Y / other.Amount, -0.5, 0.15);
        double zTheoreticalOtherChange = GameMath.Clamp(force.Z / other.Amount, -0.25, 0.25);

        AddLimitedMotion(ref ServerPos.Motion.X, -xTheoreticalOwnChange);
        AddLimitedMotion(ref ServerPos.Motion.Y, -yTheoreticalOwnChange);
        AddLimitedMotion(ref ServerPos.Motion.Z, -zTheoreticalOwnChange);

        AddLimitedMotion(ref other.ServerPos.Motion.X, xTheoreticalOtherChange);
        AddLimitedMotion(ref other.ServerPos.Motion.Y, yTheoreticalOtherChange);
        AddLimitedMotion(ref other.ServerPos.Motion.Z, zTheoreticalOtherChange);
    }

    public bool Obstructed(EntityGasBase other)
    {
        var pos1 = ServerPos.XYZ;
        var pos2 = other.ServerPos.XYZ;

        double dx = pos2.X - pos1.X;
        double dy = pos2.Y - pos1.Y;
        double dz = pos2.Z - pos1.Z;

        double length = Math.Sqrt(dx * dx + dy * dy + dz * dz);

        // Gases closer than 0.2 are never obstructed.
        if (length < 0.2) return false;

        double invLength = 1.0 / length;
        dx *= invLength;
        dy *= invLength;
        dz *= invLength;

        int amountOfSteps = (int)(length * 4);
        if (amountOfSteps < 1) amountOfSteps = 1;

        double stepChange = length / amountOfSteps;

        double currentX = pos1.X;
        double currentY = pos1.Y;
        double currentZ = pos1.Z;
        
        // First a grown box is tested at a point half a block along the unit direction, with
        // radius half the distance minus 0.1. Then points about a quarter block apart are tested
        // strictly between the two gases: at distance 0.9 there are 3 steps of 0.3, sampled at 0.3
        // and 0.6.
        Vec3d middlePoint = new Vec3d(pos1.X + dx / 2f, pos1.Y + dy / 2f, pos1.Z + dz / 2f);
        if (GetBehavior<EntityBehaviorGasPhysics>().ProbableCollision(middlePoint, (float)(length / 2 - 0.1)))
        {
            return true;
        }

        for (int i = 1; i < amountOfSteps; i++)
        {
            currentX += dx * stepChange;
            currentY += dy * stepChange;
            currentZ += dz * stepChange;

            if (GetBehavior<EntityBehaviorGasPhysics>().ProbableCollision(new Vec3d(currentX, currentY, currentZ)))
            {
                return true;
            }
        }

        return false;
    }

    public override void Ignite()
    {
    }

    public virtual bool Explosive()
    {
        return false;
    }
    
    public void ExplosionCheck()
    {
    }

    public float Corrosion()
    {
        return 0f;
    }

    public float Asphyxiating()
    {
        return 0f;
    }

    public virtual void OnEntityTouch(Entity entity)
    {
    }

    public virtual void OnBlockTouch(Block block)
    {
    }

    protected float FromKelvin(float kelvin)
    {
        return kelvin - 273.15f;
    }

    protected float ToKelvin(float celsius)
    {
        return celsius + 273.15f;
    }


    /**
     * Calculates the Buoyancy of this entity 
     */
    public float Buoyancy()
    {
        return Buoyancy(Temperature, EnvironmentTemperature, Density);
    }

    /**
     * Calculates the Buoyancy of a certain entity 
     */
    public static float Buoyancy(float temperature, float environmentTemperature, float density)
    {
        // Positive when the gas is warmer than its surroundings, scaled down by density: gas at
        // 100 °C in 20 °C surroundings with density 1 gives 80.
        return (temperature - environmentTemperature) / density;
    }

    public override bool IsInteractable => false;
}
