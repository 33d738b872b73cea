// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
namespace Vintagestory.API.Common
{
    /// <summary>
    /// A subset of the game's types: the game's IPlayer declares more members, and its DamageSource
    /// has more fields, such as DamageTier.
    /// </summary>
    public enum EnumGameMode { Guest, Survival, Creative, Spectator }

    public interface IWorldPlayerData
    {
        EnumGameMode CurrentGameMode { get; set; }
    }

    public interface IPlayer
    {
        string PlayerUID { get; }
        string PlayerName { get; }
        EntityPlayer Entity { get; }
        IPlayerInventoryManager InventoryManager { get; }
        string[] Privileges { get; }
        IWorldPlayerData WorldData { get; }
        bool HasPrivilege(string privilegeCode);
    }

    public partial class DamageSource
    {
        public EnumDamageSource Source;
        public EnumDamageType Type;
        public Entities.Entity SourceEntity;
        public Entities.Entity CauseEntity;
    }

    public enum EnumDamageSource { Block, Player, Fall, Drown, Revive, Void, Suicide, Internal, Entity, Explosion, Machine, Unknown, Weather }
    public enum EnumDamageType { Gravity, Fire, BluntAttack, SlashingAttack, PiercingAttack, Suffocation, Heal, Poison, Hunger, Crushing, Frost, Electricity, Heat, Injury }
}
