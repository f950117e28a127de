// Stand-in for Energy Bar Toolkit's EnergyBar (global namespace, as in the toolkit): the bar's value,
// 0 (empty) to 100 (full), that its renderer (FilledRenderer3D) would draw. A plain holder.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
	public float valueCurrent;
}
