using Engine;

namespace UI
{
    /// <summary>
    /// The rankings page showing the player's own rank, reached from Home when online. Only its
    /// page id is here; the page itself is not in the repository.
    /// </summary>
    public class MP_Rankings_Your_Rank
    {
        public static readonly int c_pageId = HashUtils.HashString("MP_Rankings_Your_Rank");
    }
}
