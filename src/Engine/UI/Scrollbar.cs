using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The scroll indicator beside a list: how many rows it has and which is current.
    /// </summary>
    public class Scrollbar : MonoBehaviour
    {
        public int CurrentIndex { get; set; }
        public int NumEntries { get; set; }
    }
}
