// Stand-in for Energy Bar Toolkit's EnergyBar3DBase: the base of the 3D (mesh) bar renderers, holding the
// atlas textures drawn behind and in front of the bar. Nothing is drawn.
using System;

namespace EnergyBarToolkit
{
	public abstract class EnergyBar3DBase : EnergyBarBase
	{
		[Serializable]
		public class AtlasTex
		{
		}

		public AtlasTex[] atlasTexturesBackground = new AtlasTex[0];
		public AtlasTex[] atlasTexturesForeground = new AtlasTex[0];
	}
}
