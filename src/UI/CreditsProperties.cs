using System;
using Engine;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The credits: one element per section, with its title, the height it takes on screen and
    /// its lines.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Credits Properties")]
    public class CreditsProperties : ScriptableObject
    {
        [Serializable]
        public class CreditElement
        {
            [SerializeField]
            private string m_sectionTitle;
            [SerializeField]
            private float m_sectionOffset;
            [SerializeField]
            private StringArray m_sectionBodyList;
            [SerializeField]
            private bool m_bodyNeedsTranslation;

            public CreditElement(string sectionTitle, float sectionOffset, StringArray sectionBodyList, bool bodyNeedsTranslation)
            {
                m_sectionTitle = sectionTitle;
                m_sectionOffset = sectionOffset;
                m_sectionBodyList = sectionBodyList;
                m_bodyNeedsTranslation = bodyNeedsTranslation;
            }

            /// <summary>
            /// The localisation key of the section's title.
            /// </summary>
            public string Sectiontitle { get { return m_sectionTitle; } }

            /// <summary>
            /// The height of the section on screen.
            /// </summary>
            public float SectionOffset { get { return m_sectionOffset; } }

            public StringArray Sectionbodylist { get { return m_sectionBodyList; } }

            /// <summary>
            /// True when the lines are localisation keys, false for names shown as written.
            /// </summary>
            public bool BodyNeedsTranslation { get { return m_bodyNeedsTranslation; } }
        }

        [SerializeField]
        private CreditElement[] m_creditElements = new CreditElement[0];

        public CreditElement[] CreditElementArray { get { return m_creditElements; } }
    }
}
