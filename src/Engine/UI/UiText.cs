using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A text of the UI: the raw text it was given (usually a localisation key) and the text it
    /// shows.
    /// </summary>
    public class UiText : MonoBehaviour
    {
        public string rawText;

        private string m_text;

        /// <summary>
        /// The text shown. Set, it takes a localisation key: the key becomes the raw text and its
        /// translation is shown.
        /// </summary>
        public string text
        {
            get { return m_text; }
            set
            {
                rawText = value == null ? string.Empty : value;
                m_text = Localisation.GetTranslation(rawText);
            }
        }

        /// <summary>
        /// The placement of the text in its panel.
        /// </summary>
        public Transform rectTransform
        {
            get { return transform; }
        }

        /// <summary>
        /// Shows the translated text. With keepRawText the raw text (the key) is kept, so the text
        /// can be translated again from it; otherwise the translation becomes the raw text too.
        /// </summary>
        public void SetTranslation(string translation, bool keepRawText = false)
        {
            m_text = translation;
            if (!keepRawText)
            {
                rawText = translation;
            }
        }
    }
}
