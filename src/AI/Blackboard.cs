using GameDesign;

namespace AI
{
    /// <summary>
    /// Where requests are posted to the AI of particular vehicles. No AI here takes them, so none
    /// is kept.
    /// </summary>
    public class Blackboard
    {
        public enum ERequestType
        {
            /// <summary>
            /// Look again at where the flags are and who holds them.
            /// </summary>
            StatusOfFlags,
        }

        public void PostRequest(GDVehicleObject vehicle, ERequestType type)
        {
        }
    }
}
