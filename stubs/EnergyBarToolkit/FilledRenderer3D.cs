// Stand-in for Energy Bar Toolkit's FilledRenderer3D: the renderer that draws an EnergyBar as a texture filled
// in a direction (the water in a pipe or gauge). Nothing is drawn: a plain holder of what the scripts set.
using UnityEngine;

namespace EnergyBarToolkit
{
	public class FilledRenderer3D : EnergyBar3DBase
	{
		public string atlasTextureBarGUID;
		public Color textureBarColor = Color.white;
		public GrowDirection growDirection = GrowDirection.LeftToRight;

		// The displayed value follows the EnergyBar's at effectSmoothChangeSpeed (share of the bar per second).
		public bool effectSmoothChange;
		public float effectSmoothChangeSpeed = 0.5f;
		public SmoothDirection effectSmoothChangeDirection = SmoothDirection.OnlyWhenDecreasing;
	}
}
