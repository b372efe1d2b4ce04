namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterVehicleByTeam : GDObjectFilter
    {
        [SerializeField]
        private TeamManager.TeamID m_teamFilter;

        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            GDVehicleObject vehicle = testObj as GDVehicleObject;

            return vehicle != null && vehicle.Team.ID == m_teamFilter;
        }
    }
}
