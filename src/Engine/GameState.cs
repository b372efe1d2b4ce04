namespace Engine
{
    /// <summary>
    /// A state of the whole game (the front end, a level), run by the game state manager.
    /// </summary>
    public abstract class GameState
    {
        public virtual bool InGame()
        {
            return false;
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void Update()
        {
        }
    }
}
