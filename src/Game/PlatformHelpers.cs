using System;

namespace Game
{
	class PlatformHelpers
	{
		////////////////////////////////////////////////////////////////////////////////
		// PS4 stuff

		private const string c_PS4ClientID			= "PS4_CLIENT_ID_PLACEHOLDER";
		private const string c_PS4ClientIDRacenet	= "PS4_RACENET_CLIENT_ID_PLACEHOLDER";

		////////////////////////////////////////////////////////////////////////////////

		public static OnlineServices.Contracts.AccountPlatformType GetPlatformType()
		{
            // Always reports Steam as the account platform.
            return OnlineServices.Contracts.AccountPlatformType.Steam;
		}

		// Called to retrieve the ID from the platform to validate, this id can then be used for other platform specific services.
		public static void GetPlatformToken(Action<string> callback)
		{
            // The "^^^^true" suffix is appended to the Steam auth token before it reaches the
            // callback.
            callback(Steam.SteamModule.GetAuthToken() + "^^^^true");
		}

		public static void GetPlatformTokenForEgonet(Action<Byte[]> callback)
		{
            // The callback gets the bytes of the Steam encrypted app ticket.
            Steam.SteamModule.GetEncryptedAppTicket(callback);
        }

		public static string GetLoggedInUserName()
		{
            return Steam.SteamModule.GetLoggedInUserName();
        }
	}
}
