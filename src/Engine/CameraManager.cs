using System.Collections.Generic;
using Engine.Common;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The game module that owns the cameras and their logics. Each game camera is driven by its
    /// current logic, with a highlight logic shown over it for a while; switching logic cuts, or
    /// blends over a duration through a transition. After the frame's updates the output of the
    /// cameras' logics places each game camera and its audio listener. The cameras placed in the
    /// level are known as scene cameras.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        /// <summary>
        /// What drives one game camera.
        /// </summary>
        private class CameraSlot
        {
            public GameCamera Camera;
            public CameraLogic Current;
            public CameraLogic Highlight;
            public PostProcessLogic PostProcess;

            /// <summary>
            /// The logic a live blend comes from (still updated); null when the blend comes from
            /// the output frozen at its start, or when no blend runs.
            /// </summary>
            public CameraLogic BlendSource;
            public CameraLogicData BlendFrom;
            public CameraTransition Transition;
            public float BlendDuration;
            public float BlendElapsed;
            public bool Blending;

            public CameraLogicData Output;
            public bool HasOutput;

            public CameraLogic Shown { get { return Highlight != null ? Highlight : Current; } }
        }

        private static CameraManager s_instance = null;

        private CameraSlot[] m_slots;
        private readonly List<SceneCamera> m_sceneCameras = new List<SceneCamera>();
        private readonly List<CameraLogic> m_logics = new List<CameraLogic>();
        private readonly Dictionary<Camera, CameraLogicSceneCam> m_sceneCameraLogics = new Dictionary<Camera, CameraLogicSceneCam>();

        public static CameraManager Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Makes a logic of that type, initialised and ready to be given to a camera.
        /// </summary>
        public T CreateCameraLogic<T>() where T : CameraLogic, new()
        {
            T logic = new T();
            m_logics.Add(logic);
            logic.OnInitialise();
            return logic;
        }

        /// <summary>
        /// The logic stops driving any camera (deactivated) and is forgotten.
        /// </summary>
        public void DestroyCameraLogic(CameraLogic logic)
        {
            if (logic == null)
            {
                return;
            }
            foreach (CameraSlot slot in m_slots)
            {
                if (slot.BlendSource == logic)
                {
                    slot.BlendFrom = logic.Data;
                    slot.BlendSource = null;
                }
                if (slot.Current == logic)
                {
                    slot.Current = null;
                }
                if (slot.Highlight == logic)
                {
                    slot.Highlight = null;
                }
            }
            if (logic.IsActive)
            {
                logic.Deactivate(null);
            }
            m_logics.Remove(logic);
            CameraLogicSceneCam sceneCamLogic = logic as CameraLogicSceneCam;
            if (sceneCamLogic != null && sceneCamLogic.SceneCamera != null)
            {
                m_sceneCameraLogics.Remove(sceneCamLogic.SceneCamera);
            }
        }

        /// <summary>
        /// No camera draws with the post-process logic any more.
        /// </summary>
        public void DestroyPostProcessLogic(PostProcessLogic logic)
        {
            foreach (CameraSlot slot in m_slots)
            {
                if (slot.PostProcess == logic)
                {
                    slot.PostProcess = null;
                    slot.Camera.PostProcessLogic = null;
                }
            }
        }

        /// <summary>
        /// The game cameras, then the scene cameras.
        /// </summary>
        public int GetCameraCount()
        {
            return m_slots.Length + m_sceneCameras.Count;
        }

        public IRenderCamera GetCamera(int index)
        {
            if (index < m_slots.Length)
            {
                return m_slots[index].Camera;
            }
            return m_sceneCameras[index - m_slots.Length];
        }

        public IRenderCamera GetCamera(CameraID cameraId)
        {
            return m_slots[(int)cameraId].Camera;
        }

        /// <summary>
        /// Gives the camera a new current logic. Without a transition or duration it cuts;
        /// otherwise it blends over the duration. The blend comes from the camera's output as it
        /// is now, or, with blendFromCurrentOutput false, from the logic left, which keeps moving
        /// until the blend ends. A highlight shown over the camera stays over the new logic.
        /// </summary>
        public void SetCameraLogic(CameraID cameraId, CameraLogic logic, CameraTransition transition, float duration, bool blendFromCurrentOutput = true)
        {
            CameraSlot slot = m_slots[(int)cameraId];
            if (slot.Current == logic)
            {
                return;
            }
            CameraLogic previous = slot.Current;
            slot.Current = logic;
            if (slot.Highlight == null)
            {
                StartBlend(slot, transition, duration, blendFromCurrentOutput ? null : previous);
            }
            if (logic != null && !logic.IsActive)
            {
                logic.Activate(previous);
            }
            Release(slot, previous, logic);
        }

        /// <summary>
        /// The current logic of the camera (a highlight shown over it does not replace it).
        /// </summary>
        public CameraLogic GetCurrentCameraLogic(CameraID cameraId)
        {
            return m_slots[(int)cameraId].Current;
        }

        /// <summary>
        /// The highlight shown over the camera; null when none.
        /// </summary>
        public CameraLogic GetHighlightCameraLogic(CameraID cameraId)
        {
            return m_slots[(int)cameraId].Highlight;
        }

        public void SetPostProcessLogic(CameraID cameraId, PostProcessLogic logic)
        {
            CameraSlot slot = m_slots[(int)cameraId];
            slot.PostProcess = logic;
            slot.Camera.PostProcessLogic = logic;
        }

        public PostProcessLogic GetPostProcessLogic(CameraID cameraId)
        {
            return m_slots[(int)cameraId].PostProcess;
        }

        /// <summary>
        /// Shows the logic over the camera's current logic, which keeps running beneath it; it
        /// takes over from what was shown (cut, or blended through the transition).
        /// </summary>
        public void StartCameraHighlight(CameraID cameraId, CameraLogic logic, CameraTransition transition = null, float duration = 0f)
        {
            CameraSlot slot = m_slots[(int)cameraId];
            if (logic == null || slot.Highlight == logic)
            {
                return;
            }
            CameraLogic shown = slot.Shown;
            slot.Highlight = logic;
            StartBlend(slot, transition, duration, null);
            if (!logic.IsActive)
            {
                logic.Activate(shown);
            }
            Release(slot, shown, logic);
        }

        /// <summary>
        /// Ends the highlight: the camera goes back to its current logic (cut, or blended).
        /// </summary>
        public void StopCameraHighlight(CameraID cameraId, CameraTransition transition, float duration)
        {
            CameraSlot slot = m_slots[(int)cameraId];
            CameraLogic highlight = slot.Highlight;
            if (highlight == null)
            {
                return;
            }
            slot.Highlight = null;
            StartBlend(slot, transition, duration, null);
            if (slot.Current != null && !slot.Current.IsActive)
            {
                slot.Current.Activate(highlight);
            }
            Release(slot, highlight, slot.Current);
        }

        /// <summary>
        /// The logic that looks through that level camera (made the first time).
        /// </summary>
        public CameraLogicSceneCam FindSceneCameraLogic(Camera sceneCamera)
        {
            if (sceneCamera == null)
            {
                return null;
            }
            CameraLogicSceneCam logic;
            if (!m_sceneCameraLogics.TryGetValue(sceneCamera, out logic))
            {
                logic = CreateCameraLogic<CameraLogicSceneCam>();
                logic.SceneCamera = sceneCamera;
                m_sceneCameraLogics[sceneCamera] = logic;
            }
            return logic;
        }

        public void RegisterSceneCamera(SceneCamera sceneCamera)
        {
            if (!m_sceneCameras.Contains(sceneCamera))
            {
                m_sceneCameras.Add(sceneCamera);
            }
        }

        public void UnregisterSceneCamera(SceneCamera sceneCamera)
        {
            m_sceneCameras.Remove(sceneCamera);
        }

        /// <summary>
        /// A blend starts (or the change cuts when there is nothing to blend from). A blend already
        /// running is frozen where it is and blended from.
        /// </summary>
        private void StartBlend(CameraSlot slot, CameraTransition transition, float duration, CameraLogic liveSource)
        {
            CameraLogic oldSource = slot.BlendSource;
            slot.BlendSource = null;
            slot.Blending = transition != null && duration > 0f && slot.HasOutput;
            if (slot.Blending)
            {
                slot.Transition = transition;
                slot.BlendDuration = duration;
                slot.BlendElapsed = 0f;
                slot.BlendFrom = slot.Output;
                if (oldSource == null && liveSource != null && liveSource.IsActive)
                {
                    slot.BlendSource = liveSource;
                }
            }
            Release(slot, oldSource, null);
        }

        /// <summary>
        /// Deactivates the logic unless the camera still uses it.
        /// </summary>
        private static void Release(CameraSlot slot, CameraLogic logic, CameraLogic nextLogic)
        {
            if (logic != null && logic.IsActive && logic != slot.Current && logic != slot.Highlight && logic != slot.BlendSource)
            {
                logic.Deactivate(nextLogic);
            }
        }

        void Awake()
        {
            s_instance = this;
            m_slots = new CameraSlot[EnumUtils.Count<CameraID>()];
            for (int i = 0; i < m_slots.Length; ++i)
            {
                m_slots[i] = new CameraSlot();
                m_slots[i].Camera = new GameCamera((CameraID)i, transform);
            }
        }

        /// <summary>
        /// After the frame's updates: the logics in use move, then each camera shows its output.
        /// </summary>
        void LateUpdate()
        {
            foreach (CameraSlot slot in m_slots)
            {
                UpdateSlot(slot);
            }
        }

        private static void UpdateSlot(CameraSlot slot)
        {
            if (slot.Current != null)
            {
                slot.Current.Update();
            }
            if (slot.Highlight != null)
            {
                slot.Highlight.Update();
            }
            if (slot.BlendSource != null && slot.BlendSource != slot.Current && slot.BlendSource != slot.Highlight)
            {
                slot.BlendSource.Update();
            }
            CameraLogic shown = slot.Shown;
            if (shown == null)
            {
                return;
            }
            CameraLogicData output = shown.Data;
            if (slot.Blending)
            {
                slot.BlendElapsed += Time.deltaTime;
                float progress = Mathf.Clamp01(slot.BlendElapsed / slot.BlendDuration);
                CameraLogicData from = slot.BlendSource != null ? slot.BlendSource.Data : slot.BlendFrom;
                output = CameraLogicData.Blend(from, output, slot.Transition.Evaluate(progress));
                if (progress >= 1f)
                {
                    CameraLogic source = slot.BlendSource;
                    slot.Blending = false;
                    slot.BlendSource = null;
                    Release(slot, source, shown);
                }
            }
            slot.Output = output;
            slot.HasOutput = true;
            slot.Camera.Apply(output);
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
