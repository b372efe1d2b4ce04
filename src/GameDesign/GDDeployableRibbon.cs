/*
 * Extends the deployable asset with settings for a ribbon-shaped wall: how long it stays attached,
 * segment count and length, spawn offset, collision height and width, a nested render block and
 * actions run on detachment. DeployableRibbonRender is a serializable block of visual settings. It
 * holds friendly and enemy colour-blind materials for the wall, top and bottom, its own segment
 * count and length, and profile sizes. It also holds front and back fade lengths and curves, a
 * tile length and frame animation values. The file holds data only, read through getters.
 */
using UnityEngine;
using System;
using Engine;

namespace GameDesign
{
    public class GDDeployableRibbon : GDDeployable
    {
        [SerializeField]
        private float m_attachedDuration = 3.0f;
        /// <summary>
        /// Defaults of 20 segments of 5 units span 100 units in total.
        /// </summary>
        [SerializeField]
        private int m_maxSegmentCount = 20;
        [SerializeField]
        private float m_segmentLength = 5.0f;
        [SerializeField]
        private Vector3 m_spawnOffset = Vector3.zero;
        /// <summary>
        /// Physics height and width default to 5 and 0.1, separate from the render block's height
        /// of 5 and widths of 0.5 and 1.0.
        /// </summary>
        [SerializeField]
        private float m_physicsHeight = 5.0f;
        [SerializeField]
        private float m_physicsWidth = 0.1f;

        /// <summary>
        /// Has its own segment count and length, 40 by 5 by default for 200 units; nothing here
        /// keeps it equal to the 20 segments above.
        /// </summary>
        [SerializeField]
        private DeployableRibbonRender m_ribbonRenderData = new DeployableRibbonRender();

        /// <summary>
        /// Created inline so a new asset starts with an empty action array.
        /// </summary>
        [SerializeField]
        private GDActionArray m_onRibbonDetached = new GDActionArray();

        public float AttachedDuration
        {
            get
            {
                return m_attachedDuration;
            }
        }
        public int MaxSegmentCount
        {
            get
            {
                return m_maxSegmentCount;
            }
        }
        public float SegmentLength
        {
            get
            {
                return m_segmentLength;
            }
        }
        public Vector3 SpawnOffset
        {
            get
            {
                return m_spawnOffset;
            }
        }
        public float PhysicsHeight
        {
            get
            {
                return m_physicsHeight;
            }
        }
        public float PhysicsWidth
        {
            get
            {
                return m_physicsWidth;
            }
        }
        public DeployableRibbonRender RibbonRenderData
        {
            get
            {
                return m_ribbonRenderData;
            }
        }
        public GDActionArray OnRibbonDetached
        {
            get
            {
                return m_onRibbonDetached;
            }
        }
    }

    /// <summary>
    /// Serializable lets Unity store this block inline inside the owning ribbon asset.
    /// </summary>
    [Serializable]
    public class DeployableRibbonRender
    {
        /// <summary>
        /// Each face has one friendly and one enemy material; all six start as fresh
        /// GDColourBlindMaterial objects.
        /// </summary>
        [SerializeField]
        private GDColourBlindMaterial m_wallMaterialFriendly = new GDColourBlindMaterial();
        [SerializeField]
        private GDColourBlindMaterial m_wallMaterialEnemy = new GDColourBlindMaterial();
        [SerializeField]
        private GDColourBlindMaterial m_topMaterialFriendly = new GDColourBlindMaterial();
        [SerializeField]
        private GDColourBlindMaterial m_topMaterialEnemy = new GDColourBlindMaterial();
        [SerializeField]
        private GDColourBlindMaterial m_bottomMaterialFriendly = new GDColourBlindMaterial();
        [SerializeField]
        private GDColourBlindMaterial m_bottomMaterialEnemy = new GDColourBlindMaterial();
        [SerializeField]
        private int m_maxSegmentCount = 40;
        [SerializeField]
        private float m_segmentLength = 5.0f;
        [SerializeField]
        private float m_height = 5.0f;
        /// <summary>
        /// The default top width of 0.5 against a bottom width of 1.0 gives a profile that narrows
        /// toward the top.
        /// </summary>
        [SerializeField]
        private float m_topWidth = 0.5f;
        [SerializeField]
        private float m_bottomWidth = 1.0f;
        [SerializeField]
        private float m_backFadeLength = 10.0f;
        /// <summary>
        /// EaseInOut(0, 0, 1, 1) rises smoothly from 0 to 1 over the normalized range 0 to 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_backFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField]
        private float m_frontFadeLength = 10.0f;
        /// <summary>
        /// EaseInOut(0, 1, 1, 0) falls smoothly from 1 to 0, the opposite of the back curve.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_frontFadeCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        /// <summary>
        /// Starts with the same falling shape as the front fade curve, but is a separate curve that
        /// can be edited on its own.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_fadeCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        /// <summary>
        /// The default of 20 equals four default segment lengths of 5.
        /// </summary>
        [SerializeField]
        private float m_tileLength = 20.0f;
        /// <summary>
        /// Frame count and duration default to 1 and 1.0; nothing in this class checks them for
        /// zero.
        /// </summary>
        [SerializeField]
        private int m_animationFrames = 1;
        [SerializeField]
        private float m_animationDuration = 1.0f;

        public GDColourBlindMaterial WallMaterialFriendly
        {
            get {
                return m_wallMaterialFriendly;
            }
        }
        public GDColourBlindMaterial WallMaterialEnemy
        {
            get
            {
                return m_wallMaterialEnemy;
            }
        }
        public GDColourBlindMaterial TopMaterialFriendly
        {
            get {
                return m_topMaterialFriendly;
            }
        }
        public GDColourBlindMaterial TopMaterialEnemy
        {
            get
            {
                return m_topMaterialEnemy;
            }
        }
        public GDColourBlindMaterial BottomMaterialFriendly
        {
            get {
                return m_bottomMaterialFriendly;
            }
        }
        public GDColourBlindMaterial BottomMaterialEnemy
        {
            get
            {
                return m_bottomMaterialEnemy;
            }
        }
        public int MaxSegmentCount
        {
            get
            {
                return m_maxSegmentCount;
            }
        }
        public float SegmentLength
        {
            get
            {
                return m_segmentLength;
            }
        }
        public float Height
        {
            get
            {
                return m_height;
            }
        }
        public float TopWidth
        {
            get
            {
                return m_topWidth;
            }
        }
        public float BottomWidth
        {
            get
            {
                return m_bottomWidth;
            }
        }
        public float BackFadeLength
        {
            get
            {
                return m_backFadeLength;
            }
        }
        public AnimationCurve BackFadeCurve
        {
            get
            {
                return m_backFadeCurve;
            }
        }
        public float FrontFadeLength
        {
            get
            {
                return m_frontFadeLength;
            }
        }
        public AnimationCurve FrontFadeCurve
        {
            get
            {
                return m_frontFadeCurve;
            }
        }
        public AnimationCurve FadeCurve
        {
            get
            {
                return m_fadeCurve;
            }
        }
        public float TileLength
        {
            get
            {
                return m_tileLength;
            }
        }
        public int AnimationFrames
        {
            get
            {
                return m_animationFrames;
            }
        }
        public float AnimationDuration
        {
            get
            {
                return m_animationDuration;
            }
        }
    }
}
