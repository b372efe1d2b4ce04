/*
 * Swaps a renderer's shared material for a friendly or enemy variant, chosen by the local lead
 * persona's lobby team and colour-blind setting. Awake caches the renderer and, if a
 * GameStateLevel exists, subscribes to its OnAfterStartedActivating event. The handler picks the
 * material once and then unsubscribes, and OnDestroy unsubscribes if the handler never ran. The
 * flag m_callbackRegistered tracks that subscription across these three methods. When no
 * GameStateLevel exists at Awake, nothing subscribes and this component never changes the
 * material.
 */
using Gameplay;

namespace Art
{
    [UnityEngine.ExecuteInEditMode]
    public class TeamMaterialSelector : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Declaration order matters: GetMaterial casts a value to int and uses it as the index
        /// into MaterialTypes, so Default is entry 0 and ColourBlind_C is entry 3.
        /// </summary>
        public enum EMaterialType
        {
            Default,
            ColourBlind_A,
            ColourBlind_B,
            ColourBlind_C,
        }

        /// <summary>
        /// Serializable so the inspector can fill one material per EMaterialType;
        /// TrackBoostAnimator reuses the same type for its team properties.
        /// </summary>
        [System.Serializable]
        public class MaterialTypes : Engine.EnumeratedProperties<EMaterialType, UnityEngine.Material> {}

        #region Properties

        private void OnDestroy()
        {
            // Unsubscribes only when Awake subscribed and the handler has not already removed
            // itself; if the level state is gone by now, the flag is left set.
            if ( m_callbackRegistered )
            {
                GameStateLevel l_gameStateLevel = GameStateLevel.Instance();
                if (l_gameStateLevel != null)
                {
                    m_callbackRegistered = false;
                    l_gameStateLevel.OnAfterStartedActivating -= OnLevelStarted;
                }
            }
        }

        private void Awake()
        {
            m_renderer = GetComponent<UnityEngine.Renderer>();

            GameStateLevel l_gameStateLevel = GameStateLevel.Instance();
            if ( l_gameStateLevel != null )
            {
                m_callbackRegistered = true;
                l_gameStateLevel.OnAfterStartedActivating += OnLevelStarted;
            }
        }

        /// <summary>
        /// Runs once: after applying the material it removes itself, so a later activation of the
        /// same level state does not refresh again.
        /// </summary>
        private void OnLevelStarted()
        {
            RefreshMaterial();

            m_callbackRegistered = false;
            GameStateLevel l_gameStateLevel = GameStateLevel.Instance();
            l_gameStateLevel.OnAfterStartedActivating -= OnLevelStarted;
        }

        private void RefreshMaterial()
        {
            UnityEngine.Material l_material = GetMaterial();
            // A null entry for the chosen option leaves the renderer with whatever material it
            // already had.
            if (m_renderer != null && l_material != null)
            {
                // sharedMaterial is assigned, so the renderer uses the selected asset directly
                // rather than a per-renderer copy.
                m_renderer.sharedMaterial = l_material;
            }
        }

        /// <summary>
        /// Falls back to TeamB and Disabled whenever the persona manager, the local lead persona or
        /// either data object is missing. Example: lobby team TeamA with m_teamId TeamB and ModeB
        /// selects entry 2 (ColourBlind_B) of m_enemyMaterials.
        /// </summary>
        private UnityEngine.Material GetMaterial()
        {
            // Determine config
            TeamManager.TeamID l_teamId = TeamManager.TeamID.TeamB;
            Player.DAOPlayerOptions.EColourBlindMode l_colourBlind = Player.DAOPlayerOptions.EColourBlindMode.Disabled;
            Player.PersonaManager l_personaMan = Player.PersonaManager.Instance();
            if( l_personaMan != null )
            {
                Player.Persona l_persona = l_personaMan.LocalLeadPersona;
                if( l_persona != null )
                {
                    Player.DAOLobby l_lobby = l_persona.GetDAO<Player.DAOLobby>();
                    if ( l_lobby != null )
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
            
            // Select the material based on setup
            UnityEngine.Material l_selectedMaterial = null;
            MaterialTypes l_types = m_friendlyMaterials;
            // A lobby team that differs from this object's serialized team means the object is on
            // the other side, so the enemy set is used.
            if ( l_teamId != m_teamId )
            {
                l_types = m_enemyMaterials;
            }

            EMaterialType l_colourOption = EMaterialType.Default;
             // Any mode not listed in these cases keeps Default.
             switch (l_colourBlind)
            {
                case Player.DAOPlayerOptions.EColourBlindMode.Disabled:
                    l_colourOption = EMaterialType.Default;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeA:
                    l_colourOption = EMaterialType.ColourBlind_A;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeB:
                    l_colourOption = EMaterialType.ColourBlind_B;
                    break;
                case Player.DAOPlayerOptions.EColourBlindMode.ModeC:
                    l_colourOption = EMaterialType.ColourBlind_C;
                    break;
            }

            l_selectedMaterial = l_types[(int)l_colourOption];

            return l_selectedMaterial;
        }

        public TeamManager.TeamID GetTeamID() { return m_teamId; }
        public void SetTeamID( TeamManager.TeamID teamID ) { m_teamId = teamID; }
        public MaterialTypes GetFriendlyMaterialTypes() { return m_friendlyMaterials; }
        public void SetFriendlyMaterialTypes( MaterialTypes materialTypes ) { m_friendlyMaterials = materialTypes; }
        public MaterialTypes GetEnemyMaterialTypes() { return m_enemyMaterials; }
        public void SetEnemyMaterialTypes( MaterialTypes materialTypes ) { m_enemyMaterials = materialTypes; }
        #endregion

        #region Serialised Variables

        /// <summary>
        /// The side this object belongs to; it is compared against the local player's lobby team.
        /// </summary>
        [UnityEngine.SerializeField] private TeamManager.TeamID m_teamId;

        [UnityEngine.SerializeField] private MaterialTypes m_friendlyMaterials = new MaterialTypes();
        [UnityEngine.SerializeField] private MaterialTypes m_enemyMaterials = new MaterialTypes();
        #endregion

        #region Instance Variables
        private bool m_callbackRegistered = false;
        private UnityEngine.Renderer m_renderer = null;
        #endregion
    }

}
