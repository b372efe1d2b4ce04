using System.Collections.Generic;
using GameDesign;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module of the vehicles shown in menu scenes (avatars): it makes a player's choice
    /// of vehicle under a place of the scene and takes it away again.
    /// </summary>
    public class AvatarVehicleModule : MonoBehaviour
    {
        private static AvatarVehicleModule s_instance = null;

        private readonly List<GDAvatarVehicleObject> m_avatars = new List<GDAvatarVehicleObject>();

        public static AvatarVehicleModule Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The vehicle of the choice, named, placed at the parent and moving with it.
        /// </summary>
        public GDAvatarVehicleObject CreateAvatarVehicle(string name, VehicleChoice vehicleChoice, Transform parent)
        {
            GameObject go = new GameObject(string.IsNullOrEmpty(name) ? vehicleChoice.VehicleName : name);
            go.transform.SetParent(parent, false);
            GDAvatarVehicleObject avatar = go.AddComponent<GDAvatarVehicleObject>();
            avatar.VehicleChoice = vehicleChoice;
            m_avatars.Add(avatar);
            return avatar;
        }

        /// <summary>
        /// The vehicle is taken out of the scene (destroyed at the end of the frame).
        /// </summary>
        public void DestroyAvatarVehicle(GDAvatarVehicleObject avatar)
        {
            if (m_avatars.Remove(avatar) && avatar != null)
            {
                Destroy(avatar.gameObject);
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
