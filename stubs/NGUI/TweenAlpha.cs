// Stand-in for NGUI's TweenAlpha: tweens the alpha of the UIPanel, or else of the UIWidget (UISprite, UILabel,
// UITexture), on the same GameObject from `from` to `to` (see UITweener).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float alpha = Mathf.Lerp(from, to, factor);
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = alpha;
			return;
		}
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = alpha;
	}
}
