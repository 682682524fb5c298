// Stands in for the ironSource ads SDK (IronSource, IronSourceEvents, ..., namespace IronSourceJSON): no rewarded video is ever available; a show request answers the show-failed event ("no ads to show") on the next frame.
using System;

public class IronSource
{
	public static readonly IronSource Agent = new IronSource();

	public void init(string appKey, string adUnit) { }
	public bool isRewardedVideoAvailable() { return false; }
	public void shouldTrackNetworkState(bool track) { }
	public void validateIntegration() { }
	public void onApplicationPause(bool isPaused) { }

	public void showRewardedVideo()
	{
		StandInFrame.Later(() => IronSourceEvents.ShowFailed(new IronSourceError(509)));
	}
}

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO = "rewardedvideo";
}

public class IronSourcePlacement { }

public class IronSourceError
{
	int code;

	public IronSourceError(int errorCode)
	{
		code = errorCode;
	}

	public int getErrorCode()
	{
		return code;
	}
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static void ShowFailed(IronSourceError error)
	{
		if (onRewardedVideoAdShowFailedEvent != null)
			onRewardedVideoAdShowFailedEvent(error);
	}
}

namespace IronSourceJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return Facebook.MiniJSON.Json.Deserialize(json);
		}
	}
}
