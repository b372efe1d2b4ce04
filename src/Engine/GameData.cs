namespace Engine
{
    /// <summary>
    /// Base of the data the game keeps for the whole session outside any scene (such as the match
    /// setup). It is made in code and then initialised once.
    /// </summary>
    public abstract class GameData
    {
        public abstract void Initialise();
    }
}
