// Stand-in for NGUI's UITexture: a widget showing a texture; only its alpha (UIWidget's) matters here.
public class UITexture : UIWidget
{
}
