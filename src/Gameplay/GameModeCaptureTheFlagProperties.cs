/*
 * Extends the battle settings with capture-the-flag data. That data is a state applied to flag
 * carriers, a respawn delay after a score, and four action lists. The lists cover flag returns and
 * flag scores, each split into a version for the player's own flag and one for the enemy's. All
 * values are serialized and passed out unchanged by getters.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;


namespace Gameplay
{
	[Serializable]
    public class GameModeCaptureTheFlagProperties : BattleModeProperties
    {
        [SerializeField, Tooltip("The state that gets applied when carrying the flag")]
        protected GDState     					m_carryingFlagState;
        [SerializeField, Tooltip("How long it takes the flag to respawn after a score event")]
        protected float     					m_respawnDuration					=	5f;      
  		[SerializeField, Tooltip("Actions on flag returned")]
		protected GDActionArray                 m_onFlagReturned                    =   new GDActionArray(0);
        [SerializeField, Tooltip("Actions on enemy flag returned")]
		protected GDActionArray                 m_onEnemyFlagReturned               =   new GDActionArray(0);
        [SerializeField, Tooltip("Actions on flag scored")]
		protected GDActionArray                 m_onFlagScored                      =   new GDActionArray(0);
        [SerializeField, Tooltip("Actions on enemy flag scored")]
		protected GDActionArray                 m_onEnemyFlagScored                 =   new GDActionArray(0);

        public GDState CarryingFlagState        { get { return m_carryingFlagState;         } }

        public float RespawnDuration 			{ get { return m_respawnDuration;           } }
        
        public GDActionArray OnFlagReturned { get { return m_onFlagReturned; } }
        public GDActionArray OnEnemyFlagReturned { get { return m_onEnemyFlagReturned; } }
        public GDActionArray OnFlagScored { get { return m_onFlagScored; } }
        public GDActionArray OnEnemyFlagScored { get { return m_onEnemyFlagScored; } }
    }
}
