// Stand-in for the Unity engine: LayerMask (a mask of layers, as an int), with the project's layer table.
namespace UnityEngine
{
    /// <summary>
    /// Layer names and numbers. Unity's built-in layers are 0 "Default", 1 "TransparentFX",
    /// 2 "Ignore Raycast", 4 "Water" and 5 "UI"; the project's own layers, from 8 on, are the names
    /// the game's files ask for: 8 "GameplayObjects".
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "GameplayObjects", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        /// <summary>The mask: a bit for each layer.</summary>
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer's number, or -1 for a name not in the table.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(s_layerNames, layerName);
        }

        /// <summary>The mask with a bit for each named layer; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
