/*
 * Holds the designer-set tuning for a bomb-delivery mode, on top of the score target and time
 * limit it inherits from BattleModeProperties. Unity serializes each SerializeField member, so
 * values set in the inspector replace the field initializers. Read-only properties hand the values
 * out unchanged. A nested serializable class groups two momentum limits used for the bomb's
 * on-screen colour. The remaining timings cover the first spawn, the countdown, the base explosion
 * and the fade of the countdown timer.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{
	[Serializable]
	public class GameModeBombDeliveryProperties : BattleModeProperties
	{
		/// <summary>
		/// Two momentum thresholds, defaulting to 0.025 and 0.08: the minimum is the smallest tween
		/// delta that counts for a team, and the maximum caps a team's momentum.
		/// </summary>
		[Serializable]
		public class TeamMomentumProperties
		{
		    [SerializeField, Tooltip("The minimum tween delta required to affiliate the momentum with either team")]
		    private float m_minRequiredMomentum = 0.025f;

		    [SerializeField, Tooltip("The maximum momentum a team can have")]
		    private float m_maxMomentum = 0.08f;


		    public float MinRequiredMomentum {get{return m_minRequiredMomentum;}}
		    public float MaxMomentum {get{return m_maxMomentum;}}
		}


        [SerializeField, Tooltip("The state that gets applied when carrying the flag")]
        protected GDState     					m_carryingBombState;
        [SerializeField, Tooltip("How long to wait before spawning the bomb for the first time")]
        protected float     					m_initialSpawnDelay;
        [SerializeField, Tooltip("Triggered multiple times in multiple locations around the base while bomb is in exploding state")]
		protected GDActionArray					m_spawnBaseExplosion			=	new GDActionArray(0);

		[SerializeField, Tooltip("How long to wait before fading off the countdown timer")]
		protected float 						m_transitionToFadeDuration;
		[SerializeField, Tooltip("How long fading off the countdown timer takes")]
		protected float 						m_fadeDuration;

        [SerializeField, Tooltip("How long it takes for the bomb to explode while in the score zone")]
        protected float     					m_countdownDuration;
        [SerializeField, Tooltip("How long the base explosion state plays for")]
        protected float     					m_explosionDuration;

        [SerializeField, Tooltip("Minimum time between explosions being spawned during the bomb explosion state")]
        protected float     					m_minExplosionSpawnRate;
        [SerializeField, Tooltip("Maximum time between explosions being spawned during the bomb explosion state")]
        protected float     					m_maxExplosionSpawnRate;
        [SerializeField, Tooltip("Maximum radius to spawn explosions in while in after scoring a point")]
        protected float     					m_explosionSpawnRadius;

        [SerializeField, Tooltip("Colour of the outline for drop zone A")]
        protected Color     					m_teamADropZoneColour;
        [SerializeField, Tooltip("Colour of the outline for drop zone B")]
        protected Color							m_teamBDropZoneColour;

        [SerializeField, Tooltip("Controls the colour of the bomb on the OSD")]
		protected TeamMomentumProperties		m_teamMomentum					=	new TeamMomentumProperties();


        public GDState CarryingBombState 	    { get { return m_carryingBombState;         }}
		public GDActionArray SpawnBaseExplosionAction {get{return m_spawnBaseExplosion;}}

        public float InitialSpawnDelay 		    { get { return m_initialSpawnDelay;         }}

        public float TransitionToFadeDuration   { get { return m_transitionToFadeDuration;  }}
        public float FadeDuration 			    { get { return m_fadeDuration;              }}

        public float CountdownDuration 		    { get { return m_countdownDuration;         }}
        public float ExplosionDuration 		    { get { return m_explosionDuration;         }}
        public float MinExplosionSpawnRate 	    { get { return m_minExplosionSpawnRate;     }}
        public float MaxExplosionSpawnRate 	    { get { return m_maxExplosionSpawnRate;     }}
        public float ExplosionSpawnRadius 	    { get { return m_explosionSpawnRadius;      }}
        /// <summary>
        /// The getters are named TeamAColour and TeamBColour but return the drop-zone outline
        /// colours.
        /// </summary>
        public Color TeamAColour 			    { get { return m_teamADropZoneColour;       }}
        public Color TeamBColour 			    { get { return m_teamBDropZoneColour;       }}
        public TeamMomentumProperties TeamMomentum {get{return m_teamMomentum;}}
    }
}
