using Engine;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The loading screen's hints: the title shown above them and the sets of hints, each set
    /// flagged with the loads and game modes it is shown for.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Loading Properties")]
    public class LoadingProperties : ScriptableObject
    {
        [SerializeField]
        private string m_hintTitle = string.Empty;

        [SerializeField]
        private HintArray[] m_hintArrays = new HintArray[0];

        /// <summary>
        /// The localisation key of the title above the hint.
        /// </summary>
        public string HintTitle { get { return m_hintTitle; } }

        public HintArray[] HintEArray { get { return m_hintArrays; } }
    }
}
