using System;
using System.Globalization;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// One value of a data access object, reached through the object's own accessors. It is kept in
    /// the back ends its flags name, as text. For each back end it remembers the text last read from
    /// or written to it: the property is in sync with a back end while its value still gives that
    /// text.
    /// </summary>
    public class DataAccessProperty
    {
        private const int c_flagCount = 7;

        private readonly string m_key;
        private readonly DataAccessPropertyFlags m_flags;
        private readonly Type m_type;
        private readonly Func<object> m_getter;
        private readonly Action<object> m_setter;
        private readonly string[] m_syncedText = new string[c_flagCount];
        private readonly bool[] m_synced = new bool[c_flagCount];
        private string m_defaultText;

        public DataAccessProperty(string key, DataAccessPropertyFlags flags, Type type, Func<object> getter, Action<object> setter)
        {
            m_key = key;
            m_flags = flags;
            m_type = type;
            m_getter = getter;
            m_setter = setter;
            m_defaultText = GetText();
        }

        /// <summary>
        /// The name the back ends keep the value under; unique among the objects of a manager.
        /// </summary>
        public string Key { get { return m_key; } }

        public DataAccessPropertyFlags Flags { get { return m_flags; } }

        public string GetText()
        {
            return ToText(m_getter());
        }

        public void SetText(string text)
        {
            m_setter(FromText(text, m_type));
        }

        /// <summary>
        /// Takes the current value as the one that <see cref="Reset"/> restores.
        /// </summary>
        public void CaptureDefault()
        {
            m_defaultText = GetText();
        }

        public void Reset()
        {
            SetText(m_defaultText);
        }

        /// <summary>
        /// True when, for every back end of the flags that the property is kept in, the value gives
        /// the text last read from or written to that back end.
        /// </summary>
        public bool IsInSync(DataAccessPropertyFlags flags)
        {
            string text = GetText();
            for (int i = 0; i < c_flagCount; ++i)
            {
                if (HasBit(flags & m_flags, i) && (!m_synced[i] || m_syncedText[i] != text))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records the current value as the one held by the back ends of the flags.
        /// </summary>
        public void MarkSynced(DataAccessPropertyFlags flags)
        {
            string text = GetText();
            for (int i = 0; i < c_flagCount; ++i)
            {
                if (HasBit(flags & m_flags, i))
                {
                    m_synced[i] = true;
                    m_syncedText[i] = text;
                }
            }
        }

        /// <summary>
        /// Forgets what the back ends of the flags hold, so the next write sends the value again.
        /// </summary>
        public void MarkAsDesync(DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < c_flagCount; ++i)
            {
                if (HasBit(flags & m_flags, i))
                {
                    m_synced[i] = false;
                }
            }
        }

        private static bool HasBit(DataAccessPropertyFlags flags, int bit)
        {
            return ((int)flags & (1 << bit)) != 0;
        }

        /// <summary>
        /// Invariant text: numbers as written in code, enums by name, int arrays comma-separated,
        /// null as null.
        /// </summary>
        private static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            int[] array = value as int[];
            if (array != null)
            {
                return string.Join(",", array);
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (text == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(int[]))
            {
                if (text.Length == 0)
                {
                    return new int[0];
                }
                string[] parts = text.Split(',');
                int[] values = new int[parts.Length];
                for (int i = 0; i < parts.Length; ++i)
                {
                    values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
                }
                return values;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
