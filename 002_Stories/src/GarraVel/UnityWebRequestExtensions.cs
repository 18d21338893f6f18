using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel
{
    public static class UnityWebRequestExtensions
    {
        public static bool IsError(this UnityWebRequest request)
        {
			// Only network-level failures are reported here; an HTTP error status is not checked.
			return request.isNetworkError;
		}
    }
}
