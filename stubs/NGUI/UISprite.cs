// Stand-in for NGUI's UISprite: a sprite of an atlas, held by name, and its flip. Nothing is drawn.
public class UISprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public string spriteName;
	public Flip flip = Flip.Nothing;
}
