namespace brirazo.src.common.item;

/// <summary>
/// The machine's blueprint: a tooltip item, shown as ItemGeneric shows its items.
/// </summary>
public class ItemMachineSchematic : ItemGeneric
{
    public static new string NAME { get; } = "ItemMachineSchematic";
    public ItemMachineSchematic() { }
}
