// Stand-in for the Adjust SDK (not its code): accepts and drops events and session parameters; there is
// no attribution, so no adid.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string EventToken { get; }
        public AdjustEvent(string eventToken) { EventToken = eventToken; }
        public void addCallbackParameter(string key, string value) { }
        public void setRevenue(double amount, string currency) { }
        public void setTransactionId(string transactionId) { }
    }

    public static class Adjust
    {
        public static void addSessionCallbackParameter(string key, string value) { }
        public static void trackEvent(AdjustEvent adjustEvent) { UnityEngine.Debug.Log("[Adjust stand-in] dropped event " + adjustEvent.EventToken); }
        public static string getAdid() => "";
    }
}
