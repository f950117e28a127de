/*
 * Keeps one AchievementsManager alive across scene loads and turns an Achievement value into its
 * Play Games id, which it passes to the Android plugin to unlock. The first instance to wake
 * becomes Instance, and any later copy destroys itself. Callers go through
 * Instance.Show_Achievement.
 */
using UnityEngine;

public class AchievementsManager : MonoBehaviour {
	/// <summary>
	/// The order must match ids, because Show_Achievement indexes ids by the enum's int value; for
	/// example, A_HardCrown is 10, which picks the HardCrown id.
	/// </summary>
	public enum Achievement {
		A_Normal0Creature,
		A_Normal1Creature,
		A_Normal2Creatures,
		A_Normal3Creatures,
		A_NormalCrown,
		A_CrownNormalPack,
		A_Hard0Creature,
		A_Hard1Creature,
		A_Hard2Creatures,
		A_Hard3Creatures,
		A_HardCrown,
		A_CrownHardPack,
		A_OnTheEdge,
		A_ArcadeRookie,
		A_ArcadeExpert,
		A_ArcadeMaster,
		A_MoreGames,
		A_Social,
		A_Share
	}

	// Play Games id of each achievement, in the order of the enum
	private static readonly string[] ids = new string[] {
		"com.renrivan.game.Plumber2.Achievement.Normal0Creature",
		"com.renrivan.game.Plumber2.Achievement.Normal1Creature",
		"com.renrivan.game.Plumber2.Achievement.Normal2Creatures",
		"com.renrivan.game.Plumber2.Achievement.Normal3Creatures",
		"com.renrivan.game.Plumber2.Achievement.NormalCrown",
		"com.renrivan.game.Plumber2.Achievement.CrownNormalPack",
		"com.renrivan.game.Plumber2.Achievement.Hard0Creature",
		"com.renrivan.game.Plumber2.Achievement.Hard1Creature",
		"com.renrivan.game.Plumber2.Achievement.Hard2Creatures",
		"com.renrivan.game.Plumber2.Achievement.Hard3Creatures",
		"com.renrivan.game.Plumber2.Achievement.HardCrown",
		"com.renrivan.game.Plumber2.Achievement.CrownHardPack",
		"com.renrivan.game.Plumber2.Achievement.OnTheEdge",
		"com.renrivan.game.Plumber2.Achievement.ArcadeRookie",
		"com.renrivan.game.Plumber2.Achievement.ArcadeExpert",
		"com.renrivan.game.Plumber2.Achievement.ArcadeMaster",
		"com.renrivan.game.Plumber2.Achievement.MoreGames",
		"com.renrivan.game.Plumber2.Achievement.Social",
		"com.renrivan.game.Plumber2.Achievement.Share"
	};

	// Singleton Start
	private static AchievementsManager _instance = null;
	/// <summary>
	/// Null until the first AchievementsManager's Awake has run.
	/// </summary>
	public static AchievementsManager Instance { get { return _instance; } }

	void Awake() {
		// A later copy destroys its component and game object and returns, so _instance keeps the
		// first one.
		if (_instance != null && this != _instance) {
			DestroyObject(this);
			DestroyObject(this.gameObject);
			return;
		}

		_instance = this;
		// Keeps this object through scene changes.
		DontDestroyOnLoad(this);
	}
	// Singleton End

	public void Show_Achievement(Achievement a) {
		Debug.Log("Achievement : " + a);
		// The unlock is sent on every call, and nothing here records which achievements were
		// already unlocked.
		AndroidPlugin.GameServices.Achievements.unlock(ids[(int)a]);
	}
}
