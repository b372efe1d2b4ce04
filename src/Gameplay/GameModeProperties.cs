/*
 * Defines the settings that every game mode shares, and the small DesignLayers array type used for
 * the layers a mode requires. The mode classes derive from GameModeProperties and add their own
 * serialized fields. Unity serialization supplies all values, and getters return them without
 * processing. The virtual OnEnable is an empty hook that a subclass can override to build derived
 * data, as the elimination settings do. Strings here are handed out raw, including the timer audio
 * parameter name, which is not hashed, unlike the elimination zoom parameter.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;

namespace Gameplay
{
	/// <summary>
	/// A concrete non-generic subclass of ExtendedArray&lt;LevelLayer&gt;. Its constructor forwards
	/// the size to the base.
	/// </summary>
	[Serializable]
	public class DesignLayers	:	ExtendedArray<LevelLayer>
	{
		public DesignLayers(int size):base(size)
		{

		}
	}
	
	[Serializable]
	public class GameModeProperties
	{
		[SerializeField, Tooltip("Whether the game mode is enabled and accessible within the UI")]
		private bool 							m_enabled				=	true;
		[SerializeField, Tooltip("Whether the vehicle weapons are enabled or disabled in this game mode")]
		private bool 							m_enableWeapons			=	true;
		[SerializeField, Tooltip("Which design layers are required when loading this mode")]
		private DesignLayers					m_requiredLayers		=   new DesignLayers(1);
    	[SerializeField, Tooltip("An ability that is specific to this game mode and available to all vehicles")]
    	protected GDWeaponEntry                 m_customWeapon          =   null;
    	[SerializeField, Tooltip("The UI properties of the custom weapon")]
    	protected UI.UiWeapon                   m_customWeaponProperties = null;
    	[SerializeField, Tooltip("Actions to trigger at the end of a game")]
        protected GDActionArray					m_eventFinishedActions					=   null;
        [SerializeField, Tooltip("Actions to trigger when the timer starts ticking (start of a game)")]
        protected GDActionArray                 m_timerStartActions                     =   null;
        [SerializeField, Tooltip("Actions to trigger when the timer stops ticking (end of game)")]
        protected GDActionArray                 m_timerStopActions                      =   null;
        [SerializeField, Tooltip("The time remaining parameter")]
		private string 							m_timerUiAudioParameter					=	null;
        [SerializeField, Tooltip("The state that gets applied when carrying the flag")]
        protected float     					m_overtimeDuration						=	30.0f;
        [SerializeField, Tooltip("Actions to trigger when overtime mode is activated")]
        protected GDActionArray                 m_overtimeTriggeredActions              =   null;
	
		[SerializeField, Tooltip("Localisation tag for game mode")]
		protected string 						m_localisationTag						=	 null;
		[SerializeField, Tooltip("Description 1 for game mode")]
		protected string 						m_description1Tag						=	 null;
		[SerializeField, Tooltip("Description 2 for game mode")]
		protected string 						m_description2Tag						=	 null;
		[SerializeField, Tooltip("Description 3 for game mode")]
		protected string 						m_description3Tag						=	 null;


        public bool Enabled 				    { get { return m_enabled;                   } }
        public bool EnableWeapons 				{ get { return m_enableWeapons;             } }
        public DesignLayers RequiredDesignLayers { get {return m_requiredLayers; } }
        public float OvertimeDuration 		    { get { return m_overtimeDuration;          } }
     	public GDWeaponEntry CustomWeapon		{ get { return m_customWeapon;              } }
     	public UI.UiWeapon CustomWeaponProperties { get {return m_customWeaponProperties;   } }    
        public GDActionArray EventFinishedActions    { get { return m_eventFinishedActions;      } }
        public GDActionArray TimerStartedActions     { get { return m_timerStartActions;         } }
        public GDActionArray TimerStoppedActions     { get { return m_timerStopActions;          } }
        public string TimeRemainingParameter 	{ get { return m_timerUiAudioParameter;     } }
        public GDActionArray OvertimeTriggeredActions    { get { return m_overtimeTriggeredActions;      } }
        public string LocalisationTag   		 { get { return m_localisationTag;  } }
        public string Description1Tag   		 { get { return m_description1Tag;  } }
        public string Description2Tag   		 { get { return m_description2Tag;  } }
        public string Description3Tag   		 { get { return m_description3Tag;  } }

		/// <summary>
		/// An empty base hook. Overrides call base.OnEnable() first and then build their own cached
		/// data.
		/// </summary>
		public virtual void OnEnable()
		{
			
		}
	}
}
