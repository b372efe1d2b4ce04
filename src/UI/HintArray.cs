using System;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A set of loading-screen hints (localisation keys). The lobby flags say which loads into a
    /// level show it (Fe: loads back to the front end); the mode flags say which game modes it is
    /// for, General any. History marks the hints already shown.
    /// </summary>
    [Serializable]
    public class HintArray
    {
        [SerializeField]
        private string[] m_hints = new string[0];

        [SerializeField]
        private bool m_fe;
        [SerializeField]
        private bool m_quickPlay;
        [SerializeField]
        private bool m_rankedPlay;
        [SerializeField]
        private bool m_specialEvent;
        [SerializeField]
        private bool m_skirmish;

        [SerializeField]
        private bool m_ctf;
        [SerializeField]
        private bool m_bomb;
        [SerializeField]
        private bool m_territory;
        [SerializeField]
        private bool m_race;
        [SerializeField]
        private bool m_elimination;
        [SerializeField]
        private bool m_deathmatch;
        [SerializeField]
        private bool m_general;

        [NonSerialized]
        private bool[] m_history;

        public string[] Hints { get { return m_hints; } }

        /// <summary>
        /// One flag per hint, true once shown; kept for the whole run, not saved.
        /// </summary>
        public bool[] History
        {
            get { return m_history; }
            set { m_history = value; }
        }

        public bool Fe { get { return m_fe; } }
        public bool QuickPlay { get { return m_quickPlay; } }
        public bool RankedPlay { get { return m_rankedPlay; } }
        public bool SpecialEvent { get { return m_specialEvent; } }
        public bool Skirmish { get { return m_skirmish; } }
        public bool Ctf { get { return m_ctf; } }
        public bool Bomb { get { return m_bomb; } }
        public bool Territory { get { return m_territory; } }
        public bool Race { get { return m_race; } }
        public bool Elimination { get { return m_elimination; } }
        public bool Deathmatch { get { return m_deathmatch; } }
        public bool General { get { return m_general; } }
    }
}
