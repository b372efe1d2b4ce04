using GameDesign;

namespace Gameplay
{
    /// <summary>
    /// A part of the game that runs while a level is played: the level's game state initialises it
    /// when the level starts, updates it in the passes it asks for, and destroys it when the level
    /// is left.
    /// </summary>
    public abstract class GameSubsystem
    {
        public virtual void Initialise()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void Update()
        {
        }

        public virtual GDUpdateType GetRequiredUpdates()
        {
            return GDUpdateType.None;
        }
    }
}
