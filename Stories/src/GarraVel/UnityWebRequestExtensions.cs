using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel
{
    public static class UnityWebRequestExtensions
    {
        public static bool IsError(this UnityWebRequest request)
        {
			// Both network-level failures and HTTP error statuses are reported here.
			return request.isNetworkError || request.isHttpError;
		}
    }
}
