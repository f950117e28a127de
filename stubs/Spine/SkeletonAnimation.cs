// Stand-in for Spine's SkeletonAnimation (spine-unity, global namespace): the animated character.
// Nothing is drawn: it holds the skin and animation the scripts set; Reset() is where Spine rebuilds the
// skeleton with them.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public string initialSkinName;
	public string AnimationName;
	public bool loop;

	public void Reset()
	{
	}
}
