/*
 * Selects the projectile motion type for an asset. All five type-specific data objects are kept,
 * and m_type decides which one builds the logic and which one Get returns.
 * GDProjectileLogicDataBase is the abstract factory they share. It stores Radius and gives zero or
 * false defaults for the tuning values that only some types override.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
	[System.Serializable]
	public class GDProjectileLogicData
	{
		/// <summary>
		/// Unity stores enums as their integer value, so inserting or reordering entries changes
		/// which type existing assets select.
		/// </summary>
		public enum EType : int
		{
			Ballistic,
			Bouncing,
			Spline,
			Grounded,
			BouncingBoomerang
		}
		
		[SerializeField] private EType m_type;
		/// <summary>
		/// All five are allocated, so the inspector can show any of them; only the one matching
		/// m_type is used.
		/// </summary>
		[SerializeField] private GDProjectileLogicDataBallistic m_ballisticData = new GDProjectileLogicDataBallistic();
		[SerializeField] private GDProjectileLogicDataBouncing m_bouncingData = new GDProjectileLogicDataBouncing();
		[SerializeField] private GDProjectileLogicDataSpline m_splineData = new GDProjectileLogicDataSpline();
		[SerializeField] private GDProjectileLogicDataGrounded m_groundedData = new GDProjectileLogicDataGrounded();
		[SerializeField] private GDProjectileLogicDataBouncingBoomerang m_bouncingBoomerangData = new GDProjectileLogicDataBouncingBoomerang();
		
		public GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
		{
			switch(m_type)
			{
			case EType.Ballistic:
				return m_ballisticData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
			case EType.Bouncing:
				return m_bouncingData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
			case EType.Spline:
				return m_splineData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
			case EType.Grounded:
				return m_groundedData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
			case EType.BouncingBoomerang:
				return m_bouncingBoomerangData.CreateProjectileLogic(owner, gameplayData, eventReceiver);
			}
			
			// An m_type outside the listed values gives null, and Get behaves the same way.
			return null;
		}

		public GDProjectileLogicDataBase Get()
		{
			switch (m_type)
			{
				case EType.Ballistic:
					return m_ballisticData;
				case EType.Bouncing:
					return m_bouncingData;
				case EType.Spline:
					return m_splineData;
				case EType.Grounded:
					return m_groundedData;
				case EType.BouncingBoomerang:
					return m_bouncingBoomerangData;
			}

			return null;
		}
	}
	
	[System.Serializable]
	public abstract class GDProjectileLogicDataBase
	{
		public abstract GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver);


		[SerializeField]
		private float m_radius;

		public float Radius
		{
			get { return m_radius; }
		}

		/// <summary>
		/// These defaults let a type ignore features it does not use. The ballistic data overrides
		/// only Gravity.
		/// </summary>
		public virtual float ReturnSpeed
		{
			get { return 0.0f; }
		}

		public virtual float Gravity
		{
			get { return 0.0f; }
		}

		public virtual bool IgnoreGravityAboveDrops
		{
			get { return false; }
		}

		public virtual bool LimitUpwardsSpeed
		{
			get { return false; }
		}

		public virtual float UpwardsSpeedLimit
		{
			get { return 0.0f; }
		}
	}
}
