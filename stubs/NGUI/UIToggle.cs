// Stand-in for NGUI's UIToggle: a checkbox. `startsActive` is the state it takes when it starts;
// `value` is its current state.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	/// <summary>
	/// This is a plain field here, so setting it fires no onChange, unlike NGUI's value property.
	/// </summary>
	public bool value;

	void Start()
	{
		value = startsActive;
	}
}
