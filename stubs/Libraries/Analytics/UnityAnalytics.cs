// Stand-in for Unity's cloud analytics (UnityEngine.Cloud.Analytics), which is not reached here:
// UnityAnalytics keeps the app id it was started with and the custom events sent after that.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized
	}

	public static class UnityAnalytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>> ();

		public static string AppId { get; private set; }

		public static AnalyticsResult StartSDK (string appId)
		{
			AppId = appId;
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData)
		{
			if (AppId == null)
				return AnalyticsResult.NotInitialized;
			Events.Add (new KeyValuePair<string, IDictionary<string, object>> (customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
