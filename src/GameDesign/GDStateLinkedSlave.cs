/*
 * A serializable state asset that names its paired master state and creates a slave instance
 * linked to that master.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStateLinkedSlave : GDState
	{
		[SerializeField]
		private GDStateLinkedMaster m_masterState;

		public GDStateLinkedMaster MasterState
		{
			get { return m_masterState; }
		}

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStateLinkedSlaveInstance(this, owner);
		}
	};
}
