/*
 * Three leaderboard requests, each building its parameter object, calling the Leaderboard service
 * and converting the reply. Every callback takes one of three outcomes: success with converted
 * details, "Bad Response" when conversion yields null, or the response text as the error when the
 * call fails. GetElite pages by start rank and count, GetFriends looks up the given platform ids,
 * and GetEliteRank sends only the session token and expects a UserRank.
 */
using UnityEngine;

using OnlineServices;
using OnlineServices.Contracts;
using System.Collections.Generic;

namespace OnlineServices
{
    public static class Leaderboard
	{	
		/// <summary>
		/// In all three delegates the error is null on success and the details are null on failure.
		/// </summary>
		public delegate void OnGetEliteResult(bool success, string error, LeaderboardEntries details);
		public delegate void OnGetFriendsResult(bool success, string error, LeaderboardEntries details);
		public delegate void OnGetRankResult(bool success, string error, UserRank details);

		/// <summary>
		/// startRank and numResults are passed to the service unchanged; no range check happens
		/// here.
		/// </summary>
		public static void GetElite(string sessionToken, int startRank, int numResults, OnGetEliteResult onReceiveDelegate)
		{
			GetEliteParams parameters = new GetEliteParams();
			parameters.SessionToken = sessionToken;
			parameters.StartRank = startRank;
			parameters.NumResults = numResults;

            ServiceCaller.CallServiceMethod(ServiceType.Leaderboard, "GetElite", parameters, (success, response) =>
			{
				if (success == true)
				{
                    // A null from ConvertResponse means the body did not fit LeaderboardEntries,
                    // so it is reported as a failure even though the call succeeded.
                    LeaderboardEntries leaderboardDetails = ServiceCaller.ConvertResponse<LeaderboardEntries>(response);

                    if (leaderboardDetails != null)
                    {
                        onReceiveDelegate(true, null, leaderboardDetails);
                    }
                    else
                    {
                        onReceiveDelegate(false, "Bad Response", null);
                    }
				}
				else
				{
					onReceiveDelegate(false, response, null);
				}
			}, 15);
		}

		public static void GetFriends(string sessionToken, List<string> platformIds, OnGetFriendsResult onReceiveDelegate)
		{
			// Each id is wrapped in a PlatformIdEntry to fit the request contract. An empty list
			// sends no entries, while a null list throws at Count before any request is made.
			List<PlatformIdEntry> friends = new List<PlatformIdEntry>();

			int count = platformIds.Count;
						
			for (int i = 0; i < count; i++)
			{
                friends.Add(new PlatformIdEntry() { PlatformId = platformIds[i] });
			}

			GetFriendsParams parameters = new GetFriendsParams();
            parameters.SessionToken = sessionToken;
			parameters.PlatformIds = friends;
			// The request asks for at most 100 entries, however many ids are passed.
			parameters.MaxEntries = 100;

            ServiceCaller.CallServiceMethod(ServiceType.Leaderboard, "GetFriends", parameters, (success, response) =>
            {
                if (success == true)
                {
                    LeaderboardEntries leaderboardDetails = ServiceCaller.ConvertResponse<LeaderboardEntries>(response);

                    if (leaderboardDetails != null)
                    {
                        onReceiveDelegate(true, null, leaderboardDetails);
                    }
                    else
					{
						onReceiveDelegate(false, "Bad Response", null);
					}
				}
				else
				{
					onReceiveDelegate(false, response, null);
				}
			}, 15);
		}
    
        public static void GetEliteRank(string sessionToken, OnGetRankResult onReceiveDelegate)
        {
            GetEliteRankParams parameters = new GetEliteRankParams();
            parameters.SessionToken = sessionToken;

            // Same outcome handling as GetElite, but converting to UserRank.
            ServiceCaller.CallServiceMethod(ServiceType.Leaderboard, "GetEliteRank", parameters, (success, response) =>
            {
                if (success == true)
                {
                    UserRank rankDetails = ServiceCaller.ConvertResponse<UserRank>(response);

                    if (rankDetails != null)
                    {
                        onReceiveDelegate(true, null, rankDetails);
                    }
                    else
                    {
                        onReceiveDelegate(false, "Bad Response", null);
                    }
                }
                else
                {
                    onReceiveDelegate(false, response, null);
                }
            }, 15);
        }
    }
}
