// Stand-in for Energy Bar Toolkit's EnergyBarBase: the base of the bar renderers, with the enums the scripts use.
using UnityEngine;

namespace EnergyBarToolkit
{
	public abstract class EnergyBarBase : MonoBehaviour
	{
		public enum GrowDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		public enum SmoothDirection { OnlyWhenDecreasing, OnlyWhenIncreasing }
	}
}
