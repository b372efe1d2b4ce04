using Engine;

namespace GameDesign
{
    /// <summary>
    /// A designer's test on the objects of a context.
    /// </summary>
    [GameAsset(8, Category = "GameDesignCondition", PrefixWithType = true, RemovePrefix = "GDCondition")]
    public abstract class GDCondition : GDElement
    {
        public abstract bool IsFulfilledInternal(ref GDContext context);
    }
}
