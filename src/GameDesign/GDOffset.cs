namespace GameDesign
{
    using UnityEngine;
    using Engine;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    [DebugLogOptions(0xEEFF79, typeof(GDOffset), ShowLog = DebugEntryManager.ShowLogMode.On, ShowPropertyLayout = true)]
    [GameAsset(8, Category = "GameDesignOffset", PrefixWithType = true, RemovePrefix = "GDOffset")]
    public class GDOffset : GDElement
    {
        public Vector3 GetOffsetPosition(Vector3 originalPosition, ref GDContext context, out bool isValid)
        {
            Vector3 offset = m_direction.GetDirection(ref context, out isValid);
            if (isValid)
            {
                return (originalPosition) + (offset * m_distance);
            }
            else
            {
                return originalPosition;
            }
        }

        [SerializeField]
        private GDDirection m_direction;

        [SerializeField]
        private float m_distance;
    }
}
