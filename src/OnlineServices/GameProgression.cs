/*
 * Wraps the game progression service's AddPoints call and reports back through one delegate with a
 * success flag, error text and details. A failed call passes the service's response text as the
 * error. A successful call whose body fails to convert reports "Bad Response" instead. The call is
 * made with a timeout value of 15.
 */
using UnityEngine;

using OnlineServices;
using OnlineServices.Contracts;


namespace OnlineServices
{
    public static class GameProgression
	{	
		public delegate void OnGetPointsResult(bool success, string error, AddPointsResult details);
		
		public static void AddPoints(AddPointsParams addPointsParameters, OnGetPointsResult onReceiveDelegate)
		{
            ServiceCaller.CallServiceMethod(ServiceType.GameProgression, "AddPoints", addPointsParameters, (success, response) =>
			{
				if (success == true)
				{
                    AddPointsResult pointsDetails = ServiceCaller.ConvertResponse<AddPointsResult>(response);

                    if (pointsDetails != null)
                    {
                        onReceiveDelegate(true, null, pointsDetails);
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
