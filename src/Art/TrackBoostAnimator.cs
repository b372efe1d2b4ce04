/*
 * Pulses the emission colour along a strip of track pieces, each cycling Off, TransitionOn, On and
 * TransitionOff, with its start delayed by its position in the strip. RefreshMaterial gathers
 * per-renderer material instances from an optional start piece and from direct children whose
 * names begin with a prefix. It can swap in a team material first, and it stores the pieces in
 * order as TrackComponent entries. Update polls GameStateLevel to notice when the level becomes
 * fully active, then reruns RefreshMaterial with team materials and advances every entry's timer
 * and state. ProcessComponentState turns each state and timer into an emission colour between
 * m_minEmissive and m_maxEmissive.
 */
using Gameplay;
using Engine.GVDB;

namespace Art
{
    public class TrackBoostAnimator : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The values double as indices into AnimStateLengths, and Update advances a state by
        /// adding one, so the declaration order is the cycle order.
        /// </summary>
        public enum EEmissiveAnimState
        {
            Off,
            TransitionOn,
            On,
            TransitionOff,
        }

        /// <summary>
        /// One duration in seconds per state; a zero makes that state last a single frame.
        /// </summary>
        [System.Serializable]
        public class AnimStateLengths : Engine.EnumeratedProperties<EEmissiveAnimState, GVDBType_Float> {}

        #region Properties
        /// <summary>
        /// Runs before the level is active, so m_levelStarted is false and the pieces get emission
        /// instances of their current materials without a team swap.
        /// </summary>
        private void Awake()
        {
            RefreshMaterial();
        }

