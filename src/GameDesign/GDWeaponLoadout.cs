using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The weapon entries of the game-design object it sits beside; the object gets a weapon from
    /// each when it starts (once every part of it has woken: model nodes take their names then).
    /// </summary>
    [RequireComponent(typeof(GDObject))]
    public class GDWeaponLoadout : MonoBehaviour
    {
        [SerializeField]
        private GDWeaponEntryArray m_weapons = new GDWeaponEntryArray(0);

        public GDWeaponEntryArray Weapons { get { return m_weapons; } }

        void Start()
        {
            GDObject obj = GetComponent<GDObject>();
            for (int i = 0; i < m_weapons.Length; ++i)
            {
                obj.AddWeapon(m_weapons[i]);
            }
        }
    }
}
