using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game's camera settings: where the players' cameras put the listener, and the shared
    /// camera of elimination.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Camera Properties")]
    public class CameraProperties : ScriptableObject
    {
        [SerializeField]
        private CameraListenerProperties m_listenerProperties = new CameraListenerProperties();

        [SerializeField]
        private EliminationPlayingCameraProperties m_eliminationPlaying = new EliminationPlayingCameraProperties();

        public CameraListenerProperties ListenerProperties { get { return m_listenerProperties; } }
        public EliminationPlayingCameraProperties EliminationPlaying { get { return m_eliminationPlaying; } }
    }
}
