// Stand-in for NGUI's UIPanel: holds the alpha of the panel (TweenAlpha fades it; the scripts read it).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}
