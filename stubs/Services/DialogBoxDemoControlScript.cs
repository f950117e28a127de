// Stands in for the rate dialog asset's control script (DialogBoxDemoControlScript): show() opens the
// "rate this game" dialog, the scene's dialog object, with its buttons RateYes, RateLater and RateNever.
// Each answer closes it; RateYes opens the store page (storeURL), RateNever saves "neverAsk" = 1, which the
// game reads before it asks again.
using UnityEngine;

public class DialogBoxDemoControlScript : MonoBehaviour
{
	public GameObject dialog;
	public string storeURL;

	// How many times a rate dialog was shown.
	public static int shownTotal;

	public void show()
	{
		shownTotal++;
		foreach (string answer in new[] { "RateYes", "RateLater", "RateNever" })
		{
			if (dialog.transform.Find(answer) == null)
			{
				GameObject button = new GameObject(answer);
				button.transform.parent = dialog.transform;
				button.AddComponent<DialogBoxButton>().control = this;
			}
		}
		dialog.SetActive(true);
		Debug.Log("[rate dialog] shown: rate the game? (RateYes / RateLater / RateNever)");
	}

	public void Answer(string answer)
	{
		Debug.Log("[rate dialog] " + answer);
		if (answer == "RateYes")
		{
			Application.OpenURL(storeURL);
		}
		else if (answer == "RateNever")
		{
			PlayerPrefs.SetInt("neverAsk", 1);
			PlayerPrefs.Save();
		}
		dialog.SetActive(false);
	}
}

// One answer of the dialog: a tap hands its name to the dialog's control script.
public class DialogBoxButton : MonoBehaviour
{
	public DialogBoxDemoControlScript control;

	void OnClick()
	{
		control.Answer(name);
	}
}
