/*
 * Holds the score target and time limit shared by the battle-style modes. Their defaults of 10 and
 * 60 apply only to new instances, since serialized values replace them.
 */
using UnityEngine;
using Engine;
using GameDesign;
using System;

namespace Gameplay
{
    [Serializable]
	public class BattleModeProperties : GameModeProperties
    {
        [SerializeField, Tooltip("The score required for victory")]
        protected int     						m_targetScore							=	10;
        [SerializeField, Tooltip("The score required for victory")]
        protected int     						m_timeLimit								=	60;


        /// <summary>
        /// Both getters return the stored values as they are, with no clamping or validation.
        /// </summary>
        public int TargetScore          { get { return m_targetScore;               } }
        public int TimeLimit 			{ get { return m_timeLimit;                 } }
    }
}
