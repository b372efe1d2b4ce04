/*
 * Base class for all effects. It holds the name and its hash, optional play at Start, and an
 * auto-stop timer. With auto-stop on, Play records a deadline and registers WaitAndStop with the
 * pooled FXAutoStop updates; each tick compares game time to the deadline, then calls Stop and
 * unsubscribes. Subclasses override Play and Stop and call the base versions, which start or
 * cancel the timer. Clear and ResetFX fall back to Stop.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{
    public abstract class GDFX : MonoBehaviour
    {
        public static readonly string s_defaultName = "<GameObjectName>";
        /// <summary>
        /// Compared in ProcessHashName to detect an effect that was never given a name.
        /// </summary>
        public static readonly int s_defaultNameHash = HashUtils.HashString(s_defaultName);

        /// <summary>
        /// If left at the placeholder, the name is replaced by the GameObject's name when it is
        /// hashed.
        /// </summary>
        [SerializeField]
        private string m_name = s_defaultName;
        [SerializeField]
        private bool m_playOnAwake;
        [SerializeField]
        private bool m_autoStop;
        [SerializeField]
        private float m_autoStopTimer = 1;

        /// <summary>
        /// 0 means not yet computed; NameHash computes it on first read.
        /// </summary>
        private int m_nameHash;

        protected GDObject m_ownerObject;

        private Transform m_transform;
        private double m_autoStopDeadline;

        public string Name
        {
            get { return m_name; }
            // Setting the name recomputes the hash at once and swaps in the GameObject name if the
            // placeholder was given.
            set { m_name = value; ProcessHashName(); }
        }
        public int NameHash
        {
            get
            {
                if (m_nameHash == 0)
                {
                    ProcessHashName();
                }
                return m_nameHash;
            }
        }

        public bool AutoStop
        {
            get { return m_autoStop; }
        }
        public bool PlayOnAwake
        {
            get { return m_playOnAwake; }
        }

        public Transform Transform
        {
            get
            {
                if (m_transform == null)
                    m_transform = transform;
                return m_transform;
            }
        }

        public virtual bool IsCullable
        {
            get { return true; }
        }
        public virtual bool IsALoop
        {
            // Without auto-stop an effect runs until it is stopped, so it counts as a loop;
            // subclasses narrow this rule.
            get { return !m_autoStop; }
        }
        public abstract bool IsPlaying
        {
            get;
        }

        public virtual void OnLinkWithObject(GDObject obj)
        {
            m_ownerObject = obj;
        }
        public virtual void Play()
        {
            // An inactive object or an effect that already reports playing starts no timer, so a
            // running deadline is kept. Example: m_autoStopTimer 1 at game time 10.0 gives a
            // deadline of 11.0.
            if (m_autoStop && gameObject.activeInHierarchy && !IsPlaying)
            {
                m_autoStopDeadline = GameTime.Time + m_autoStopTimer;
                GDModule.SubscribeToPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, WaitAndStop);
            }
        }
        public virtual void Stop()
        {
            // Unsubscribes only while the effect still reports playing; WaitAndStop unsubscribes
            // again after its own Stop.
            if (m_autoStop && IsPlaying)
            {
                GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, WaitAndStop);
            }
        }
        public virtual void Clear()
        {
            Stop();
        }

        public virtual void ResetFX()
        {
            Stop();
        }
        public virtual void Prewarm()
        {
        }

        public virtual void StaggeredUpdate()
        {
        }

        public virtual void SetAnimationParameter(GDAnimationParameter parameter)
        {
        }
        // Parameters
        public virtual void SetScale(float scale)
        {
            // Uniform scale on all three axes; 0 collapses the object.
            transform.localScale = Vector3.one * scale;
        }
        // FX event placeholder
        public virtual void Emit(int count)
        {
        }
        public virtual void Emit(ParticleSystem.EmitParams parameters, int count)
        {
        }

        public virtual void Awake()
        {
            enabled = true;
        }

        public void ProcessHashName()
        {
            m_nameHash = HashUtils.HashString(m_name);

            enabled = true;

            // The placeholder is detected by comparing hashes, not strings.
            if (m_nameHash == s_defaultNameHash)
            {
                // HACK: need to initialise this earlier, sort out pooling and FX allocation
                m_nameHash = HashUtils.HashString(gameObject.name);
                m_name = gameObject.name;
            }
        }

        public virtual void OnDestroy()
        {
            // Unsubscribes on every destroy, so a pending auto-stop timer cannot call into a
            // destroyed effect.
            GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, WaitAndStop);
        }

        public virtual void Start()
        {
            // Runs from Start, after every Awake in the subclass chain has finished.
            if (m_playOnAwake)
            {
                Play();
            }
        }

        private void WaitAndStop()
        {
            // Called on each pooled FXAutoStop tick until the deadline is reached.
            if (GameTime.Time >= m_autoStopDeadline)
            {
                Stop();
                GDModule.UnsubscribeFromPooledUpdates(GDModule.EPooledUpdates.FXAutoStop, WaitAndStop);
            }
        }
    }
}
