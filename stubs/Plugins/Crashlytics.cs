// Stand-in for the Fabric Crashlytics crash-reporting SDK (Fabric.Crashlytics): calls are written to the log.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier)
        {
            Debug.Log("[Crashlytics] user identifier: " + identifier);
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Debug.Log("[Crashlytics] custom exception " + name + ": " + reason + "\n" + stackTraceString);
        }
    }
}
