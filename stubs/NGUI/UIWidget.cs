// Stand-in for NGUI's UIWidget: the base of the drawn UI elements (UISprite, UILabel, UITexture).
// Nothing is drawn: it holds the colour and alpha the scripts and TweenAlpha set; `enabled` is Behaviour's.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	// As in NGUI, the alpha is the colour's alpha.
	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}
