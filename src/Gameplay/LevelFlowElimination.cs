using System.Collections.Generic;
using Engine;
using GameDesign;

namespace Gameplay
{
    /// <summary>
    /// The level flow of elimination, played in rounds: each round counts down and plays until at
    /// most one vehicle is left in play; the round's places earn points (the mode's increments for
    /// the number of entrants). The match finishes after the round in which an entrant reaches the
    /// target points, or after the round being played when the time limit brought overtime. All
    /// entrants share one camera that frames every vehicle.
    /// </summary>
    public class LevelFlowElimination : LevelFlow
    {
        private readonly Dictionary<GDEntrantObject, int> m_points = new Dictionary<GDEntrantObject, int>();
        private int m_roundNumber;
        private CameraLogicEliminationPlaying m_sharedCamera;

        public LevelFlowElimination(LevelFlowSystem system) : base(system)
        {
        }

        /// <summary>
        /// The round being played, from 1; 0 before the first.
        /// </summary>
        public int CurrentRoundNumber { get { return m_roundNumber; } }

        public GameModeEliminationProperties EliminationProperties { get { return m_gameModeProperties as GameModeEliminationProperties; } }

        public override PlayerFlow CreatePlayerFlow(GDPlayerFlowComponent component)
        {
            return new PlayerFlowElimination(component);
        }

        public override int GetEntrantPoints(GDEntrantObject entrant)
        {
            int points;
            return entrant != null && m_points.TryGetValue(entrant, out points) ? points : 0;
        }

        public override int GetEntrantRank(GDEntrantObject entrant)
        {
            return GetLocalEntrantRank(entrant);
        }

        /// <summary>
        /// 0 for the leader: the entrants with more points, or as many and met earlier, come
        /// before.
        /// </summary>
        public int GetLocalEntrantRank(GDEntrantObject entrant)
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            int points = GetEntrantPoints(entrant);
            int index = IndexOf(entrant);
            int rank = 0;
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                int otherPoints = GetEntrantPoints(entrants.GetEntrant(i));
                if (i != index && (otherPoints > points || (otherPoints == points && i < index)))
                {
                    ++rank;
                }
            }
            return rank;
        }

        /// <summary>
        /// The vehicle of the best-ranked entrant that is still in play; null when none is.
        /// </summary>
        public GDVehicleObject GetLeadingVehicleInPlay()
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            GDVehicleObject leader = null;
            int leaderRank = int.MaxValue;
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                GDEntrantObject entrant = entrants.GetEntrant(i);
                GDVehicleObject vehicle = entrant.Vehicle;
                int rank = GetLocalEntrantRank(entrant);
                if (vehicle != null && vehicle.IsValid && !vehicle.IsDestroyed && rank < leaderRank)
                {
                    leader = vehicle;
                    leaderRank = rank;
                }
            }
            return leader;
        }

        /// <summary>
        /// The round's places, first out first: each entrant gets the increment of its place, the
        /// entrant left in play the last. Modes without increments for that many entrants give
        /// none.
        /// </summary>
        public void AwardRoundPoints(List<GDEntrantObject> eliminated, List<GDEntrantObject> inPlay)
        {
            int entrantCount = eliminated.Count + inPlay.Count;
            int[] increments = GetPointsIncrements(entrantCount);
            if (increments == null)
            {
                return;
            }
            for (int place = 0; place < eliminated.Count; ++place)
            {
                AddPoints(eliminated[place], increments[place]);
            }
            for (int i = 0; i < inPlay.Count; ++i)
            {
                AddPoints(inPlay[i], increments[entrantCount - 1]);
            }
        }

        /// <summary>
        /// True once an entrant has the points the mode asks for with this many entrants.
        /// </summary>
        public bool HasWinner()
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            int count = entrants.GetEntrantCount();
            List<int> targets = EliminationProperties.TargetPointsPerEntrantCount;
            if (count < 1 || count > targets.Count || targets[count - 1] <= 0)
            {
                return false;
            }
            for (int i = 0; i < count; ++i)
            {
                if (GetEntrantPoints(entrants.GetEntrant(i)) >= targets[count - 1])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A new round starts: wrecked vehicles come back where the leading vehicle in play is.
        /// </summary>
        public void StartRound(int roundNumber)
        {
            m_roundNumber = roundNumber;
            GDVehicleObject leader = GetLeadingVehicleInPlay();
            EntrantSystem entrants = EntrantSystem.Instance();
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                GDVehicleObject vehicle = entrants.GetEntrant(i).Vehicle;
                if (vehicle != null && vehicle.IsDestroyed)
                {
                    GDContext context = vehicle.Context;
                    if (leader != null)
                    {
                        vehicle.ResetToTransform(new GenericTransform(leader.CachedPosition, leader.CachedRotation, UnityEngine.Vector3.one), ref context);
                    }
                    vehicle.SetStatus(GDObjectStatus.Active, ref context);
                }
            }
        }

        /// <summary>
        /// A restart plays the match again from the first round, without points.
        /// </summary>
        public override void Restart()
        {
            base.Restart();
            m_points.Clear();
            m_roundNumber = 0;
            ((LevelFlowStateEliminationPlaying)GetState(ELevelFlowState.Playing)).ResetCumulativeStateTime();
        }

        protected override void RegisterLevelFlowStates()
        {
            LevelFlowProperties properties = GameAssetSystem.GetAsset<LevelFlowProperties>();
            RegisterState(ELevelFlowState.Init, new LevelFlowStateCommonInit(this));
            RegisterState(ELevelFlowState.VehicleSelection, new LevelFlowStateCommonVehicleSelection(this));
            RegisterState(ELevelFlowState.Intro, new LevelFlowStateCommonIntro(this, properties.IntroSequence));
            RegisterState(ELevelFlowState.Starting, new LevelFlowStateEliminationStarting(this, properties.CountdownDuration));
            RegisterState(ELevelFlowState.Playing, new LevelFlowStateEliminationPlaying(this));
            RegisterState(ELevelFlowState.Finishing, new LevelFlowStateCommonFinishing(this, properties.FinishingDuration));
            RegisterState(ELevelFlowState.Outro, new LevelFlowStateCommonOutro(this, properties.OutroDuration));
        }

        protected override void InitialiseCameras()
        {
            base.InitialiseCameras();
            m_sharedCamera = CameraManager.Instance().CreateCameraLogic<CameraLogicEliminationPlaying>();
        }

        protected override void DestroyCameras()
        {
            CameraManager.Instance().DestroyCameraLogic(m_sharedCamera);
            m_sharedCamera = null;
            base.DestroyCameras();
        }

        protected override CameraLogic SelectMainPlayingCamera()
        {
            return m_sharedCamera;
        }

        private int[] GetPointsIncrements(int entrantCount)
        {
            GameModeEliminationProperties properties = EliminationProperties;
            switch (entrantCount)
            {
                case 6: return properties.SixPlayerPointsIncrements;
                case 5: return properties.FivePlayerPointsIncrements;
                case 4: return properties.FourPlayerPointsIncrements;
                case 3: return properties.ThreePlayerPointsIncrements;
                case 2: return properties.TwoPlayerPointsIncrements;
                default: return null;
            }
        }

        private void AddPoints(GDEntrantObject entrant, int points)
        {
            m_points[entrant] = GetEntrantPoints(entrant) + points;
        }

        private static int IndexOf(GDEntrantObject entrant)
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                if (entrants.GetEntrant(i) == entrant)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
