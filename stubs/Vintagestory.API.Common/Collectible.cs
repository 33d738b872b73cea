// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls.
using System.Collections.Generic;
using System.Text;
using Vintagestory.API.Config;
using Vintagestory.API.Datastructures;

namespace Vintagestory.API.Common
{
    public enum EnumItemClass { Block, Item }

    /// <summary>An item or block type, made by the host from a type file through the class registry.</summary>
    public abstract partial class CollectibleObject
    {
        public int Id;
        public AssetLocation Code;
        public string Class;
        public JsonObject Attributes = new JsonObject(null);
        public Dictionary<string, string> Variant = new Dictionary<string, string>();
        public int MaxStackSize = 64;
        protected ICoreAPI api;

        public abstract EnumItemClass ItemClass { get; }

        public string CodeWithoutParts(int parts)
        {
            var p = Code.Path.Split('-');
            return string.Join("-", p, 0, System.Math.Max(1, p.Length - parts));
        }

        public string FirstCodePart() => Code.FirstCodePart();

        public virtual void OnLoaded(ICoreAPI api) { this.api = api; }

        public virtual string GetHeldItemName(ItemStack itemStack)
        {
            string key = Code.Domain + ":" + (ItemClass == EnumItemClass.Item ? "item-" : "block-") + Code.Path;
            return Lang.GetMatching(key);
        }

        /// <summary>
        /// Adds nothing in this stub, while the game's version writes stack details such as
        /// durability or nutrition into the text.
        /// </summary>
        public virtual void GetHeldItemInfo(ItemSlot inSlot, StringBuilder dsc, IWorldAccessor world, bool withDebugInfo) { }

        public override string ToString() => Code?.ToString();
    }

    public class Item : CollectibleObject
    {
        public int ItemId => Id;
        public override EnumItemClass ItemClass => EnumItemClass.Item;
    }

    public class ItemStack
    {
        public CollectibleObject Collectible;
        public int StackSize;
        public ITreeAttribute Attributes = new TreeAttribute();

        public ItemStack() { }
        public ItemStack(CollectibleObject collectible, int quantity = 1) { Collectible = collectible; StackSize = quantity; }
        public ItemStack(Item item, int quantity = 1) : this((CollectibleObject)item, quantity) { }
        public ItemStack(Block block, int quantity = 1) : this((CollectibleObject)block, quantity) { }

        public EnumItemClass Class => Collectible.ItemClass;
        public Item Item => Collectible as Item;
        public Block Block => Collectible as Block;
        public int Id => Collectible.Id;

        public string GetName() => Collectible.GetHeldItemName(this);

        public ItemStack Clone() => new ItemStack(Collectible, StackSize) { Attributes = Attributes.Clone() };

        public override string ToString() => $"{StackSize}x {Collectible.Code}";
    }
}
