/*
 * A serializable state asset that names its paired slave state and creates a master instance to
 * drive that slave.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStateLinkedMaster : GDState
	{
		[SerializeField]
		private GDStateLinkedSlave m_slaveState;

		public GDStateLinkedSlave SlaveState
		{
			get { return m_slaveState; }
		}

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStateLinkedMasterInstance(this, owner);
		}
	}
}
