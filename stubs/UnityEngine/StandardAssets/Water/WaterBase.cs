// Stand-in for the Unity Standard Assets water scripts: WaterBase (no water is drawn).
using UnityEngine;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// Would set the water shader up for each camera drawing a water tile; here it only keeps what
    /// it was handed.
    /// </summary>
    public class WaterBase : MonoBehaviour
    {
        /// <summary>How many times a tile has been handed over.</summary>
        public int TilesRendered { get; private set; }

        public Transform LastTile { get; private set; }

        public Camera LastCamera { get; private set; }

        public void WaterTileBeingRendered(Transform tr, Camera currentCam)
        {
            TilesRendered++;
            LastTile = tr;
            LastCamera = currentCam;
        }
    }
}
