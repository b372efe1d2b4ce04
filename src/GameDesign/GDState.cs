/*
 * Defines a state asset that can be put on game objects. It holds flags, a network replication
 * mode, a type, modification values and overriding states. It also holds action arrays for
 * activation, refresh, tick, physics tick, deactivation, pause and unpause, plus a per-status
 * table of how the state reacts when its owner's status changes. CreateInstance builds the runtime
 * GDStateInstance for one owner; GDStateBlinking and GDStateCatapulting override it to return
 * their own instance types.
 */
namespace GameDesign
{
	using Engine;
	using UnityEngine;
	
	// VEHICLE STATE
	//===============
	[DebugLogOptions( DebugLogChannels.States, typeof( GDState ), ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = false, ShowPropertyLayout = true )]
	[GameAsset( EAssetType.State, Category="GameDesignState", PrefixWithType = true, RemovePrefix = "GD" )]
	public class GDState : GDElement, IGDModificationActor
	{
		public enum EStatusBehaviour
		{
			Unpause,
			Pause,
			Remove
		}
		
		[System.Serializable]
		public class StatusBehaviours : EnumeratedValues<GDObjectStatus, EStatusBehaviour>
		{
			/// <summary>
			/// Gives the default reaction for each status, with the enum index cast back to
			/// GDObjectStatus. Destroyed and Disabled remove the state, Inactive, Teleporting and
			/// Replaced pause it, and any other status falls through to Unpause.
			/// </summary>
			protected override EStatusBehaviour CreateValue( int enumIndex )
			{
				GDObjectStatus status = (GDObjectStatus)enumIndex;
				switch( status )
				{
					case GDObjectStatus.Inactive: return EStatusBehaviour.Pause;
					case GDObjectStatus.Destroyed: return EStatusBehaviour.Remove;
					case GDObjectStatus.Teleporting: return EStatusBehaviour.Pause;
					case GDObjectStatus.Replaced: return EStatusBehaviour.Pause;
					case GDObjectStatus.Disabled: return EStatusBehaviour.Remove;
				}
				return EStatusBehaviour.Unpause;
			}
		}

		[EnumFlags]
		[SerializeField]
		private GDStateFlag m_flags = 0;
		[SerializeField]
		private GDNetworkReplication m_networkMode;
		[SerializeField]
		private GDStateType m_type = GDStateType.Unspecified;
		[SerializeField]
		private GDModificationValueArray m_modifications = new GDModificationValueArray();

		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDStateArray m_overrides = new GDStateArray();

		[ExtendedArrayColour("#9C009DFF")]
		[SerializeField]
		private GDActionArray m_onActivate = new GDActionArray();

		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onRefresh = new GDActionArray();

		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onTick = new GDActionArray();

		/// <summary>
		/// Defaults to true; this class only stores and exposes the flag.
		/// </summary>
		[SerializeField]
		private bool m_tickOnActivate = true;

		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDPhysicalActionArray m_onPhysicsTick = new GDPhysicalActionArray();

		[SerializeField]
		[ExtendedArrayColour("#9C009DFF")]
		private GDActionArray m_onDeactivate = new GDActionArray();
		
		[SerializeField]
		private StatusBehaviours m_onObjectStatusChanges = new StatusBehaviours();

		[ExtendedArrayColour("#9C009DFF")]
		[SerializeField]
		private GDActionArray m_onPause = new GDActionArray();

		[ExtendedArrayColour("#9C009DFF")]
		[SerializeField]
		private GDActionArray m_onUnpause = new GDActionArray();

		public GDStateType Type { get { return m_type; } }
		public GDStateFlag Flags { get { return m_flags; } }
		public GDNetworkReplication NetworkMode { get { return m_networkMode; } }
		public GDModificationValueArray Modifications { get { return m_modifications; } }
		/// <summary>
		/// Activate, Tick and Deactivate drop the On prefix of their fields but return the same
		/// action arrays.
		/// </summary>
		public GDActionArray Activate { get { return m_onActivate; } }
		public GDActionArray OnRefresh { get { return m_onRefresh; } }
		public GDActionArray Tick { get { return m_onTick; } }
		public bool TickOnActivate { get { return m_tickOnActivate; } }
		public GDPhysicalActionArray OnPhysicsTick { get { return m_onPhysicsTick; } }
		public GDActionArray Deactivate { get { return m_onDeactivate; } }
		public GDStateArray Overrides { get { return m_overrides; } }
		public StatusBehaviours OnObjectStatusChanges { get { return m_onObjectStatusChanges; } }
		public GDActionArray OnPause { get { return m_onPause; } }
		public GDActionArray OnUnpause { get { return m_onUnpause; } }
		public string Name { get { return base.name; } }
		public string TypeName { get { return "GDState"; } }
		
		public virtual GDStateInstance CreateInstance( GDObject owner )
		{
			// The base version creates a plain GDStateInstance bound to this asset and the owner.
			return new GDStateInstance( this, owner );
		}

		public override void DebugDraw( ref GDContext context )
		{
			// Only the activate, tick and deactivate arrays are drawn, after the base element.
			base.DebugDraw( ref context );
			m_onActivate.DebugDraw( ref context );
			m_onTick.DebugDraw( ref context );
			m_onDeactivate.DebugDraw( ref context );
		}
	}
		
}
