// Stands in for Unity Ads (namespace UnityEngine.Advertisements): the ad service that offers the rewarded video.
// No video is ever ready, unless a test's own call to Advertisement.MakeVideoReady(outcome) readies one and
// says how it will end, or the setting PLUMBER_AD_VIDEO (Finished, Skipped or Failed) readies one each time
// the game asks, ending so; Show plays the video (prints it) and hands its outcome to ShowOptions.resultCallback.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool videoReady;
		static ShowResult videoOutcome;

		// What the service received: one "zone result" line per Show.
		public static readonly List<string> shows = new List<string>();

		// The game runs on a device where the service is available.
		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode = false)
		{
			Debug.Log("[ads] initialized with game id " + appId + (testMode ? " (test mode)" : ""));
		}

		public static bool isReady(string zoneId = null)
		{
			return videoReady || VideoFromSetting(out _);
		}

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			ShowResult result;
			if (videoReady || VideoFromSetting(out videoOutcome))
			{
				videoReady = false;
				result = videoOutcome;
				Debug.Log("[ads] video of zone " + zoneId + " plays" + (options != null && options.pause ? " (game paused)" : "") + ": " + result);
			}
			else
			{
				result = ShowResult.Failed;
				Debug.Log("[ads] no video ready for zone " + zoneId + ": " + result);
			}
			shows.Add(zoneId + " " + result);
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(result);
			}
		}

		static bool VideoFromSetting(out ShowResult outcome)
		{
			return Enum.TryParse(Environment.GetEnvironmentVariable("PLUMBER_AD_VIDEO"), out outcome);
		}

		// For tests only: one video becomes ready; shown, it ends with outcome.
		public static void MakeVideoReady(ShowResult outcome)
		{
			videoReady = true;
			videoOutcome = outcome;
		}
	}
}
