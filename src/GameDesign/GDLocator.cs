namespace GameDesign
{
    /// <summary>
    /// A design asset that moves an object (a deployable) by itself: each object gets its own
    /// instance, run by the object's <see cref="GDLocatorComponent"/>.
    /// </summary>
    [Engine.GameAsset(8, Category = "GameDesignLocator", PrefixWithType = true, RemovePrefix = "GDLocator")]
    public abstract class GDLocator : GDElement
    {
        public abstract GDLocatorInstance CreateInstance();
    }
}
