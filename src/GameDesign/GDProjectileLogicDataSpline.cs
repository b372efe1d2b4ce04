using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A projectile that follows a curve through the points, given in the shot's frame (z along
    /// the shot's direction, y up), at the speed it is fired at; it expires at the curve's end.
    /// </summary>
    [System.Serializable]
    public class GDProjectileLogicDataSpline : GDProjectileLogicDataBase
    {
        [Tooltip("The points the projectile passes after the muzzle, relative to it: x right, y up, z along the shot")]
        [SerializeField]
        private Vector3[] m_points = new Vector3[] { new Vector3(0.0f, 0.0f, 50.0f) };

        public GDProjectileLogicDataSpline()
        {
        }

        public Vector3[] Points { get { return m_points; } }

        public override GDProjectileLogic CreateProjectileLogic(GDObject owner, GDProjectileGameplayData gameplayData, IGDProjectileEventReceiver eventReceiver)
        {
            return new GDProjectileLogicSpline(owner, gameplayData, this, eventReceiver);
        }
    }
}
