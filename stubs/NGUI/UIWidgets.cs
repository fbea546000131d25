// Stand-in for NGUI 3's widgets UIWidget, UILabel, UISprite, UI2DSprite, UITexture and the UIAtlas
// (NGUI, not on this machine). Nothing is drawn: widgets keep their values.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	/// The point of the widget's rectangle at its transform's position.
	public Pivot pivot = Pivot.Center;

	public float alpha { get { return color.a; } set { color.a = value; } }

	/// Puts the widget on whole pixels (the art has no size here to take).
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	/// The corners of the widget's rectangle in world space.
	internal Vector3[] WorldCorners()
	{
		int i = (int)pivot;
		float x0 = -width * (i % 3) / 2f, y0 = -height * (2 - i / 3) / 2f;
		return new[] {
			transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0 + width, y0)),
			transform.TransformPoint(new Vector3(x0, y0 + height)), transform.TransformPoint(new Vector3(x0 + width, y0 + height)) };
	}
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// An atlas of sprites (its art is not on this machine).
public class UIAtlas : MonoBehaviour
{
}
