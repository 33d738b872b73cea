namespace rustboundmagic.src.client.dialog.helpers
{
    /// <summary>
    /// One entry of a skill grid; the grid shows its name in the entry's slot.
    /// </summary>
    public class SkillItemRM
    {
        public string Name;
    }
}
