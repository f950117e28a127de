// Stand-in for NGUI's TweenRotation: tweens transform.localEulerAngles from `from` to `to` (see UITweener),
// lerping the euler vectors, not the shortest way: (0,0,0) to (0,0,-90) passes -45 and ends at -90,
// which the transform reads back as 270.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localEulerAngles = from * (1f - factor) + to * factor;
	}
}
