using System.Collections.Generic;
using Engine;
using Engine.UI;
using OnlineServices;
using OnlineServices.Contracts;

namespace UI
{
    /// <summary>
    /// The rankings page, reached from Home when online: the lead player's own rank and points and
    /// the top of the elite leaderboard, as the leaderboard service answers them on each open.
    /// </summary>
    public class MP_Rankings_Your_Rank : MenuPage
    {
        [ShowInUiEditor]
        public UiText m_rank;

        [ShowInUiEditor]
        public UiText m_points;

        /// <summary>
        /// One row per player of the elite page, from rank 1 down; the rows left over are hidden.
        /// </summary>
        [ShowInUiEditor]
        public UITextArray m_eliteRows = new UITextArray(0);

        public static readonly int c_pageId = HashUtils.HashString("MP_Rankings_Your_Rank");
        public override int GetPageId()
        {
            return c_pageId;
        }

        /// <summary>
        /// Clears what an earlier open showed and asks for the lead's rank and the elite page.
        /// </summary>
        public override void Open(UiPage originatorPage)
        {
            base.Open(originatorPage);
            m_rank.SetTranslation(string.Empty);
            m_points.SetTranslation(string.Empty);
            ShowElite(new List<LeaderboardEntry>());
            Leaderboard.GetEliteRank(Account.SessionToken, OnRankReceived);
            Leaderboard.GetElite(Account.SessionToken, 1, m_eliteRows.Length, OnEliteReceived);
        }

        private void OnRankReceived(bool success, string error, UserRank details)
        {
            if (success)
            {
                m_rank.SetTranslation(details.Rank.ToString());
                m_points.SetTranslation(details.Points.ToString());
            }
        }

        private void OnEliteReceived(bool success, string error, LeaderboardEntries details)
        {
            if (success)
            {
                ShowElite(details.Entries);
            }
        }

        /// <summary>
        /// Row i shows entry i: its rank, platform id and points.
        /// </summary>
        private void ShowElite(List<LeaderboardEntry> entries)
        {
            for (int i = 0; i < m_eliteRows.Length; ++i)
            {
                bool used = i < entries.Count;
                m_eliteRows[i]._SetActive(used);
                if (used)
                {
                    m_eliteRows[i].SetTranslation(entries[i].Rank + "  " + entries[i].PlatformId + "  " + entries[i].Points);
                }
            }
        }
    }
}
