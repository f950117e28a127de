/*
 * Keeps level progress and the arcade high score in sync with a cloud save slot, through
 * PluginScript for the platform calls. Received cloud data arrives as bytes or a string and is
 * merged into SaveVar entry by entry, keeping the better value on each side. Uploads are blocked
 * until a first read has been merged or found empty, and the static receivedData flag carries that
 * state. After a merge, saveData pushes the combined data back only when the local side held
 * something the cloud lacked. The upload format is a run of 5-character level entries, a "|" and
 * the high score, and dataReceived reads the same layout.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour {
	/// <summary>
	/// Static and false until a cloud read has been handled, so saveData can't overwrite cloud
	/// progress with local data that hasn't been merged yet.
	/// </summary>
	public static bool receivedData = false;
	
	// Singleton Start	
	private static CloudManager _instance = null;
	public static CloudManager Instance { get { return _instance; } }

	/// <summary>
	/// A second instance destroys itself and its GameObject; the first survives scene loads through
	/// DontDestroyOnLoad.
	/// </summary>
	void Awake() {
		if (_instance != null && this != _instance) {
			DestroyObject(this);
			DestroyObject(this.gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);
	}
	// Singleton End

	// Use this for initialization
	void Start () {
		PluginScript.Instance.initCloud();
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Does nothing before receivedData is set; afterwards it encodes the whole progress string as
	/// UTF-8 and hands it to PluginScript.
	/// </summary>
	public void saveData() {
		Debug.Log ("save data : receivedData " + receivedData);
		if (!receivedData)
			return;

		string dataToCloud = getStringToCloud();

		Debug.Log ("Data sent : " + dataToCloud);

		byte[] data = System.Text.Encoding.UTF8.GetBytes(dataToCloud);
		PluginScript.Instance.saveDataForCloud(data);
	}

	/// <summary>
	/// Entries are appended in three ranges: with 5 chapters and 1 additional, positions 1-200 read
	/// keys 1-200, positions 201-220 read keys 2101-2120, and positions 221-240 read keys
	/// 4201-4220.
	/// </summary>
	private string getStringToCloud() {
		System.Text.StringBuilder dataToCloud = new System.Text.StringBuilder();

		for (int i = 0; i < 2 * (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20; i++) {
			if(i+1>=1 && i+1<=2*(SaveVar.Instance.ChaptersPerMode*20)) {
				dataToCloud.Append(SaveVar.Instance.prefLevelsStats[i+1]);
			}
			else if(i+1>2*(SaveVar.Instance.ChaptersPerMode*20) && i+1<=2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20) {
				dataToCloud.Append(SaveVar.Instance.prefLevelsStats[i-2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.ChaptersPerMode*20+2001]);
			}
			else if(i+1>2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20 && i+1<=2*((SaveVar.Instance.ChaptersPerMode+SaveVar.Instance.AdditionalChaptersPerMode)*20)) {
				dataToCloud.Append(SaveVar.Instance.prefLevelsStats[i-(2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20)+2*SaveVar.Instance.ChaptersPerMode*20+4001]);
			}
		}

		// The "|" separates the level entries from the high score; dataReceived splits on it and
		// reads the score from the second part.
		dataToCloud.Append("|");
		dataToCloud.Append(SaveVar.Instance.prefHighScore.val);

		return dataToCloud.ToString();
	}

	public void onCloudChange(string keyvalue) {
		Debug.Log ("On cloud Change : " + keyvalue);
		dataReceived(keyvalue);
	}

	private void onCloudFinish() {
		Debug.Log ("On cloud Finish");
	}

	/// <summary>
	/// Null data means nothing is stored in the cloud yet, so reading counts as done and local data
	/// is uploaded at once.
	/// </summary>
	public void dataReceived(byte[] data) {
		Debug.Log ("data recieved byte");
		if (data == null) {
			Debug.Log ("data null byte");
			receivedData = true;
			saveData();
			return;
		}
		
		Debug.Log ("data byte : " + data);
		dataReceived (System.Text.Encoding.UTF8.GetString (data));
	}

	public void dataReceived(string data) {
		Debug.Log ("Data received string");
		bool Backup = false;
		if (data == null) {
			Debug.Log("Data null string");
			receivedData = true;
			saveData();
			return;
		}

		Debug.Log ("Data string : " + data);

		// Part 0 holds the level entries and part 1 the high score, in the layout getStringToCloud
		// writes.
		string[] dataFromCloudFull = data.Split("|".ToCharArray());

		// Récupération de l'arcade
		Debug.Log ("récupération arcade data");
		int cloudHighscore = int.Parse(dataFromCloudFull[1]);
		Debug.Log ("arcade data : " + cloudHighscore);
		// The higher score is kept; a lower cloud score marks Backup so the local one is uploaded
		// later.
		if (cloudHighscore > SaveVar.Instance.prefHighScore.val) {
			SaveVar.Instance.prefHighScore.val = cloudHighscore;
		} else if (cloudHighscore < SaveVar.Instance.prefHighScore.val) {
			Backup = true;
		}

		Debug.Log ("comparaison local/cloud : " + SaveVar.Instance.prefHighScore.val + "/" + cloudHighscore);
		// The merged high score is submitted to the leaderboard on every received string,
		// whichever side it came from.
		PluginScript.Instance.submitScore("com.renrivan.game.Plumber2.Leaderboard", SaveVar.Instance.prefHighScore.val);

		// Récupération des niveaux
		string dataFromCloud = dataFromCloudFull[0];
		Debug.Log ("boucle dans lvl : " + dataFromCloud.Length);
		// Each level entry is 5 characters, so the entry number is i/5+1: characters 0-4 are entry
		// 1, 5-9 entry 2.
		for (int i=0; i<dataFromCloud.Length; i+=5) {
			// Entries past the regular range are skipped when there are no additional chapters.
			if(i/5+1 > 2*(SaveVar.Instance.ChaptersPerMode*20) && SaveVar.Instance.AdditionalChaptersPerMode == 0) {
				continue;
			}
				
			string lvl = dataFromCloud.Substring(i, 5);
			string prefLvl = string.Empty;
			int key = 0;
					
			// Entry numbers map to the same keys as when sending: with 5 chapters and 1
			// additional, entry 201 maps to key 2101 and entry 221 to key 4201.
			if(i/5+1>0 && i/5+1<=2*(SaveVar.Instance.ChaptersPerMode*20)) {
				key = i/5+1;
				prefLvl = SaveVar.Instance.prefLevelsStats[key];
			}
			else if(i/5+1>2*(SaveVar.Instance.ChaptersPerMode*20) && i/5+1<=2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20) {
				key = i/5-2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.ChaptersPerMode*20+2001;
				prefLvl = SaveVar.Instance.prefLevelsStats[key];
			}
			else if(i/5+1 > 2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20 && i/5+1<=2*((SaveVar.Instance.ChaptersPerMode+SaveVar.Instance.AdditionalChaptersPerMode)*20)) {
				key = i/5-(2*(SaveVar.Instance.ChaptersPerMode*20)+SaveVar.Instance.AdditionalChaptersPerMode*20)+2*SaveVar.Instance.ChaptersPerMode*20+4001;
				prefLvl = SaveVar.Instance.prefLevelsStats[key];
			}

			string newLvl = string.Empty;

			// The first character keeps "F" if either side has it, and the other four keep "T" if
			// either side has it; whenever the merged character differs from the cloud's, Backup
			// is set. Cloud "TFFTF" and local "FTFFF" give "FTFTF" and a Backup.
			if (lvl[0] == 'F' || prefLvl[0] == 'F') {
				newLvl += "F";
				if (lvl[0] == 'T') {
					Backup = true;
				}
			} else {
				newLvl += "T";
			}
					
			if (lvl[1] == 'T' || prefLvl[1] == 'T') {
				newLvl += "T";
				if (lvl[1] == 'F') {
					Backup = true;
				}
			} else {
				newLvl += "F";
			}
					
			if (lvl[2] == 'T' || prefLvl[2] == 'T') {
				newLvl += "T";
				if (lvl[2] == 'F') {
					Backup = true;
				}
			} else {
				newLvl += "F";
			}
					
			if (lvl[3] == 'T' || prefLvl[3] == 'T') {
				newLvl += "T";
				if (lvl[3] == 'F') {
					Backup = true;
				}
			} else {
				newLvl += "F";
			}
					
			if (lvl[4] == 'T' || prefLvl[4] == 'T') {
				newLvl += "T";
				if (lvl[4] == 'F') {
					Backup = true;
				}
			} else {
				newLvl += "F";
			}
			// The merged entry replaces the local one, so local progress never loses a value the
			// merge keeps.
			SaveVar.Instance.prefLevelsStats[key] = newLvl;
		}



		Debug.Log ("set des variables tuto");
		// On first launch, each of the four tutorial flags is turned to "F" when the merged data
		// shows it done: keys 1, 2 and the first key of the second mode need a "T" in characters
		// 1-4, and the fourth flag needs a nonzero high score.
		if(SaveVar.Instance.prefFirstLaunch.val) {
			if (SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && SaveVar.Instance.prefLevelsStats[1].Substring(1, 4) != "FFFF") {
				SaveVar.Instance.prefTuto.val = "F" + SaveVar.Instance.prefTuto.val.Substring(1, 3);
			}
			if (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "T" && SaveVar.Instance.prefLevelsStats[2].Substring(1, 4) != "FFFF") {
				SaveVar.Instance.prefTuto.val = SaveVar.Instance.prefTuto.val.Substring(0, 1) + "F" + SaveVar.Instance.prefTuto.val.Substring(2, 2);
			}
			if (SaveVar.Instance.prefTuto.val.Substring(2, 1) == "T" && SaveVar.Instance.prefLevelsStats[SaveVar.Instance.ChaptersPerMode*20+1].Substring(1, 4) != "FFFF") {
				SaveVar.Instance.prefTuto.val = SaveVar.Instance.prefTuto.val.Substring(0, 2) + "F" + SaveVar.Instance.prefTuto.val.Substring(3, 1);
			}
			if (SaveVar.Instance.prefTuto.val.Substring(3, 1) == "T" && SaveVar.Instance.prefHighScore.val != 0) {
				SaveVar.Instance.prefTuto.val = SaveVar.Instance.prefTuto.val.Substring(0, 3) + "F";
			}
		}

		// receivedData is set only after the merge, so the saveData below and every later call can
		// now upload.
		receivedData = true;
		Debug.Log ("end data received string : receivedData " + receivedData);
		if(Backup) {
			Debug.Log("data changed");
			saveData();
		}

	}

}
