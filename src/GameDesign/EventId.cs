namespace GameDesign
{
    public class EventId
    {
        /// <summary>
        /// What raised an event: the level flow or the game mode, and what happened.
        /// </summary>
        public enum ESourceTrigger
        {
            LevelFlow_EntrantFinished,
            LevelFlow_Overtime,
            GameMode_Overtime,
        }
    }
}