        private void Update()
        {
            // m_levelStarted follows IsFullyActive. The rising edge triggers one RefreshMaterial
            // with team materials; the falling edge only clears the flag, so the next activation
            // refreshes again.
            if (!m_levelStarted)
            {
                // Check if we should be level started
                GameStateLevel l_gameState = GameStateLevel.Instance();
                if (l_gameState != null && l_gameState.IsFullyActive)
                {
                    m_levelStarted = true;
                    RefreshMaterial();
                }
            }
            else
            {
                // Check @ end level
                GameStateLevel l_gameState = GameStateLevel.Instance();
                if (l_gameState == null || !l_gameState.IsFullyActive)
                {
                    m_levelStarted = false;
                }
            }

            // Components adjust their timers
            if (m_isValid && m_orderedTrackComponents != null && m_orderedTrackComponents.Count > 0)
            {
                // Animation runs only when RefreshMaterial found at least one non-zero duration;
                // with all zeros, every piece would step to a new state each frame.
                float l_dt = UnityEngine.Time.deltaTime;
                for (int l_count = m_orderedTrackComponents.Count, l_counter = 0; l_counter < l_count; l_counter++)
                {
                    TrackComponent l_trackComponent = m_orderedTrackComponents[l_counter];
                    // Time beyond a state's duration carries into the next state, so the cycle
                    // does not drift. Example: an Off state of 1.0 with a timer of 1.02 becomes
                    // 0.02 in TransitionOn. A negative starting timer simply delays the first
                    // switch.
                    l_trackComponent.StateTimer += l_dt;
                    if (l_trackComponent.StateTimer >= m_emissiveAnimDuration[(int)l_trackComponent.AnimState])
                    {
                        // A zero duration is not subtracted, so the timer keeps its value and the
                        // state still advances one step this frame.
                        if (m_emissiveAnimDuration[(int)l_trackComponent.AnimState] > 0.0f)
                        {
                            l_trackComponent.StateTimer -= m_emissiveAnimDuration[(int)l_trackComponent.AnimState];
                        }
                        // With one duration per state, the modulo by the entry count wraps
                        // TransitionOff back to Off.
                        l_trackComponent.AnimState = (EEmissiveAnimState)(((int)l_trackComponent.AnimState + 1) % m_emissiveAnimDuration.Count);
                    }

                    // Applied every frame after any state change, so a piece shows its new state
                    // in the same frame.
                    ProcessComponentState(l_trackComponent);
                }
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Each piece starts at minimum emission in Off. Its timer begins at minus its index times
        /// m_offset: with m_offset 0.2, the fourth piece (index 3) starts at -0.6 and reaches each
        /// state 0.6 seconds after the first piece, which gives a wave along the strip.
        /// </summary>
        private void AddTrackComponent(UnityEngine.Material componentMaterial)
        {
            componentMaterial.SetColor(c_emissiveScalarName, m_minEmissive);

            int l_trackComponentsIndex = m_orderedTrackComponents.Count;
            var l_trackComponent = new TrackComponent { MaterialInstance = componentMaterial, AnimState = EEmissiveAnimState.Off, StateTimer = l_trackComponentsIndex * m_offset * -1.0f };
            m_orderedTrackComponents.Add(l_trackComponent);
        }

        /// <summary>
        /// Off and On hold fixed colours. The transitions interpolate by the fraction of the
        /// state's duration already spent, clamped to 0..1 so a negative or overshooting timer
        /// stays in range.
        /// </summary>
        private void ProcessComponentState(TrackComponent trackComponent)
        {
            switch (trackComponent.AnimState)
            {
                case EEmissiveAnimState.Off:
                    trackComponent.MaterialInstance.SetColor(c_emissiveScalarName, m_minEmissive);
                    break;
                case EEmissiveAnimState.On:
                    trackComponent.MaterialInstance.SetColor(c_emissiveScalarName, m_maxEmissive);
                    break;
                case EEmissiveAnimState.TransitionOn:
                case EEmissiveAnimState.TransitionOff:
                {
                    float l_lerpParam = UnityEngine.Mathf.Clamp(trackComponent.StateTimer / m_emissiveAnimDuration[(int)trackComponent.AnimState], 0.0f, 1.0f);
                    // For TransitionOff the fraction is reversed before easing, so its input
                    // starts at 1 and falls to 0 over the state, mirroring TransitionOn. Off eases
                    // with CircEaseOut and On with CircEaseIn.
                    if (trackComponent.AnimState == EEmissiveAnimState.TransitionOff)
                    {
                        l_lerpParam = (1.0f - l_lerpParam);
                        l_lerpParam = Engine.Tween.CircEaseOut(l_lerpParam);
                    }
                    else
                    {
                        l_lerpParam = Engine.Tween.CircEaseIn(l_lerpParam);
                    }
                    var l_emissiveValue = UnityEngine.Color.Lerp( m_minEmissive, m_maxEmissive, l_lerpParam );
                    trackComponent.MaterialInstance.SetColor(c_emissiveScalarName, l_emissiveValue);
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch and drops previous timers, so every refresh restarts the
        /// wave. The order is the start piece first, then direct children in hierarchy order;
        /// grandchildren are not searched.
        /// </summary>
        private void RefreshMaterial()
        {
            // Fetched up front but used only when the team properties are marked valid and the
            // level has started.
            UnityEngine.Material l_material = GetMaterial();

            m_orderedTrackComponents.Clear();

            if (m_trackStartComponent != null)
            {
                // Renderer on start piece
                UnityEngine.Renderer l_renderer = m_trackStartComponent.GetComponent<UnityEngine.Renderer>();
                if (l_renderer != null)
                {
                    if (m_teamProperties.IsValid && m_levelStarted)
                    {
                        l_renderer.material = l_material;
                    }

                    // Reading renderer.material gives this renderer its own material instance, so
                    // emission changes on one piece do not reach other objects using the same
                    // asset.
                    UnityEngine.Material l_instanceMaterial = l_renderer.material;
                    if (l_instanceMaterial != null)
                    {
                        AddTrackComponent(l_instanceMaterial);
                    }
                }
            }

            int l_childCount = transform.childCount;
            for (int l_counter = 0; l_counter < l_childCount; l_counter++)
            {
                UnityEngine.Transform l_child = transform.GetChild(l_counter);
                if (l_child != null)
                {
                    // Only direct children whose name begins with m_animatedComponentPrefix are
                    // animated.
                    if (l_child.name.StartsWith(m_animatedComponentPrefix))
                    {
                        // Renderer on animated component
                        UnityEngine.Renderer l_renderer = l_child.GetComponent<UnityEngine.Renderer>();
                        if (l_renderer != null)
                        {
                            if (m_teamProperties.IsValid && m_levelStarted)
                            {
                                l_renderer.material = l_material;
                            }

                            UnityEngine.Material l_instanceMaterial = l_renderer.material;
                            if (l_instanceMaterial != null)
                            {
                                AddTrackComponent(l_instanceMaterial);
                            }
                        }
                    }
                }
            }

            // m_isValid gates the animation in Update: it is true when at least one state duration
            // is non-zero.
            m_isValid = false;
            for (int l_count = m_emissiveAnimDuration.Count, l_counter = 0; l_counter < l_count; l_counter++)
            {
                if (m_emissiveAnimDuration[l_counter] != 0.0f)
                {
                    m_isValid = true;
                }
            }
        }

        /// <summary>
        /// Reads the persona's lobby team and colour-blind mode only once the level has started;
        /// before that it uses TeamB and Disabled. The material comes from the friendly or enemy
        /// set, chosen by comparing against the serialized team and indexed by the colour-blind
        /// option, as in TeamMaterialSelector.
        /// </summary>
        private UnityEngine.Material GetMaterial()
        {
            // Determine config
            TeamManager.TeamID l_teamId = TeamManager.TeamID.TeamB;
            Player.DAOPlayerOptions.EColourBlindMode l_colourBlind = Player.DAOPlayerOptions.EColourBlindMode.Disabled;
            if (m_levelStarted)
            {
                Player.PersonaManager l_personaMan = Player.PersonaManager.Instance();
                if (l_personaMan != null)
                {
                    Player.Persona l_persona = l_personaMan.LocalLeadPersona;
                    if (l_persona != null)
                    {
                        Player.DAOLobby l_lobby = l_persona.GetDAO<Player.DAOLobby>();
                        if (l_lobby != null)
                        {
                            l_teamId = l_lobby.TeamChoice;
                        }

                        Player.DAOPlayerOptions l_options = l_persona.GetDAO<Player.DAOPlayerOptions>();
                        if (l_options != null)
                        {
                            l_colourBlind = l_options.ColourBlindMode;
                        };
                    }
                }
            }

            // Select the material based on setup
            UnityEngine.Material l_selectedMaterial = null;
            TeamMaterialSelector.MaterialTypes l_types = m_teamProperties.FriendlyMaterials;
            if (l_teamId != m_teamProperties.TeamId)
            {
                l_types = m_teamProperties.EnemyMaterials;
            }

            TeamMaterialSelector.EMaterialType l_colourOption = TeamMaterialSelector.EMaterialType.Default;
            switch (l_colourBlind)
            {
                case Player.DAOPlayerOptions.EColourBlindMode.Disabled:
                    l_colourOption = TeamMaterialSelector.EMaterialType.Default;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeA:
                    l_colourOption = TeamMaterialSelector.EMaterialType.ColourBlind_A;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeB:
                    l_colourOption = TeamMaterialSelector.EMaterialType.ColourBlind_B;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeC:
                    l_colourOption = TeamMaterialSelector.EMaterialType.ColourBlind_C;
                    break;
            }

            l_selectedMaterial = l_types[(int)l_colourOption];

            return l_selectedMaterial;
        }
        #endregion

        #region Data Members
        private const string c_emissiveScalarName = "_EmissionColor";

        /// <summary>
        /// Animation state for one piece: its own material instance, its current state, and the
        /// seconds spent in that state, which can be negative while it waits for its staggered
        /// start.
        /// </summary>
        public class TrackComponent
        {
            public UnityEngine.Material MaterialInstance;
            public EEmissiveAnimState AnimState;
            public float StateTimer;
        }

        /// <summary>
        /// Serialized team setup; m_valid must be ticked for RefreshMaterial to swap team materials
        /// onto the pieces.
        /// </summary>
        [System.Serializable]
        class TeamProperties
        {
            public bool IsValid { get { return m_valid; } }
            public Gameplay.TeamManager.TeamID TeamId { get { return m_teamId; } }
            public TeamMaterialSelector.MaterialTypes FriendlyMaterials { get { return m_friendlyMaterials; } }
            public TeamMaterialSelector.MaterialTypes EnemyMaterials { get { return m_enemyMaterials; } }

            [UnityEngine.SerializeField] private bool m_valid = false;
            [UnityEngine.SerializeField] private Gameplay.TeamManager.TeamID m_teamId;
            [UnityEngine.SerializeField] private TeamMaterialSelector.MaterialTypes m_friendlyMaterials = new TeamMaterialSelector.MaterialTypes();
            [UnityEngine.SerializeField] private TeamMaterialSelector.MaterialTypes m_enemyMaterials = new TeamMaterialSelector.MaterialTypes();
        }

        #endregion

        #region Serialised Variables
        [UnityEngine.SerializeField] private UnityEngine.GameObject m_trackStartComponent = null;
        /// <summary>
        /// Children whose names start with this string are treated as animated pieces.
        /// </summary>
        [UnityEngine.SerializeField] private string m_animatedComponentPrefix = "trackTile_flexibletrack_a";
        [UnityEngine.SerializeField] private AnimStateLengths m_emissiveAnimDuration = new AnimStateLengths();
        [UnityEngine.SerializeField] private TeamProperties m_teamProperties = new TeamProperties();
        /// <summary>
        /// Seconds of delay added for each piece further along the strip.
        /// </summary>
        [UnityEngine.SerializeField] private float m_offset = 0.2f;

        /// <summary>
        /// HDR colours written to the emission property: Off uses the minimum, On the maximum, and
        /// the transitions blend between the two.
        /// </summary>
        [UnityEngine.SerializeField] [UnityEngine.ColorUsage(true, true, 0.0f, 99.0f, 0.01010101f, 3.0f)] private UnityEngine.Color m_minEmissive = default(UnityEngine.Color);
        [UnityEngine.SerializeField] [UnityEngine.ColorUsage(true, true, 0.0f, 99.0f, 0.01010101f, 3.0f)] private UnityEngine.Color m_maxEmissive = default(UnityEngine.Color);
        #endregion

        #region Instance Variables
        private bool m_isValid = false;
        /// <summary>
        /// Index order matches the stagger order set in AddTrackComponent.
        /// </summary>
        private System.Collections.Generic.List<TrackComponent> m_orderedTrackComponents = new System.Collections.Generic.List<TrackComponent>();
        private bool m_levelStarted = false;
        #endregion
    }
}
