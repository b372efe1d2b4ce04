namespace GameDesign
{
    /// <summary>
    /// Something that holds modifications on an object (a state asset, a contraption): each actor's
    /// hold is counted apart from the others'.
    /// </summary>
    public interface IGDModificationActor
    {
    }
}
