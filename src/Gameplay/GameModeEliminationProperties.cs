/*
 * Gathers the tuning for an elimination mode into nested serializable groups. These are air strike
 * targeting, per-event action lists, indicator actions keyed by enum, and a camera zoom schedule.
 * Top-level timings, camera weights, target points and points tables per player count sit beside
 * them. Everything is read through getters. The only logic is the audio hash cache: OnEnable runs
 * the base hook and then EventTriggers.UpdateHashCache, so the zoom audio parameter hash holds a
 * real value only after OnEnable has run.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;
using System.Collections.Generic;


namespace Gameplay
{
	[Serializable]
	public class GameModeEliminationProperties : GameModeProperties
	{
		/// <summary>
		/// Action lists for the on-screen indicator: one for its appearance, one table keyed by
		/// entrant count, and one table keyed by points increment.
		/// </summary>
		[Serializable]
		public class GameModeIndicatorEvents
		{
			/// <summary>
			/// Declaration order fixes the ordinals: NegativeThree is 0, NoChange is 3 and
			/// PlusThree is 6. An increment of n therefore sits at ordinal n + 3; for example,
			/// PlusTwo is at 5. Inserting a member shifts every later ordinal.
			/// </summary>
			public enum EPointsIncrements
			{
				NegativeThree,
				NegativeTwo,
				NegativeOne,
				NoChange,
				PlusOne,
				PlusTwo,
				PlusThree,
			}

			/// <summary>
			/// TwoPlayer is ordinal 0 and SixPlayer is ordinal 4, so each ordinal is two less than
			/// the player count in its name. There is no one-player member.
			/// </summary>
			public enum EEntrantCount
			{
				TwoPlayer,
				ThreePlayer,
				FourPlayer,
				FivePlayer,
				SixPlayer
			}

			/// <summary>
			/// An empty subclass that fixes the generic arguments to EEntrantCount keys and
			/// GDActionArray values.
			/// </summary>
			[Serializable]
			public class PlayerPillsAppearActions	:	EnumeratedProperties<EEntrantCount, GDActionArray>
			{
			}

			/// <summary>
			/// An empty subclass that fixes the generic arguments to EPointsIncrements keys and
			/// GDActionArray values.
			/// </summary>
			[Serializable]
			public class PointsIncrementActions		:	EnumeratedProperties<EPointsIncrements, GDActionArray>
			{

			}

			[SerializeField]
			private GDActionArray 					m_indicatorAppearsActions				=	null;

			[SerializeField]
			private PlayerPillsAppearActions		m_playerPillsAppearActions				=	new PlayerPillsAppearActions();

			[SerializeField]
			private PointsIncrementActions			m_pointsIncrementActions				=	new PointsIncrementActions();


			public GDActionArray IndicatorAppearsActions {get{return m_indicatorAppearsActions;}}
			public PlayerPillsAppearActions PlayerPillsAppear {get{return m_playerPillsAppearActions;}}
			public PointsIncrementActions PointIncrementActions {get{return m_pointsIncrementActions;}}
		}

		/// <summary>
		/// Action lists fired for match events, plus the name of one audio parameter that is hashed
		/// on request.
		/// </summary>
		[Serializable]
		public class EventTriggers
		{
			[SerializeField]
			private GDActionArray 					m_playerEliminatedActions				=	null;
			[SerializeField]
			private GDActionArray 					m_aiEliminatedActions					=	null;

			[SerializeField]
			private GDActionArray 					m_onDrawActions							=	null;

			[SerializeField]
			private GDActionArray					m_onRoundWonActions						=	null;

			[SerializeField]
			private GDActionArray					m_onGameWonActions						=	null;

			[SerializeField]
			private GDActionArray 					m_airStrikeTargetingStarted				=	null;

			[SerializeField]
			private GDActionArray 					m_airStrikeTargetingStopped				=	null;

			[SerializeField]
			private GDActionArray 					m_airStrikeTargetAcquired				=	null;

			[SerializeField]
			private GDActionArray 					m_airStrikeTargetLost					=	null;

			[SerializeField]
			private GDActionArray 					m_cameraZoomTriggered					=	null;

			[SerializeField]
			private GDActionArray 					m_cameraZoomStopped						=	null;

			/// <summary>
			/// The name of the zoom audio parameter. Only its hash is exposed, through
			/// ZoomUiAudioParameter.
			/// </summary>
			[SerializeField]
			private string 							m_zoomUiAudioParameter			=	null;

			/// <summary>
			/// This field is not serialized, so a loaded instance holds -1 until UpdateHashCache
			/// runs. The value -1 marks that no usable parameter exists.
			/// </summary>
			private int 							m_zoomUiAudioParameterHash		= 	-1;


			public GDActionArray PlayerEliminatedActions {get{return m_playerEliminatedActions;}}
			public GDActionArray AiEliminatedActions {get{return m_aiEliminatedActions;}}

			public GDActionArray OnDrawActions {get{return m_onDrawActions;}}
			public GDActionArray OnRoundWonActions {get{return m_onRoundWonActions;}}
			public GDActionArray OnGameWonActions {get{return m_onGameWonActions;}}

			public GDActionArray AirStrikeTargetingStarted {get{return m_airStrikeTargetingStarted;}}
			public GDActionArray AirStrikeTargetingStopped {get{return m_airStrikeTargetingStopped;}}
			public GDActionArray AirStrikeTargetAcquired {get{return m_airStrikeTargetAcquired;}}
			public GDActionArray AirStrikeTargetLost {get{return m_airStrikeTargetLost;}}

			public GDActionArray CameraZoomTriggered{get{return m_cameraZoomTriggered;}}
			public GDActionArray CameraZoomStopped{get{return m_cameraZoomStopped;}}

			/// <summary>
			/// Returns the cached hash, not the string. Callers get -1 when the name is null or
			/// empty, or when the cache has not been built yet.
			/// </summary>
			public int ZoomUiAudioParameter{get{return m_zoomUiAudioParameterHash;}}


			/// <summary>
			/// Rebuilds the hash from the current parameter name. Call it again after changing the
			/// name, because the getter never recomputes.
			/// </summary>
			public void UpdateHashCache()
			{
				// Reset first, so that clearing the name drops a previously cached hash instead of
				// keeping it.
				m_zoomUiAudioParameterHash = -1;

				// Null and empty names are skipped, which leaves the hash at -1.
				if (m_zoomUiAudioParameter != null && m_zoomUiAudioParameter.Length > 0)
				{
					m_zoomUiAudioParameterHash = HashUtils.HashString(m_zoomUiAudioParameter);
				}
			}
		}

		/// <summary>
		/// Targeting, lock-on, cooldown and missile spawn settings for the air strike ability. The
		/// durations are in seconds.
		/// </summary>
		[Serializable]
		public class AirStrikeProperties
		{
			[SerializeField, Tooltip("The sprite that will appear on the ability indicator")]
    		protected Sprite 				m_weaponIcon						=	null;
    		[SerializeField, Tooltip("An action that spawns the missile when the player hits the Fire button while targeting an enemy")]
    		protected GDActionSpawnDeployable m_spawnMissileAction				=	null;

    		[SerializeField, Tooltip("The max distance from the camera an object can be before they can no longer be targeted")]
    		private float 					m_maxCameraDistance					=	100.0f;
    		[SerializeField, Tooltip("The length (in seconds) of time it takes to lock on to a target")]
    		protected float 				m_lockonDuration					=	2f;
    		[SerializeField, Tooltip("The length (in seconds) of time it takes to return to the start of the lockon sequence")]
    		protected float 				m_lockoffDuration					=	2f;
   		    [SerializeField, Tooltip("The length (in seconds) of the airstrike cooldown when player cannot fire (before they have launched any missile)")]
    		protected float 				m_initialCooldownDuration			=	5f;
   		    [SerializeField, Tooltip("The length (in seconds) of the airstrike cooldown when player cannot fire (after missile has hit)")]
    		protected float 				m_cooldownDuration					=	5f;
    		[SerializeField, Tooltip("The bigger this number the easier it is to keep vehicles targeted for the player")]
   		    protected float 				m_sphereCastRadius					=	2f;

    		[SerializeField, Tooltip("How high above the track to spawn the missile")]
    		protected float 				m_verticalMissileSpawnOffset		=	100.0f;
    		[SerializeField, Tooltip("How far behind the vehicle (in track space) to spawn the missile")]
    		protected float 				m_trackSpaceMissileSpawnOffset		=	100.0f;

    		[SerializeField, Tooltip("A curve that is applied to the input to help smooth movement")]
			protected AnimationCurve 		m_inputCurve						=	new AnimationCurve();


			public float ShpereCastRadius {get{return m_sphereCastRadius;}}

			public float MaxCameraDistance {get{return m_maxCameraDistance;}}
			public float LockonDuration {get{return m_lockonDuration;}}
			public float LockoffDuration {get{return m_lockoffDuration;}}
			public float InitialCooldownDuration {get{return m_initialCooldownDuration;}}
			public float StandardCooldownDuration {get{return m_cooldownDuration;}}
			public Sprite WeaponIcon {get{return m_weaponIcon;}}
			public GDActionSpawnDeployable SpawnMissileAction {get{return m_spawnMissileAction;}}
			public float VerticalMissileSpawnOffset {get{return m_verticalMissileSpawnOffset;}}
			public float TrackSpaceMissileSpawnOffset {get{return m_trackSpaceMissileSpawnOffset;}}
			public AnimationCurve InputCurve {get{return m_inputCurve;}}
		}

		/// <summary>
		/// Zoom timing, with defaults of 20 for the start delay and 30 for the duration.
		/// </summary>
		[Serializable]
		public class CameraZoom
		{
			[SerializeField]
			private float 							m_startDelay 							= 	20.0f;
			[SerializeField]
			private float 							m_duration 								= 	30.0f;


			public float StartDelay {get{return m_startDelay;}}
			public float Duration {get{return m_duration;}}
		}


		[SerializeField, Tooltip("Enable a debug OSD that shows the entrant's position and progress")]
		protected bool 							m_enableDebugOsd 						=	 false;
		[SerializeField, Tooltip("Buffer time where we consider it a draw if two players get eliminated within this much time of each other")]
		protected AirStrikeProperties			m_airstrikeProperties					= 	new AirStrikeProperties();

		[SerializeField]
		protected EventTriggers					m_eventTriggers							=	new EventTriggers();
		[SerializeField]
		protected GameModeIndicatorEvents 		m_gameModeIndicatorEvents 				=	new GameModeIndicatorEvents();
		[SerializeField]
		protected CameraZoom					m_cameraZoomProperties					=	new CameraZoom();

		[SerializeField]
		protected GDActionArray 				m_hideVehicleActions					=	new GDActionArray();
		[SerializeField]
		protected GDActionArray 				m_unhideVehicleActions					=	new GDActionArray();
		[SerializeField]
		protected GDActionArray 				m_onStartPlayingActions					=	new GDActionArray();

		[SerializeField, Tooltip("How long the match will last before entering overtime")]
		protected int 							m_timeLimit 							= 	300;
		[SerializeField, Tooltip("How long the match will last before entering overtime")]
		protected float 						m_minDrawDuration 						= 	0.5f;
		[SerializeField, Tooltip("Determines the speed that player camera weights adjust by smoothing")]
		protected float 						m_cameraWeightSmoothingSpeed 			=	0.8f;
		[SerializeField, Tooltip("Buffer time where we consider it a draw if two players get eliminated within this much time of each other")]
		protected float 						m_eliminationBuffer 					=	0.5f;
		[SerializeField, Tooltip("How far beyond the camera boundary a vehicle can be before being eliminated")]
		protected float 						m_destructionMargin						=	10.0f;
		[SerializeField, Tooltip("Margin around the screen (in world coords) that boosts the lead players weight to prevent them from driving off screen")]
		protected float 						m_constrainFirstPlayerMargin			=	15.0f;
		[SerializeField, Tooltip("Maximum added weight for the leading player")]
		protected float 						m_constrainFirstPlayerWeight			=	10.0f;
		[SerializeField, Tooltip("The length (in seconds) of the round restart countdown")]
		protected float 						m_roundRestartDuration					=	5.0f;

		[SerializeField, Tooltip("Default camera weights per position")]
    	protected List<float> 					m_rankedCameraWeights					=	new List<float>(6);

    	[SerializeField, Tooltip("Number of points required to win (per number of entrants)")]
    	protected List<int> 					m_targetPointsPerEntrantCount			=	new List<int>(6); 

		/// <summary>
		/// Each points table is created with a length equal to the player count in its name, from
		/// six down to two. The inspector can resize serialized arrays, so these lengths are only
		/// defaults.
		/// </summary>
		[SerializeField, Tooltip("The number of points won/lost when eliminated (six player games)")]
    	protected int[] 						m_sixPlayerPointsIncrements				=	new int[6];
		[SerializeField, Tooltip("The number of points won/lost when eliminated (five player games)")]
    	protected int[] 						m_fivePlayerPointsIncrements			=	new int[5];
		[SerializeField, Tooltip("The number of points won/lost when eliminated (four player games)")]
    	protected int[] 						m_fourPlayerPointsIncrements			=	new int[4];
		[SerializeField, Tooltip("The number of points won/lost when eliminated (three player games)")]
    	protected int[] 						m_threePlayerPointsIncrements			=	new int[3];
		[SerializeField, Tooltip("The number of points won/lost when eliminated (two player games)")]
    	protected int[] 						m_twoPlayerPointsIncrements				=	new int[2];


    	/// <summary>
    	/// The getters return the live nested objects, lists and arrays. A caller that edits a
    	/// returned list or array changes these settings directly.
    	/// </summary>
    	public AirStrikeProperties AirStrike {get{return m_airstrikeProperties;}}
    	public EventTriggers EventActions {get{return m_eventTriggers;}}
    	public GameModeIndicatorEvents GameModeIndicatorEvent {get{return m_gameModeIndicatorEvents;}}
    	public CameraZoom CameraZoomProperties{get{return m_cameraZoomProperties;}}
    	public GDActionArray HideVehicleActions{get{return m_hideVehicleActions;}}
    	public GDActionArray UnhideVehicleActions{get{return m_unhideVehicleActions;}}
		public GDActionArray OnStartPlayingActions{get{return m_onStartPlayingActions;}}
    	
    	public bool EnableDebugOsd  {get{return m_enableDebugOsd;}}
    	public int TimeLimit 	{get{return m_timeLimit;}}
		public float MinDrawDuration {get{return m_minDrawDuration;}}
		public float CameraWeightSmoothingSpeed {get{return m_cameraWeightSmoothingSpeed;}}
		public float EliminationBuffer {get{return m_eliminationBuffer;}}
		public float DestructionMargin {get{return m_destructionMargin;}}
		public float ConstrainFirstPlayerMargin {get{return m_constrainFirstPlayerMargin;}}
		public float ConstrainFirstPlayerWeight {get{return m_constrainFirstPlayerWeight;}}
		public float RoundRestartDuration {get{return m_roundRestartDuration;}}
		public List<float> RankedCameraWeights {get{return m_rankedCameraWeights;}}
		public List<int> TargetPointsPerEntrantCount {get{return m_targetPointsPerEntrantCount;}}
		public int[] SixPlayerPointsIncrements {get{return m_sixPlayerPointsIncrements;}}
		public int[] FivePlayerPointsIncrements {get{return m_fivePlayerPointsIncrements;}}
		public int[] FourPlayerPointsIncrements {get{return m_fourPlayerPointsIncrements;}}
		public int[] ThreePlayerPointsIncrements {get{return m_threePlayerPointsIncrements;}}
		public int[] TwoPlayerPointsIncrements {get{return m_twoPlayerPointsIncrements;}}


		/// <summary>
		/// Runs the base hook before rebuilding the zoom audio hash. Without this call,
		/// ZoomUiAudioParameter stays -1 after loading.
		/// </summary>
		public override void OnEnable()
		{
			base.OnEnable();

			m_eventTriggers.UpdateHashCache();
		}
	}
}
