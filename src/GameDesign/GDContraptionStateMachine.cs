/*
 * Holds data for a contraption driven by a GDStateMachine. This covers kill attribution data (the
 * category defaults to Hazard), a mobility flag, an inline state machine and action arrays for
 * round restarts and resets. Every field is exposed through a read-only property.
 */
using Engine;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{
    public class GDContraptionStateMachine : GDContraption
    {
        [SerializeField] private GDKillMarker      m_killMarker;
        [SerializeField] private GDKillScreenGraphic  m_killScreenGraphic;
        /// <summary>
        /// These properties are declared before the fields they return; member order has no effect
        /// in C#.
        /// </summary>
        public GDObjectCategory Category => m_category;
        public GDKillMarker KillMarker => m_killMarker;
        public GDKillScreenGraphic KillScreenGraphic => m_killScreenGraphic;
        public GDWeaponEntry WeaponEntry => m_weaponEntry;

        [UnityEngine.Tooltip( "If true, the cached position will be updated, to let other systems know the new position" )]
        [SerializeField] private   bool                m_isMobile;
        [SerializeField] private   GDObjectCategory    m_category    = GDObjectCategory.Hazard;
        [SerializeField] private   GDWeaponEntry       m_weaponEntry = new GDWeaponEntry();
        [UnityEngine.Tooltip( "The state machine used to update this contraption" )]
        [SerializeField] private   GDStateMachine      m_stateMachine  = new GDStateMachine();
        public GDStateMachine StateMachine => m_stateMachine;

        [UnityEngine.Tooltip( "Called when a game mode round has ended (e.g. elimination mode)." )]
        [SerializeField] private GDActionArray m_onRoundRestart = new GDActionArray();
        public GDActionArray OnRoundRestart => m_onRoundRestart;

        /// <summary>
        /// Lets assets saved under the old name m_onRestartLevelFlow load into this field.
        /// </summary>
        [FormerlySerializedAs( "m_onRestartLevelFlow" )]
        [UnityEngine.Tooltip( "Called when the level flow is restarted (for skirmish modes)." )]
        [SerializeField] private GDActionArray m_onReset = new GDActionArray();
        public GDActionArray OnReset => m_onReset;
        public bool IsMobile => m_isMobile;
    }
}
