using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The data of one owner (a persona): its data access objects, the typed groups of values, and
    /// its data objects, the back ends those values are read from and written to. Reads and writes
    /// name the back ends by property flags.
    /// </summary>
    public class DataAccessManager
    {
        private const DataAccessPropertyFlags c_authoredFlags = DataAccessPropertyFlags.CloudAuthored | DataAccessPropertyFlags.ServerAuthored;

        private readonly Func<string> m_id;
        private readonly Func<uint> m_netId;
        private readonly Func<bool> m_authority;
        private readonly Func<string> m_platformId;
        private readonly DataObject[] m_dataObjects = new DataObject[(int)DataObjectTypes.Platform + 1];
        private readonly List<DataAccessObject> m_daos = new List<DataAccessObject>();
        private readonly Dictionary<DataObjectTypes, DataObject.OnDataObjectDelegate> m_pendingHandlers = new Dictionary<DataObjectTypes, DataObject.OnDataObjectDelegate>();

        /// <param name="id">The owner's unique name, which its saved data is kept under.</param>
        /// <param name="authority">True when this machine owns the data (its authored values are written here).</param>
        public DataAccessManager(DataOwnerType ownerType, Func<string> id, Func<uint> netId, Func<bool> authority, Func<string> platformId)
        {
            OwnerType = ownerType;
            m_id = id;
            m_netId = netId;
            m_authority = authority;
            m_platformId = platformId;
        }

        public DataOwnerType OwnerType { get; set; }

        public string Id { get { return m_id(); } }
        public uint NetId { get { return m_netId(); } }
        public string PlatformId { get { return m_platformId(); } }

        /// <summary>
        /// The data objects by <see cref="DataObjectTypes"/> slot; a slot the owner has no back end
        /// for is null.
        /// </summary>
        public DataObject[] DataObjectArray { get { return m_dataObjects; } }

        public List<DataAccessObject> DataAccessList { get { return m_daos; } }

        /// <summary>
        /// Makes the data objects of the owner type in the empty slots: the cloud save for a lead
        /// player, the platform account for the personas but a split-screen copy (writable for the
        /// lead only), the network data for all. Handlers registered before are attached.
        /// </summary>
        public void Initialise()
        {
            if (OwnerType == DataOwnerType.PersonaLeadPlayer)
            {
                Create(DataObjectTypes.Cloud, new DOCloud(this));
            }
            if (OwnerType != DataOwnerType.PersonaClone && OwnerType != DataOwnerType.LevelLoadingContext)
            {
                Create(DataObjectTypes.Platform, DOPlatform.GetPlatformDataObject(this, true, OwnerType == DataOwnerType.PersonaLeadPlayer));
            }
            Create(DataObjectTypes.NetworkShared, new DONetworked(this));
        }

        /// <summary>
        /// Has the handler called on the events of that data object, now or once it is made.
        /// </summary>
        public void RegisterToEvents(DataObjectTypes type, DataObject.OnDataObjectDelegate handler)
        {
            DataObject dataObject = m_dataObjects[(int)type];
            if (dataObject != null)
            {
                dataObject.OnDataObjectEvent += handler;
                return;
            }
            DataObject.OnDataObjectDelegate pending;
            m_pendingHandlers.TryGetValue(type, out pending);
            m_pendingHandlers[type] = pending + handler;
        }

        /// <summary>
        /// The object of that type, made (and given the values already read) when missing.
        /// </summary>
        public T GetDAO<T>() where T : DataAccessObject, new()
        {
            for (int i = 0; i < m_daos.Count; ++i)
            {
                T found = m_daos[i] as T;
                if (found != null)
                {
                    return found;
                }
            }
            T dao = new T();
            dao.Initialise(this);
            m_daos.Add(dao);
            List<DataAccessObject> added = new List<DataAccessObject> { dao };
            for (int i = 0; i < m_dataObjects.Length; ++i)
            {
                if (m_dataObjects[i] != null && m_dataObjects[i].HasData)
                {
                    m_dataObjects[i].ApplyTo(added, m_dataObjects[i].Flags);
                }
            }
            return dao;
        }

        /// <summary>
        /// Writes the values of the flags to their back ends (only those out of sync when
        /// changedOnly). Without authority the authored values are not written.
        /// </summary>
        public void Write(DataAccessPropertyFlags flags, bool changedOnly)
        {
            if (!m_authority())
            {
                flags &= ~c_authoredFlags;
            }
            for (int i = 0; i < m_dataObjects.Length; ++i)
            {
                DataObject dataObject = m_dataObjects[i];
                if (dataObject != null && (dataObject.Flags & flags) != 0)
                {
                    dataObject.Write(m_daos, dataObject.Flags & flags, changedOnly);
                }
            }
        }

        /// <summary>
        /// A forced read (forceOnSelf when this machine has authority, forceOnOthers when not)
        /// gives the values the back ends of the flags hold to the objects at once and raises no
        /// event. Otherwise each back end reads its origin and raises ReadFinish; with
        /// refreshWhenNeeded, only a back end holding no data yet reads.
        /// </summary>
        public void Read(DataAccessPropertyFlags flags, bool refreshWhenNeeded, bool forceOnSelf, bool forceOnOthers)
        {
            bool force = m_authority() ? forceOnSelf : forceOnOthers;
            for (int i = 0; i < m_dataObjects.Length; ++i)
            {
                DataObject dataObject = m_dataObjects[i];
                if (dataObject == null || (dataObject.Flags & flags) == 0)
                {
                    continue;
                }
                if (force)
                {
                    dataObject.ApplyTo(m_daos, dataObject.Flags & flags);
                }
                else if (!refreshWhenNeeded || !dataObject.HasData)
                {
                    dataObject.ReadFromOrigin();
                }
            }
        }

        /// <summary>
        /// True when every value of the flags is in sync with its back ends. With logDesync the
        /// values out of sync are logged.
        /// </summary>
        public bool ComputeSyncStatus(DataAccessPropertyFlags flags, bool logDesync)
        {
            bool inSync = true;
            for (int i = 0; i < m_daos.Count; ++i)
            {
                List<DataAccessProperty> properties = m_daos[i].Properties;
                for (int j = 0; j < properties.Count; ++j)
                {
                    if (!properties[j].IsInSync(flags))
                    {
                        inSync = false;
                        if (!logDesync)
                        {
                            return false;
                        }
                        Debug.Log("DataAccessManager: " + properties[j].Key + " is out of sync.");
                    }
                }
            }
            return inSync;
        }

        /// <summary>
        /// Drops what the back ends of the flags hold.
        /// </summary>
        public void Invalidate(DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < m_dataObjects.Length; ++i)
            {
                if (m_dataObjects[i] != null && (m_dataObjects[i].Flags & flags) != 0)
                {
                    m_dataObjects[i].Invalidate();
                }
            }
        }

        /// <summary>
        /// Gives the values of the flags their defaults.
        /// </summary>
        public void Reset(DataAccessPropertyFlags flags)
        {
            for (int i = 0; i < m_daos.Count; ++i)
            {
                m_daos[i].Reset(flags);
            }
        }

        /// <summary>
        /// Detaches the handlers and drops the data objects: nothing more is read or written.
        /// </summary>
        public void Shutdown()
        {
            for (int i = 0; i < m_dataObjects.Length; ++i)
            {
                if (m_dataObjects[i] != null)
                {
                    m_dataObjects[i].Shutdown();
                    m_dataObjects[i] = null;
                }
            }
            m_pendingHandlers.Clear();
        }

        private void Create(DataObjectTypes type, DataObject dataObject)
        {
            if (m_dataObjects[(int)type] != null)
            {
                return;
            }
            m_dataObjects[(int)type] = dataObject;
            DataObject.OnDataObjectDelegate pending;
            if (m_pendingHandlers.TryGetValue(type, out pending))
            {
                dataObject.OnDataObjectEvent += pending;
                m_pendingHandlers.Remove(type);
            }
            dataObject.Initialise();
        }
    }
}
