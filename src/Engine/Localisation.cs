using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The texts of the current language by key. A key without a text is shown as it is, so a
    /// missing translation shows on screen.
    /// </summary>
    public static class Localisation
    {
        private static readonly Dictionary<string, string> s_texts = new Dictionary<string, string>();

        public static string GetTranslation(string key)
        {
            string text;
            return s_texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Gives the key its text in the current language.
        /// </summary>
        public static void SetTranslation(string key, string text)
        {
            s_texts[key] = text;
        }
    }
}
