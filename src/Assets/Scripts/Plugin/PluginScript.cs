using UnityEngine;

public class PluginScript : MonoBehaviour {
	// Singleton Start
	private static PluginScript _instance = null;
	public static PluginScript Instance { get { return _instance; } }

	// banners on
	public bool pub = true;
	// link to the game in the store, put in the shared text
	public string googlshare = "http://play.google.com/store/apps/details?id=com.renrivan.game.Plumber2";
	// the game's mini page, the shared link
	public string minipage = "http://m.gamestudio.example/Plumber2";

	void Awake() {
		if (_instance != null && this != _instance) {
			DestroyObject(this);
			DestroyObject(this.gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);

		// the plugin's callbacks (sign-in, cloud data, app of the day) reach the game through this handler
		AndroidPlugin.Plugin.setEventHandler(new MyEventHandler());
	}
	// Singleton End

	public void track(string page) {
		AndroidPlugin.Zalrivia.track(page);
	}

	public void showPub(int position) {
		if (pub)
			AndroidPlugin.Zalrivia.showBanner(position);
	}

	public void hidePub(int position) {
		AndroidPlugin.Zalrivia.hideBanner(position);
	}

	public void showPromo() {
		AndroidPlugin.Zalrivia.showAppOfTheDay();
	}

	public bool isSignedIn() {
		return AndroidPlugin.GameServices.isSignedIn();
	}

	public void initCloud() {
		if (AndroidPlugin.GameServices.isSignedIn())
			AndroidPlugin.GameServices.AppState.load(0);
	}

	public void saveDataForCloud(byte[] data) {
		AndroidPlugin.GameServices.AppState.updateImmediate(0, data);
	}

	public void submitScore(string leaderboard, long score) {
		AndroidPlugin.GameServices.Leaderboards.submitScore(leaderboard, score);
	}

	public void showMoreGames() {
		AndroidPlugin.Zalrivia.showMoreGames();
	}

	public void showOtherGames() {
		AndroidPlugin.Zalrivia.showOtherGames();
	}

	public void showMagmaFacebook() {
		AndroidPlugin.Zalrivia.showFacebook();
	}

	public void share(string text, string subject, string title, string url) {
		AndroidPlugin.Zalrivia.share(text, subject, title, url);
	}
}
