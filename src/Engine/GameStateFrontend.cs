namespace Engine
{
    /// <summary>
    /// The menus, outside any level: the state the game starts in.
    /// </summary>
    public class GameStateFrontend : GameState
    {
    }
}
