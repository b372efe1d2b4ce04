using Engine;
using Gameplay;

namespace GameDesign
{
    /// <summary>
    /// An entrant's part in the level flow: its player flow (made by the level flow of the mode
    /// played), the camera that follows its vehicle, and its copy of the level's post-process
    /// effects. A new level flow gives it a new player flow and post-process copy.
    /// </summary>
    public class GDPlayerFlowComponent : GDComponent
    {
        private LevelFlow m_levelFlow;
        private PlayerFlow m_playerFlow;
        private CameraLogicChase m_cameraLogic;
        private PostProcessLogic m_postProcessLogic;

        public GDEntrantObject Entrant { get { return m_self as GDEntrantObject; } }

        public PlayerFlow PlayerFlow
        {
            get
            {
                FollowLevelFlow();
                return m_playerFlow;
            }
        }

        public EPlayerFlowState CurrentState { get { return PlayerFlow.CurrentState; } }

        public CameraLogic PlayerCameraLogic { get { return m_cameraLogic; } }

        public PostProcessLogic PlayerPostProcessLogic
        {
            get
            {
                FollowLevelFlow();
                return m_postProcessLogic;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (CameraManager.Instance() != null)
            {
                m_cameraLogic = CameraManager.Instance().CreateCameraLogic<CameraLogicChase>();
            }
        }

        void Update()
        {
            if (m_cameraLogic != null)
            {
                m_cameraLogic.Target = Entrant.Vehicle;
            }
            PlayerFlow.Update();
        }

        void OnDestroy()
        {
            if (CameraManager.Instance() != null)
            {
                CameraManager.Instance().DestroyCameraLogic(m_cameraLogic);
            }
        }

        private void FollowLevelFlow()
        {
            LevelFlow levelFlow = LevelFlow.Instance();
            if (m_playerFlow != null && levelFlow == m_levelFlow)
            {
                return;
            }
            m_levelFlow = levelFlow;
            m_playerFlow = levelFlow != null ? levelFlow.CreatePlayerFlow(this) : new PlayerFlowDefault(this);
            PostProcessLogic template = levelFlow != null ? levelFlow.PostProcessLogicTemplate : null;
            m_postProcessLogic = template != null ? new PostProcessLogic(template) : null;
        }
    }
}
