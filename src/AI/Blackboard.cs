using System.Collections.Generic;
using GameDesign;

namespace AI
{
    /// <summary>
    /// Requests posted to the AI of particular vehicles, kept until their AI takes them.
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

        private readonly List<KeyValuePair<GDVehicleObject, ERequestType>> m_requests = new List<KeyValuePair<GDVehicleObject, ERequestType>>();

        /// <summary>
        /// Posts the request to the vehicle's AI; a request already waiting is not posted twice.
        /// </summary>
        public void PostRequest(GDVehicleObject vehicle, ERequestType type)
        {
            KeyValuePair<GDVehicleObject, ERequestType> request = new KeyValuePair<GDVehicleObject, ERequestType>(vehicle, type);
            if (!m_requests.Contains(request))
            {
                m_requests.Add(request);
            }
        }

        /// <summary>
        /// Takes the request waiting for the vehicle's AI; false when none waits.
        /// </summary>
        public bool TakeRequest(GDVehicleObject vehicle, ERequestType type)
        {
            return m_requests.Remove(new KeyValuePair<GDVehicleObject, ERequestType>(vehicle, type));
        }
    }
}
