/*
 * Adds a serialized gravity value exposed through Gravity, and creates GDProjectileLogicBallistic,
 * passing itself as that logic's data.
 */
using UnityEngine;

namespace GameDesign
{
	[System.Serializable]
	public class GDProjectileLogicDataBallistic : GDProjectileLogicDataBase
	{
		[SerializeField]
		private float m_gravity;
		
		public GDProjectileLogicDataBallistic()
		{
		}

		public override float Gravity
		{
			get { return m_gravity; }
		}
		
		public override GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
		{
			return new GDProjectileLogicBallistic(owner, gameplayData, this, eventReceiver);
		}
	}
}
