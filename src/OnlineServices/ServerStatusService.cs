/*
 * Fetches the server-status XML and converts it to an OnlineServiceStatus, and fetches a
 * plain-text redirect file from the CDN. Both methods report through a completion delegate as a
 * success flag, an error string and a payload.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using RestSharp;
using RestSharp.Deserializers;

namespace OnlineServices
{
	public static class ServerStatusService
	{
		public delegate void OnGetServerStatusDelegate(bool success, string error, OnlineServiceStatus details);

		public static void GetServerStatus(OnGetServerStatusDelegate onCompletionDelegate)
		{
			ServiceCaller.CallServiceMethodUsingGet(ServiceType.ServerStatus, "ServerStatus.xml", (bool success, string response) =>
			{
				if (success)
				{
					try
					{
						// A null conversion result and a thrown exception both end as failure, so
						// each path invokes the delegate exactly once.
						OnlineServiceStatus status = ServiceCaller.ConvertResponse<OnlineServiceStatus>(response);
						if (status != null) {
							onCompletionDelegate(true, null, status);
						}
						else {
							onCompletionDelegate(false, "Bad Response", null);
						}
					}
					catch (Exception e)
					{
						onCompletionDelegate(false, e.Message, null);
					}
				}
				else
				{
					// On a failed call, the response text becomes the error message.
					onCompletionDelegate(false, response, null);
				}
			});
		}

		public delegate void OnGetCDNEnvironmentFileDelegate(bool success, string error, string environment);

		public static void GetCDNEnvironmentFile(OnGetCDNEnvironmentFileDelegate onCompletionDelegate) {
			ServiceCaller.GetCDNFile("redirect_steam_submission2.txt", (bool success, string response) => {
				if (success)
				{
					// Redirect response is not in XML format, so no need to convert it.
			 		onCompletionDelegate(true, null, response);
				}
				else
				{
					// As with the status call, the failed response is forwarded as the error.
					onCompletionDelegate(false, response, null);
				}
			});
		}
	}
}
