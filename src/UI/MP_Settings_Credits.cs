/*
 * Scrolls the credits upward by recycling a fixed pool of title and body text slots, which are
 * filled from the credits asset. Each slot keeps its own y offset and the height of the section it
 * holds. PopulateList stacks the first sections downward from m_bottom. GameUpdate raises every
 * slot by m_scrollspeed; any slot that passes m_top is refilled with the next section, wrapping to
 * the first, and placed below the whole stack. Only the title transforms are moved here.
 */
using Engine;
using Engine.UI;
using System.Text;
using UnityEngine;

namespace UI
{
    public class MP_Settings_Credits : MenuPage
    {
        /// <summary>
        /// Distance added to every slot's y offset on each GameUpdate call.
        /// </summary>
        [ShowInUiEditor()]
        public float m_scrollspeed;
        [ShowInUiEditor()]
        public float m_top = 200.0f;
        [ShowInUiEditor()]
        public float m_bottom = -400.0f;
        [ShowInUiEditor()]
        public GameObject m_logosPC;
        [ShowInUiEditor()]
        public GameObject m_logosConsole;

        [ShowInUiEditor()]
        public UITextArray m_titleArray = new UITextArray(0);
        [ShowInUiEditor()]
        public UITextArray m_bodyArray = new UITextArray(0);

        private CreditsProperties m_creditsProperties;
        /// <summary>
        /// Both arrays run parallel to m_titleArray. One holds each slot's current y, the other the
        /// SectionOffset height of the section in that slot.
        /// </summary>
        private float[] m_yOffsets;
        private float[] m_entrySize;
        /// <summary>
        /// Index of the next section to load. GameUpdate wraps it to 0 after the last section.
        /// </summary>
        private int m_currentEntry;
        private StringBuilder m_sb = new StringBuilder(1000);

        public static readonly int c_pageId = HashUtils.HashString("MP_Settings_Credits"); 
        public override int GetPageId()
        {
            return c_pageId;
        }

        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);

            // PC logos are always shown and console logos hidden.
            if (m_logosConsole.activeSelf == true)
            {
                m_logosConsole.SetActive(false);
            }

            if (m_logosPC.activeSelf == false)
            {
                m_logosPC.SetActive(true);
            }
               
            m_creditsProperties = GameAssetSystem.GetAsset<CreditsProperties>();
            m_currentEntry = 0;
            PopulateList();
        }

        void PopulateList()
        {
            m_yOffsets = new float[m_titleArray.Length];
            int l = m_yOffsets.Length;

            for (int i = 0; i < l; ++i)
            {
                m_yOffsets[i] = m_bottom;
            }

            m_entrySize = new float[m_titleArray.Length];
            l = m_entrySize.Length;

            for (int i = 0; i < l; ++i)
            {
                m_entrySize[i] = 0.0f;
            }

            l = 0;

            // Fills the smaller of the slot count and the section count. Unfilled slots keep their
            // existing text and sit at m_bottom with height 0 until they are recycled.
            if (m_titleArray.Length > m_creditsProperties.CreditElementArray.Length)
            {
                l = m_creditsProperties.CreditElementArray.Length;
            }
            else
            {
                l = m_titleArray.Length;
            }

            for (int i = 0; i < l; ++i)
            {
                PopulateEntry(m_currentEntry, i);
                m_currentEntry++;
            }
        }

        /// <summary>
        /// Places the slot below the stack: its y is the highest current offset minus the total
        /// height of all slots. For example, with m_bottom -400 and section heights 100 and 150,
        /// the first three sections land at -400, -500 and -650.
        /// </summary>
        void PopulateEntry(int entryID, int listID)
        {

            float totalHeight = 0;
            int l = m_entrySize.Length;

            for (int j = 0; j < l; ++j)
            {
                totalHeight += m_entrySize[j];
            }

            // Starting at m_bottom means the first fill, when every offset equals m_bottom, places
            // the slot at m_bottom.
            float threshold = m_bottom;

            l = m_yOffsets.Length;

            for (int j = 0; j < l; ++j)
            {
                if (m_yOffsets[j] > threshold)
                {
                    threshold = m_yOffsets[j];
                }
            }

            m_titleArray[listID].text = m_creditsProperties.CreditElementArray[entryID].Sectiontitle;
            m_yOffsets[listID] = threshold - totalHeight;
            m_entrySize[listID] = m_creditsProperties.CreditElementArray[entryID].SectionOffset;

            // body
            StringArray bodyList = m_creditsProperties.CreditElementArray[entryID].Sectionbodylist;
            // Reuses one builder and resets its length for each section, joining the body lines
            // with newlines.
            m_sb.Length = 0;

            for (int j = 0; j < bodyList.Length; ++j)
            {
                if (j > 0)
                    m_sb.Append("\n");

                // Each line is translated only when the section is flagged for translation.
                if (m_creditsProperties.CreditElementArray[entryID].BodyNeedsTranslation == true)
                    m_sb.Append(Localisation.GetTranslation(bodyList[j]));
                else
                    m_sb.Append(bodyList[j]);
            }

            m_bodyArray[listID].text = m_sb.ToString();
        }

        public override void Close(UiPage causativePage, bool force = false)
        {
            base.Close(causativePage, force);
        }

        public override void GameUpdate(UiTimeDelta timeDelta)
        {
            base.GameUpdate(timeDelta);

            // Each slot rises independently. When a slot passes m_top, the index is wrapped before
            // PopulateEntry reads the asset, so it stays in range and the roll loops.
            int l = m_yOffsets.Length;

            for (int i = 0; i < l; ++i)
            {
                m_yOffsets[i] += (1.0f * m_scrollspeed);

                if (m_yOffsets[i] > m_top)
                {
                    if (m_currentEntry >= m_creditsProperties.CreditElementArray.Length)
                    {
                        m_currentEntry = 0;
                    }

                    PopulateEntry(m_currentEntry, i);
                    m_currentEntry++;
                }

                Vector3 newPos = new Vector3(m_titleArray[i].rectTransform.localPosition.x, m_yOffsets[i], m_titleArray[i].rectTransform.localPosition.z);
                m_titleArray[i].rectTransform.localPosition = newPos;
            }
        }
    }
}
