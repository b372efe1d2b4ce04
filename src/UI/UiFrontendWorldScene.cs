using System;
using Engine;
using Engine.Graphics;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The 3D showroom of the menus, in its plainest form: for each layout (one, four or six
    /// cars) a row of car positions, one per slot, and a camera that frames the row from in front.
    /// </summary>
    public class UiFrontendWorldScene : MonoBehaviour
    {
        public enum ECamera
        {
            OneCar,
            FourCars,
            SixCars,
        }

        public enum EPosition
        {
            OneCar,
            FourCars,
            SixCars,
        }

        /// <summary>
        /// The camera of a layout: the logic that looks through it and its post-process effects.
        /// </summary>
        [Serializable]
        public class UiSceneCamera
        {
            public CameraLogic m_logic;
            public PostProcessLogic m_postProcess;
        }

        /// <summary>
        /// The cars of each layout, by EPosition (and ECamera).
        /// </summary>
        private static readonly int[] s_carCounts = { 1, 4, 6 };

        /// <summary>
        /// Metres between two cars of a row.
        /// </summary>
        public float m_carSpacing = 4f;

        /// <summary>
        /// Metres from the camera of one car to it; each further car puts the camera one spacing
        /// further back.
        /// </summary>
        public float m_cameraDistance = 6f;

        public float m_cameraHeight = 2f;

        private UiSceneCamera[] m_cameras;
        private GameObject[][] m_carPositions;

        public UiSceneCamera GetSceneCamera(ECamera layout)
        {
            return m_cameras[(int)layout];
        }

        public GameObject GetCarPosition(EPosition layout, int slot)
        {
            return m_carPositions[(int)layout][slot];
        }

        /// <summary>
        /// Makes the layouts: each row centred on the scene, facing its camera.
        /// </summary>
        public void Build()
        {
            m_cameras = new UiSceneCamera[s_carCounts.Length];
            m_carPositions = new GameObject[s_carCounts.Length][];
            for (int layout = 0; layout < s_carCounts.Length; ++layout)
            {
                int count = s_carCounts[layout];
                string layoutName = ((EPosition)layout).ToString();
                m_carPositions[layout] = new GameObject[count];
                for (int slot = 0; slot < count; ++slot)
                {
                    GameObject position = new GameObject(layoutName + "_Car" + slot);
                    position.transform.SetParent(transform, false);
                    position.transform.localPosition = new Vector3((slot - (count - 1) * 0.5f) * m_carSpacing, 0f, 0f);
                    position.transform.localRotation = Quaternion.LookRotation(Vector3.back);
                    m_carPositions[layout][slot] = position;
                }

                GameObject cameraObject = new GameObject(layoutName + "_Camera");
                cameraObject.transform.SetParent(transform, false);
                Vector3 cameraPosition = new Vector3(0f, m_cameraHeight, -(m_cameraDistance + (count - 1) * m_carSpacing));
                cameraObject.transform.localPosition = cameraPosition;
                cameraObject.transform.localRotation = Quaternion.LookRotation(-cameraPosition);
                Camera camera = cameraObject.AddComponent<Camera>();
                camera.enabled = false;

                UiSceneCamera sceneCamera = new UiSceneCamera();
                sceneCamera.m_logic = CameraManager.Instance().FindSceneCameraLogic(camera);
                sceneCamera.m_postProcess = new PostProcessLogic(new PostProcessSetting[0]);
                m_cameras[layout] = sceneCamera;
            }
        }

        /// <summary>
        /// The scene's camera logics go with it.
        /// </summary>
        void OnDestroy()
        {
            CameraManager cameras = CameraManager.Instance();
            for (int i = 0; m_cameras != null && cameras != null && i < m_cameras.Length; ++i)
            {
                cameras.DestroyCameraLogic(m_cameras[i].m_logic);
                cameras.DestroyPostProcessLogic(m_cameras[i].m_postProcess);
            }
        }
    }
}
