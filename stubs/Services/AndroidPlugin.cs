// Stands in for the publisher's native Android plugin (namespace AndroidPlugin): its Google Play Games part
// (GameServices: sign-in, AppState cloud save, achievements, leaderboards) and its Zalrivia part (banners,
// analytics, share, more-games pages, app of the day), with Plugin.setEventHandler for the game's handler.
// Play Games is local: one player whose sign-in, cloud slots, achievements and best scores are kept in a JSON
// file (env PLUMBER_PLAYGAMES, default <temp dir>/plumber2_playgames.json), see PlayGamesAccount.
// The plugin's answers reach the handler on a later frame, delivered from the Update of a hidden
// DontDestroyOnLoad object, the way UnitySendMessage messages arrive in Unity.
// Every call the plugin receives is written in Plugin.calls ("track home", "showBanner 1", ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace AndroidPlugin
{
	public static class Plugin
	{
		// The calls the plugin received, oldest first, one line each: the method and its arguments.
		public static readonly List<string> calls = new List<string>();

		static EventHandler _handler;
		public static EventHandler handler { get { return _handler; } }

		// The game's handler of the plugin's callbacks. As on the device, a player who signed in before is
		// signed in again silently: the handler hears GameServices_onSignInSucceeded.
		public static void setEventHandler(EventHandler eventHandler)
		{
			record("setEventHandler " + (eventHandler == null ? "null" : eventHandler.GetType().Name));
			_handler = eventHandler;
			if (eventHandler != null && PlayGamesAccount.Load().signedIn)
			{
				Debug.Log("[playgames] signed in again silently");
				send("GameServices_onSignInSucceeded", h => h.GameServices_onSignInSucceeded());
			}
		}

		// The plugin's local file (env PLUMBER_PLAYGAMES).
		public static string localFile
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLUMBER_PLAYGAMES");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Path.GetTempPath(), "plumber2_playgames.json");
				}
				return path;
			}
		}

		internal static void record(string call)
		{
			calls.Add(call);
		}

		internal static void send(string name, Action<EventHandler> message)
		{
			PluginMessages.post(name, message);
		}
	}

	// The hidden object that receives the plugin's messages and hands them to the handler.
	public sealed class PluginMessages : MonoBehaviour
	{
		struct Message
		{
			public int frame;
			public string name;
			public Action<EventHandler> call;
		}

		static PluginMessages runner;
		static int frame;
		static readonly Queue<Message> queue = new Queue<Message>();

		internal static void post(string name, Action<EventHandler> call)
		{
			Message m = new Message();
			m.frame = frame;
			m.name = name;
			m.call = call;
			if (runner == null)
			{
				// a new start of the game: what the plugin sent the one before is gone with it
				queue.Clear();
				GameObject go = new GameObject("AndroidPluginMessages");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<PluginMessages>();
			}
			queue.Enqueue(m);
		}

		void Update()
		{
			if (runner != this)
			{
				return;
			}
			frame++;
			// a message posted at counter f arrives once the counter reaches f + 2: always on a later frame
			while (queue.Count > 0 && queue.Peek().frame < frame - 1)
			{
				Message m = queue.Dequeue();
				EventHandler h = Plugin.handler;
				if (h == null)
				{
					Debug.LogWarning("[plugin] no event handler for " + m.name);
					continue;
				}
				// a handler's exception is the engine's to log, as Unity does; the messages after it come next frame
				m.call(h);
			}
		}
	}

	// The local Play Games player, as kept in the plugin's file.
	public class PlayGamesAccount
	{
		public bool signedIn { get; set; }
		// cloud slots: key -> saved bytes in base64
		public Dictionary<string, string> states { get; set; } = new Dictionary<string, string>();
		// unlocked achievement ids, in unlock order
		public List<string> achievements { get; set; } = new List<string>();
		// leaderboard id -> best score submitted
		public Dictionary<string, long> leaderboards { get; set; } = new Dictionary<string, long>();

		public static PlayGamesAccount Load()
		{
			string path = Plugin.localFile;
			return File.Exists(path) ? JsonSerializer.Deserialize<PlayGamesAccount>(File.ReadAllText(path)) : new PlayGamesAccount();
		}

		public void Save()
		{
			string path = Plugin.localFile;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
		}

		// The bytes saved in a cloud slot, null when nothing is saved.
		public byte[] state(int key)
		{
			string b64;
			if (states.TryGetValue(key.ToString(), out b64))
			{
				return Convert.FromBase64String(b64);
			}
			return null;
		}
	}

	public static class GameServices
	{
		// Sign-in is local: it always succeeds, and the handler hears it on a later frame.
		public static void signIn()
		{
			Plugin.record("signIn");
			PlayGamesAccount account = PlayGamesAccount.Load();
			account.signedIn = true;
			account.Save();
			Debug.Log("[playgames] signed in");
			Plugin.send("GameServices_onSignInSucceeded", h => h.GameServices_onSignInSucceeded());
		}

		public static void signOut()
		{
			Plugin.record("signOut");
			PlayGamesAccount account = PlayGamesAccount.Load();
			account.signedIn = false;
			account.Save();
			Debug.Log("[playgames] signed out");
		}

		public static bool isSignedIn()
		{
			return PlayGamesAccount.Load().signedIn;
		}

		// Status codes of the loaded callback (Google's AppState codes).
		public const int STATUS_OK = 0;
		public const int STATUS_STATE_KEY_NOT_FOUND = 2002;

		// Cloud save: bytes per key, for the signed-in player only.
		public static class AppState
		{
			// The handler hears GameServices_onStateLoaded(status, key, the saved bytes or null) on a later frame.
			public static void load(int key)
			{
				Plugin.record("AppState.load " + key);
				PlayGamesAccount account = PlayGamesAccount.Load();
				if (!account.signedIn)
				{
					Debug.Log("[playgames] not signed in: cloud slot " + key + " not loaded");
					return;
				}
				byte[] data = account.state(key);
				int status = data != null ? STATUS_OK : STATUS_STATE_KEY_NOT_FOUND;
				Debug.Log("[playgames] cloud slot " + key + " loading" + (data != null ? " (" + data.Length + " bytes)" : " (empty)"));
				Plugin.send("GameServices_onStateLoaded", h => h.GameServices_onStateLoaded(status, key, data));
			}

			// Saves data in the slot at once; no bytes (null or empty) leave the slot empty.
			public static void updateImmediate(int key, byte[] data)
			{
				Plugin.record("AppState.updateImmediate " + key + " " + (data == null ? 0 : data.Length));
				store(key, data);
			}

			// The answer to a conflict: data becomes the slot's content.
			public static void resolve(int key, string version, byte[] data)
			{
				Plugin.record("AppState.resolve " + key + " " + version + " " + (data == null ? 0 : data.Length));
				store(key, data);
			}

			static void store(int key, byte[] data)
			{
				PlayGamesAccount account = PlayGamesAccount.Load();
				if (!account.signedIn)
				{
					Debug.Log("[playgames] not signed in: cloud slot " + key + " not saved");
					return;
				}
				if (data == null || data.Length == 0)
				{
					account.states.Remove(key.ToString());
					Debug.Log("[playgames] cloud slot " + key + " emptied");
				}
				else
				{
					account.states[key.ToString()] = Convert.ToBase64String(data);
					Debug.Log("[playgames] cloud slot " + key + " saved (" + data.Length + " bytes)");
				}
				account.Save();
			}
		}

		public static class Achievements
		{
			public static void unlock(string id)
			{
				Plugin.record("Achievements.unlock " + id);
				PlayGamesAccount account = PlayGamesAccount.Load();
				if (!account.signedIn)
				{
					Debug.Log("[playgames] not signed in: achievement " + id + " not unlocked");
					return;
				}
				if (!account.achievements.Contains(id))
				{
					account.achievements.Add(id);
					account.Save();
					Debug.Log("[playgames] achievement unlocked: " + id);
				}
			}

			// The achievements screen: prints what was unlocked.
			public static void show()
			{
				Plugin.record("Achievements.show");
				PlayGamesAccount account = PlayGamesAccount.Load();
				StringBuilder sb = new StringBuilder("[playgames] achievements unlocked (" + account.achievements.Count + ")");
				foreach (string id in account.achievements)
				{
					sb.Append("\n  ").Append(id);
				}
				Debug.Log(sb.ToString());
			}
		}

		public static class Leaderboards
		{
			// The board keeps the player's best score.
			public static void submitScore(string id, long score)
			{
				Plugin.record("Leaderboards.submitScore " + id + " " + score);
				PlayGamesAccount account = PlayGamesAccount.Load();
				if (!account.signedIn)
				{
					Debug.Log("[playgames] not signed in: score " + score + " not submitted to " + id);
					return;
				}
				long best;
				if (!account.leaderboards.TryGetValue(id, out best) || score > best)
				{
					account.leaderboards[id] = score;
					account.Save();
					Debug.Log("[playgames] new best score on " + id + ": " + score);
				}
			}

			// The leaderboards screen: prints each board with the player's best score.
			public static void showAll()
			{
				Plugin.record("Leaderboards.showAll");
				PlayGamesAccount account = PlayGamesAccount.Load();
				StringBuilder sb = new StringBuilder("[playgames] leaderboards (" + account.leaderboards.Count + ")");
				foreach (KeyValuePair<string, long> board in account.leaderboards)
				{
					sb.Append("\n  ").Append(board.Key).Append(": ").Append(board.Value);
				}
				Debug.Log(sb.ToString());
			}
		}
	}

	// The publisher's part of the plugin: banners, analytics, share, its pages, the app of the day.
	public static class Zalrivia
	{
		// Banner positions 0..2: true while that banner is shown.
		public static readonly bool[] banners = new bool[3];

		// The app the publisher's server promotes today: the key in the setting PLUMBER_APP_OF_THE_DAY, else none.
		public static string appOfTheDay = Environment.GetEnvironmentVariable("PLUMBER_APP_OF_THE_DAY");

		// The last share sheet: text, subject, title, url (null before any share).

		public static void track(string page)
		{
			Plugin.record("track " + page);
			Debug.Log("[zalrivia] track " + page);
		}

		public static void showBanner(int position)
		{
			Plugin.record("showBanner " + position);
			if (!banners[position])
			{
				banners[position] = true;
				Debug.Log("[zalrivia] banner " + position + " shown");
			}
		}

		public static void hideBanner(int position)
		{
			Plugin.record("hideBanner " + position);
			if (banners[position])
			{
				banners[position] = false;
				Debug.Log("[zalrivia] banner " + position + " hidden");
			}
		}

		// Asks for the app of the day: when there is one, the handler hears Zalrivia_AppOfTheDayReady(key) on a later frame.
		public static void showAppOfTheDay()
		{
			Plugin.record("showAppOfTheDay");
			string key = appOfTheDay;
			if (string.IsNullOrEmpty(key))
			{
				Debug.Log("[zalrivia] no app of the day");
				return;
			}
			Plugin.send("Zalrivia_AppOfTheDayReady", h => h.Zalrivia_AppOfTheDayReady(key));
		}

		public static void share(string text, string subject, string title, string url)
		{
			Plugin.record("share " + text + "|" + subject + "|" + title + "|" + url);
			Debug.Log("[zalrivia] share sheet \"" + title + "\": subject \"" + subject + "\", text \"" + text + "\", link " + url);
		}

		public static void showMoreGames()
		{
			Plugin.record("showMoreGames");
			Debug.Log("[zalrivia] opens the publisher's more games page");
		}

		public static void showOtherGames()
		{
			Plugin.record("showOtherGames");
			Debug.Log("[zalrivia] opens the publisher's other games page");
		}

		public static void showFacebook()
		{
			Plugin.record("showFacebook");
			Debug.Log("[zalrivia] opens the publisher's Facebook page");
		}
	}
}
