using System.Collections.Generic;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// A back end of a manager's data (the cloud save, the platform account, the network). It holds
    /// the values last read from or written to its origin, by property key, and hands them to the
    /// manager's data access objects.
    /// </summary>
    public abstract class DataObject
    {
        public enum DataObjectEvent
        {
            /// <summary>A read from the origin ended; the flag says whether it succeeded.</summary>
            ReadFinish,
        }

        public delegate void OnDataObjectDelegate(DataObjectEvent e, bool withSuccess);

        private readonly DataAccessManager m_manager;
        private readonly DataAccessPropertyFlags m_flags;
        private readonly bool m_readEnabled;
        private readonly bool m_writeEnabled;
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private bool m_hasData;

        public event OnDataObjectDelegate OnDataObjectEvent;

        protected DataObject(DataAccessManager manager, DataAccessPropertyFlags flags, bool readEnabled, bool writeEnabled)
        {
            m_manager = manager;
            m_flags = flags;
            m_readEnabled = readEnabled;
            m_writeEnabled = writeEnabled;
        }

        public DataAccessManager Manager { get { return m_manager; } }

        /// <summary>
        /// The property flags this back end keeps.
        /// </summary>
        public DataAccessPropertyFlags Flags { get { return m_flags; } }

        /// <summary>
        /// True once a read from the origin succeeded (until invalidated).
        /// </summary>
        public bool HasData { get { return m_hasData; } }

        /// <summary>
        /// The held values by property key.
        /// </summary>
        public Dictionary<string, string> Values { get { return m_values; } }

        /// <summary>
        /// Starts the object empty.
        /// </summary>
        public virtual void Initialise()
        {
            Invalidate();
        }

        /// <summary>
        /// Drops the held values.
        /// </summary>
        public void Invalidate()
        {
            m_values.Clear();
            m_hasData = false;
        }

        /// <summary>
        /// Reads the origin into the held values, then raises ReadFinish with the outcome. A read
        /// of an object that may not be read fails.
        /// </summary>
        public void ReadFromOrigin()
        {
            bool success = m_readEnabled && LoadFromOrigin(m_values);
            if (success)
            {
                m_hasData = true;
            }
            Raise(DataObjectEvent.ReadFinish, success);
        }

        /// <summary>
        /// Gives the held values of the flags to the properties of the objects, which then count as
        /// in sync with this back end.
        /// </summary>
        public void ApplyTo(List<DataAccessObject> daos, DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < daos.Count; ++i)
            {
                List<DataAccessProperty> properties = daos[i].Properties;
                for (int j = 0; j < properties.Count; ++j)
                {
                    DataAccessProperty property = properties[j];
                    string text;
                    if ((property.Flags & flags) != 0 && m_values.TryGetValue(property.Key, out text))
                    {
                        property.SetText(text);
                        property.MarkSynced(flags);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the values of the flags from the objects (only those out of sync when
        /// changedOnly) and saves the held values to the origin; when that succeeds the written
        /// properties count as in sync. An object that may not be written keeps nothing.
        /// </summary>
        public void Write(List<DataAccessObject> daos, DataAccessPropertyFlags flags, bool changedOnly)
        {
            if (!m_writeEnabled)
            {
                return;
            }
            List<DataAccessProperty> written = new List<DataAccessProperty>();
            for (int i = 0; i < daos.Count; ++i)
            {
                List<DataAccessProperty> properties = daos[i].Properties;
                for (int j = 0; j < properties.Count; ++j)
                {
                    DataAccessProperty property = properties[j];
                    if ((property.Flags & flags) != 0 && !(changedOnly && property.IsInSync(flags)))
                    {
                        m_values[property.Key] = property.GetText();
                        written.Add(property);
                    }
                }
            }
            if (SaveToOrigin(m_values))
            {
                for (int i = 0; i < written.Count; ++i)
                {
                    written[i].MarkSynced(flags);
                }
            }
        }

        /// <summary>
        /// Detaches every handler.
        /// </summary>
        public void Shutdown()
        {
            OnDataObjectEvent = null;
        }

        /// <summary>
        /// Fills the values from the origin; false when it cannot be read.
        /// </summary>
        protected abstract bool LoadFromOrigin(Dictionary<string, string> values);

        /// <summary>
        /// Keeps the values at the origin; false when that fails. By default the object itself is
        /// where written values are kept.
        /// </summary>
        protected virtual bool SaveToOrigin(Dictionary<string, string> values)
        {
            return true;
        }

        protected void Raise(DataObjectEvent e, bool withSuccess)
        {
            OnDataObjectDelegate handler = OnDataObjectEvent;
            if (handler != null)
            {
                handler(e, withSuccess);
            }
        }
    }
}
