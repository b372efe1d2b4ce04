using Engine;
using UnityEngine;

namespace Gameplay.Progression
{
    /// <summary>
    /// The ranked divisions, lowest first, by the localisation keys of their names; the last is
    /// the elite division.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Division Properties")]
    public class DivisionProperties : ScriptableObject
    {
        [SerializeField]
        private StringArray m_divisions = new StringArray(0);

        public StringArray Divisions { get { return m_divisions; } }
    }
}
