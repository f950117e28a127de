// Stands in for the publisher's "app of the day" promo button (AppOfTheDay): when the plugin says an app of the
// day is ready, the button keeps its key and shows itself.
using UnityEngine;

public class AppOfTheDay : MonoBehaviour
{
	public string key;

	public void AppOfTheDayReady(string key)
	{
		this.key = key;
		gameObject.SetActive(true);
		Debug.Log("[promo] app of the day button shows " + key);
	}
}
