using System.Collections.Generic;
using GameDesign;

namespace Gameplay
{
    /// <summary>
    /// A round of elimination being played. Each machine notes the entrants whose vehicles are
    /// wrecked, in order, and awards the round's points once at most one vehicle is left. The host
    /// brings overtime when the play time of all rounds reaches the mode's limit, then finishes the
    /// match when an entrant has won or overtime is on, else starts the next round.
    /// </summary>
    public class LevelFlowStateEliminationPlaying : LevelFlowState
    {
        private readonly LevelFlowElimination m_eliminationFlow;
        private readonly List<GDEntrantObject> m_eliminated = new List<GDEntrantObject>();
        private LevelEndConditionEliminationTime m_endCondition;
        private double m_cumulativeStateTime;
        private bool m_roundOver;

        public LevelFlowStateEliminationPlaying(LevelFlowElimination levelFlow) : base(levelFlow)
        {
            m_eliminationFlow = levelFlow;
        }

        /// <summary>
        /// The time played in the rounds before this one.
        /// </summary>
        public double CumulativeStateTime { get { return m_cumulativeStateTime; } }

        public void ResetCumulativeStateTime()
        {
            m_cumulativeStateTime = 0.0;
        }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            m_eliminated.Clear();
            m_roundOver = false;
            GameModeEliminationProperties properties = m_eliminationFlow.EliminationProperties;
            m_endCondition = new LevelEndConditionEliminationTime(properties.TimeLimit, this);
            Execute(properties.OnStartPlayingActions, null);
        }

        public override void OnUpdate()
        {
            List<GDEntrantObject> inPlay = TrackEliminations();
            if (!m_roundOver && m_eliminated.Count > 0 && inPlay.Count <= 1)
            {
                m_roundOver = true;
                m_eliminationFlow.AwardRoundPoints(m_eliminated, inPlay);
                if (inPlay.Count == 1)
                {
                    Execute(m_eliminationFlow.EliminationProperties.EventActions.OnRoundWonActions, inPlay[0].Vehicle);
                }
            }
            if (!IsHost)
            {
                return;
            }
            if (!m_levelFlow.OvertimeActive && m_endCondition.CheckRaceEndCondition())
            {
                m_levelFlow.ActivateOvertime();
            }
            if (m_roundOver)
            {
                if (m_eliminationFlow.HasWinner() || m_levelFlow.OvertimeActive)
                {
                    m_levelFlow.RequestStateChange(ELevelFlowState.Finishing);
                }
                else
                {
                    NetworkUtils.Writer nextRound = m_levelFlow.StartStateChangeData();
                    nextRound.Write(m_eliminationFlow.CurrentRoundNumber + 1);
                    m_levelFlow.RequestStateChange(ELevelFlowState.Starting, nextRound);
                }
            }
        }

        public override void OnLeave()
        {
            m_cumulativeStateTime += m_levelFlow.CurrentStateTime;
        }

        /// <summary>
        /// Notes the entrants newly wrecked (running the mode's eliminated actions on their
        /// vehicles) and gives those still in play.
        /// </summary>
        private List<GDEntrantObject> TrackEliminations()
        {
            List<GDEntrantObject> inPlay = new List<GDEntrantObject>();
            EntrantSystem entrants = EntrantSystem.Instance();
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                GDEntrantObject entrant = entrants.GetEntrant(i);
                GDVehicleObject vehicle = entrant.Vehicle;
                if (vehicle == null || !vehicle.IsDestroyed)
                {
                    inPlay.Add(entrant);
                }
                else if (!m_eliminated.Contains(entrant))
                {
                    m_eliminated.Add(entrant);
                    GameModeEliminationProperties.EventTriggers events = m_eliminationFlow.EliminationProperties.EventActions;
                    Execute(vehicle.VehicleAI.IsAIControlled ? events.AiEliminatedActions : events.PlayerEliminatedActions, vehicle);
                }
            }
            return inPlay;
        }

        private static void Execute(GDActionArray actions, GDObject target)
        {
            if (actions != null)
            {
                GDContext context = target != null ? target.Context : new GDContext();
                actions.Execute(ref context);
            }
        }
    }
}
