/*
 * Turns the saved level stats and arcade high score into a UTF-8 payload for the cloud, and merges
 * a received payload back into that saved state. getStringToCloud builds the payload: every
 * level's stat string in a fixed key order, then '|', then the high score. length and fill each
 * rebuild it, so fill writes the byte count length reported only if the saved data is unchanged
 * between the calls. sync reads the received level block five characters per level in the same
 * order, merges each with the local value, then keeps the larger high score and submits it.
 */
using UnityEngine;
using System.Text;
using Cloud;

public class CloudManagerCollection : DataBehaviour
{
	private static CloudManagerCollection _instance;
	public static CloudManagerCollection Instance { get { return _instance; } }

	void Awake()
	{
		// Only the first instance survives; a later duplicate removes its component and its
		// GameObject before it can replace the static reference.
		if( _instance != null && _instance != this )
		{
			Destroy( this );
			Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	string getStringToCloud()
	{
		var sb = new StringBuilder();

		// creation de la chaine de caractere pour la sauvegarde des niveaux
		for (int i = 0; i < 2 * (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20; i++)
		{
			// Positions map to three key ranges. With ChaptersPerMode 3 and
			// AdditionalChaptersPerMode 1, the loop runs 160 times: i 0–119 reads keys 1–120, i
			// 120–139 reads keys 2061–2080, and i 140–159 reads keys 4121–4140.
			if (i + 1 >= 1 && i + 1 <= 2 * (SaveVar.Instance.ChaptersPerMode * 20))
			{
				sb.Append(SaveVar.Instance.prefLevelsStats[i+1]);
			}
			else if (i + 1 > 2 * (SaveVar.Instance.ChaptersPerMode * 20) && i + 1 <= 2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20)
			{
				sb.Append(SaveVar.Instance.prefLevelsStats[(i - (2 * (SaveVar.Instance.ChaptersPerMode * 20))) + (SaveVar.Instance.ChaptersPerMode * 20) + 2001]);
			}
			else if (i + 1 > 2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20 && i + 1 <= 2 * ((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20))
			{
				sb.Append(SaveVar.Instance.prefLevelsStats[(i - (2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20)) + (2 * SaveVar.Instance.ChaptersPerMode * 20) +4001]);
			}
		}
		// The separator lets sync split the level block from the score text.
		sb.Append("|");
		sb.Append(SaveVar.Instance.prefHighScore.val);
		return sb.ToString();
	}
	
	public override int length()
	{
		string cloudData = getStringToCloud();
		Debug.Log("Data sent : " + cloudData);
		return Encoding.UTF8.GetBytes(cloudData).Length;
	}
	
	public override void fill(byte[] data, int start)
	{
		string cloudData = getStringToCloud();
		Debug.Log("Data sent : " + cloudData);
		byte[] bt = Encoding.UTF8.GetBytes(cloudData);
		foreach (byte _byte in bt)
		{
			data[start++]=_byte;
		}
	}

	public override void sync( byte[] data, int start, int size, DataVersion exVersion )
	{
		string full = Encoding.UTF8.GetString(data);
		Debug.Log("Data received : "+full);
		string[] arrString = full.Split("|".ToCharArray());

		Debug.Log("data lenght : "+data.Length);
		Debug.Log("data splited lenght : "+arrString[0].Length);

		// Each level is taken as five characters, so the level count comes from the received block
		// length and not from the local chapter settings.
		int nbGrid = arrString[0].Length/5;
		Debug.Log("levels in cloud : "+nbGrid);

		for(int i = 0; i < nbGrid; i++)
		{
			string final = string.Empty;
			int gridID=0;
			string prefStat = string.Empty;

			// These ranges map position i to the same keys getStringToCloud used, so each received
			// level lines up with the order it was written in.
			if (i+1 > 0 && i+1 <= 2 * (SaveVar.Instance.ChaptersPerMode * 20))
			{
				gridID = i+1;
				prefStat = SaveVar.Instance.prefLevelsStats[gridID];
			}
			else if (i+1 > 2 * (SaveVar.Instance.ChaptersPerMode * 20) && i+1 <= 2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20)
			{
				gridID = (i - (2 * (SaveVar.Instance.ChaptersPerMode * 20))) + (SaveVar.Instance.ChaptersPerMode * 20) + 2001;
				prefStat = SaveVar.Instance.prefLevelsStats[gridID];
			}
			else if (i+1 > 2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20 && i+1 <= 2 * ((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20))
			{
				gridID = (i - (2 * (SaveVar.Instance.ChaptersPerMode * 20) + SaveVar.Instance.AdditionalChaptersPerMode * 20)) + (2 * SaveVar.Instance.ChaptersPerMode * 20) +4001;
				prefStat = SaveVar.Instance.prefLevelsStats[gridID];
			}

			for(int j = 0; j < 5; j++)
			{
				// Bytes are read one character per byte, moving forward from start through the
				// level block.
				string cloudFlag = ((char)data[start]).ToString();
				// The first flag keeps F if either side has F, and the other four keep T if either
				// side has T. For example, cloud TFTFF and local TTFFF merge to TTTFF.
				if(j==0)
				{
					// on regarde les étoiles
					if (cloudFlag == "F" || prefStat[j] == 'F')
					{
						final += "F";
					}
					else
					{
						final += "T";
					}
				}
				else
				{
					// on regarde les médailles
					if (cloudFlag == "T" || prefStat[j] == 'T')
					{
						final += "T";
					}
					else
					{
						final += "F";
					}
				}
				start++;
			}

			SaveVar.Instance.prefLevelsStats[gridID] = final;
		}

		// on change le | par rien
		start++;
		int arcadeScore = 0;
		if (arrString.Length > 1)
		{
			// Trailing null bytes are trimmed before parsing. A failed parse leaves 0, which
			// cannot replace a local score of 0 or more.
			int.TryParse(arrString[1].TrimEnd('\0'), out arcadeScore);
		}
		Debug.Log("arcade data : "+arcadeScore);

		if(arcadeScore > SaveVar.Instance.prefHighScore.val)
		{
			SaveVar.Instance.prefHighScore.val=arcadeScore;
		}
		// The kept maximum is submitted on every sync, even when the local score was already
		// higher.
		PluginScript.Instance.submitScore("com.renrivan.game.Plumber2.Leaderboard", SaveVar.Instance.prefHighScore.val);
	}
	
	public override void register_onchange(System.Action onchange) 
	{
		// A change to either the level stats or the high score invokes the same callback.
		SaveVar.Instance.prefLevelsStats.addOnChange(onchange);
		SaveVar.Instance.prefHighScore.addOnChange(onchange);
	}
}
