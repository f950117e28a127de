// Stands in for the rate dialog asset's control script (DialogBoxDemoControlScript): show() opens the
// "rate this game" dialog; here it prints it and counts it.
using UnityEngine;

public class DialogBoxDemoControlScript : MonoBehaviour
{
	// How many times this dialog was shown, and all dialogs together.
	public int timesShown;
	public static int shownTotal;

	public void show()
	{
		timesShown++;
		shownTotal++;
		Debug.Log("[rate dialog] shown: rate the game? (yes / later / never)");
	}
}
