// Stand-in for the Unity engine: the player loop that the host (stubs/UnityPlayer) and the tests drive.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the live objects and one frame at a time (Start, FixedUpdate
    /// and the physics step, Update, LateUpdate, the cameras' render messages, then the destroys of
    /// the frame).
    /// </summary>
    public static class FrameLoop
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();

        /// <summary>
        /// Unscaled length of one frame, in seconds.
        /// </summary>
        public static float FrameDuration = 1f / 60f;

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static List<GameObject> Objects()
        {
            return new List<GameObject>(s_objects);
        }

        public static void RunFrame()
        {
            // In this stub each frame's length comes from the fixed FrameDuration, whereas Unity's
            // follows the real clock.
            Time.BeginFrame(FrameDuration);
            Send("Start");
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Send("Update");
            Networking.NetworkClient.UpdateClients();
            Networking.NetworkServer.Update();
            Networking.NetworkDiscovery.UpdateAll();
            Send("LateUpdate");
            Render();
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>
        /// Each active camera draws the enabled renderers: their scripts get OnWillRenderObject.
        /// </summary>
        private static void Render()
        {
            foreach (GameObject cameraObject in Objects())
            {
                Camera camera = cameraObject.GetComponent<Camera>();
                if (camera == null || !camera.isActiveAndEnabled)
                {
                    continue;
                }
                Camera.current = camera;
                foreach (GameObject go in Objects())
                {
                    Renderer renderer = go.GetComponent<Renderer>();
                    // This stub does no culling, so the scripts of every enabled renderer on an
                    // active object get OnWillRenderObject, while Unity sends it only when the
                    // camera can see the object.
                    if (renderer != null && renderer.enabled && go.activeInHierarchy)
                    {
                        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        {
                            if (mb.m_enableCalled)
                            {
                                mb.SendMessageToSelf("OnWillRenderObject");
                            }
                        }
                    }
                }
                Camera.current = null;
            }
        }

        private static void Send(string message)
        {
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (!mb.m_enableCalled || mb.m_destroyed)
                    {
                        continue;
                    }
                    if (!mb.m_started)
                    {
                        mb.m_started = true;
                        mb.SendMessageToSelf("Start");
                    }
                    if (message != "Start" && mb.m_enableCalled)
                    {
                        mb.SendMessageToSelf(message);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!s_pendingDestroy.Contains(obj))
            {
                s_pendingDestroy.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object obj = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> hierarchy = new List<GameObject>(go.transform.HierarchyObjects());
                foreach (GameObject member in hierarchy)
                {
                    foreach (Component c in member.m_components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                foreach (GameObject member in hierarchy)
                {
                    member.m_destroyed = true;
                    s_objects.Remove(member);
                }
                go.transform.DetachFromParent();
                return;
            }
            Component component = obj as Component;
            if (component is Transform)
            {
                Debug.LogError("Destroying a Transform is not permitted; destroy its GameObject.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.m_components.Remove(component);
            }
            else
            {
                ScriptableObject so = obj as ScriptableObject;
                if (so != null)
                {
                    so.SendMessageToSelf("OnDisable");
                    so.SendMessageToSelf("OnDestroy");
                }
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.m_destroyed)
            {
                mb.Disable();
                if (mb.m_awoken)
                {
                    mb.SendMessageToSelf("OnDestroy");
                }
            }
            c.m_destroyed = true;
        }

        /// <summary>
        /// Starts the engine afresh: every object destroyed, one empty untitled scene, clocks,
        /// input and the quit request cleared.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects())
            {
                if (go && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_pendingDestroy.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Camera.current = null;
            Networking.NetworkClient.ShutdownAll();
            Networking.NetworkServer.Shutdown();
            Networking.ClientScene.Shutdown();
            Networking.NetworkDiscovery.ShutdownAll();
        }
    }
}
