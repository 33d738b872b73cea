namespace brirazo.src.common.entity
{
    /// <summary>
    /// A mountable machine still under construction: it seats and moves like any mountable and
    /// has no machine systems yet. It is registered under the literal "EntityMountableConstruction".
    /// </summary>
    public class EntityMountableConstruction : EntityMountable
    {
    }
}
