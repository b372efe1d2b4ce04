/*
 * Describes a general-purpose contraption. It holds kill attribution data (kill marker,
 * kill-screen graphic, object category and weapon entry) and action arrays for activation,
 * per-update ticks, deactivation, collisions, trigger enter, stay and exit, round restarts and
 * resets. The stay-trigger hook is a GDPhysicalActionArray, while the other hooks are plain
 * GDActionArrays. DebugDraw passes the draw context to the base class and then to the event
 * arrays.
 */
using Engine;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameDesign
{

    public class GDContraptionSimple : GDContraption
    {
        [SerializeField] private GDKillMarker      m_killMarker;
        [SerializeField] private GDKillScreenGraphic  m_killScreenGraphic;
        /// <summary>
        /// The category defaults to Hazard, so a newly added contraption counts as a hazard until
        /// it is changed in the inspector.
        /// </summary>
        [SerializeField] private GDObjectCategory  m_category    = GDObjectCategory.Hazard;
        [SerializeField] private GDWeaponEntry     m_weaponEntry = new GDWeaponEntry();
        public GDObjectCategory Category => m_category;
        public GDKillMarker KillMarker => m_killMarker;
        public GDKillScreenGraphic KillScreenGraphic => m_killScreenGraphic;
        public GDWeaponEntry WeaponEntry => m_weaponEntry;

        [UnityEngine.Tooltip( "Called when the contraption is activated, both at the start of a level if 'Start Active' is set on the component, and when an ActivateObject action is called on the contraption" )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onActivate = new GDActionArray( 0 );
        /// <summary>
        /// The properties for the first seven arrays drop the "On" prefix (Activate, Tick,
        /// Collision and so on), while OnRoundRestart and OnReset keep it. Callers must use these
        /// exact names.
        /// </summary>
        public GDActionArray Activate => m_onActivate;

        [UnityEngine.Tooltip( "Called multiple time a second (update) while active" )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onTick = new GDActionArray( 0 );
        public GDActionArray Tick => m_onTick;

        [UnityEngine.Tooltip( "Called when the contraption is deactivated (when a DeactivateObject action is called on the contraption)" )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onDeactivate = new GDActionArray( 0 );
        public GDActionArray Deactivate => m_onDeactivate;

        [UnityEngine.Tooltip( "Called when an object collides with the contraption. Requires a non-trigger collider on the contraption. Use 'Current Aggressor' to refer to the colliding object in subsequent actions." )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onCollision = new GDActionArray( 0 );
        public GDActionArray Collision => m_onCollision;

        [UnityEngine.Tooltip( "Called when an object enters a trigger collider on the contraption. Use 'Current Aggressor' to refer to the colliding object in subsequent actions." )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onEnterTrigger = new GDActionArray( 0 );
        public GDActionArray EnterTrigger => m_onEnterTrigger;

        [UnityEngine.Tooltip( "Called every frame for each object that currently intersects the trigger collider. Use 'Current Aggressor' to refer to the colliding objects in subsequent actions." )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDPhysicalActionArray m_onStayTrigger = new GDPhysicalActionArray( 0 );
        public GDPhysicalActionArray StayTrigger => m_onStayTrigger;

        [UnityEngine.Tooltip( "Called when an object leaves the trigger collider. Use 'Current Aggressor' to refer to the colliding object in subsequent actions." )]
        [SerializeField] [ExtendedArrayColour( 0x9BDDDB )] private GDActionArray m_onExitTrigger = new GDActionArray( 0 );
        public GDActionArray ExitTrigger => m_onExitTrigger;

        [UnityEngine.Tooltip( "Called when a game mode round has ended (e.g. elimination mode)." )]
        [SerializeField] private GDActionArray m_onRoundRestart = new GDActionArray();
        public GDActionArray OnRoundRestart => m_onRoundRestart;

        [UnityEngine.Tooltip( "Called when the level flow is restarted (for skirmish modes) or when a game mode round has ended (e.g. elimination mode)." )]
        [SerializeField] [FormerlySerializedAs( "m_onRestartLevelFlow" )] private GDActionArray m_onReset = new GDActionArray();
        public GDActionArray OnReset => m_onReset;

        #region GDElement

        /// <summary>
        /// Draws the base class first, then the arrays in declaration order from activation to
        /// exit-trigger. The round-restart and reset arrays are not passed the context.
        /// </summary>
        public override void DebugDraw( ref GDContext context )
        {
            base.DebugDraw( ref context );

            m_onActivate.DebugDraw( ref context );
            m_onTick.DebugDraw( ref context );
            m_onDeactivate.DebugDraw( ref context );
            m_onCollision.DebugDraw( ref context );
            m_onEnterTrigger.DebugDraw( ref context );
            m_onStayTrigger.DebugDraw( ref context );
            m_onExitTrigger.DebugDraw( ref context );
        }

        #endregion
    }

}
