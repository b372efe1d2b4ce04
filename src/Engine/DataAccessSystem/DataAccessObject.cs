using System;
using System.Collections.Generic;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// A group of data properties of one owner (lobby slot, options, stats, ...). Subclasses declare
    /// their values as ordinary fields or properties and register them with <see cref="AddProperty"/>
    /// in their constructor; the manager reads and writes them through the data objects.
    /// </summary>
    public abstract class DataAccessObject
    {
        private readonly List<DataAccessProperty> m_properties = new List<DataAccessProperty>();

        public List<DataAccessProperty> Properties { get { return m_properties; } }

        /// <summary>
        /// Called once when the object joins its manager. The values the object holds then are the
        /// defaults that <see cref="Reset"/> restores; an override sets owner-dependent defaults
        /// before calling the base.
        /// </summary>
        public virtual void Initialise(DataAccessManager manager)
        {
            for (int i = 0; i < m_properties.Count; ++i)
            {
                m_properties[i].CaptureDefault();
            }
        }

        /// <summary>
        /// Makes the properties of the flags count as out of sync with those back ends.
        /// </summary>
        public void MarkAsDesync(DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < m_properties.Count; ++i)
            {
                m_properties[i].MarkAsDesync(flags);
            }
        }

        /// <summary>
        /// Gives the properties kept in any back end of the flags their default values.
        /// </summary>
        public void Reset(DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < m_properties.Count; ++i)
            {
                if ((m_properties[i].Flags & flags) != 0)
                {
                    m_properties[i].Reset();
                }
            }
        }

        protected void AddProperty<T>(string key, DataAccessPropertyFlags flags, Func<T> getter, Action<T> setter)
        {
            m_properties.Add(new DataAccessProperty(key, flags, typeof(T), () => getter(), value => setter((T)value)));
        }
    }
}
