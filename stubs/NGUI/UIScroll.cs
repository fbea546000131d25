// Stand-in for NGUI 3's UIScrollView, UIDragScrollView, SpringPanel, UIGrid, UICenterOnChild and UICenterOnClick
// (NGUI, not on this machine). A scroll view moves its own transform; the middle of the view (NGUI's panel clip
// centre) is the origin of the scroll view's parent.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	/// Moves the contents by this offset.
	public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }

	/// Called when a touch on the contents is released.
	public System.Action onDragFinished;

	/// A touch going down or up on the contents. The player only taps, and a tap without a drag moves nothing.
	public void Press(bool pressed) { if (!pressed && onDragFinished != null) onDragFinished(); }

	/// A touch dragging the contents; the player has no drags, so there is no drag delta to follow.
	public void Drag() { }
}

/// Passes the touches on its object to a scroll view.
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed) { if (enabled && scrollView != null) scrollView.Press(pressed); }
	void OnDrag(Vector2 delta) { if (enabled && scrollView != null) scrollView.Drag(); }
}

/// Springs its object's local position to a target, in real time.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;
	float last;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.last = Time.realtimeSinceStartup;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		Vector3 p = Vector3.Lerp(transform.localPosition, target, 1f - (float)System.Math.Exp(-strength * (now - last)));
		last = now;
		if ((p - target).sqrMagnitude < 0.25f) { p = target; enabled = false; }
		transform.localPosition = p;
	}
}

/// Lays its children out in a row or a column, one cell apart, the first at the grid's origin.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// Inactive children take no cell.
	public bool hideInactive = true;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform c in transform)
		{
			if (hideInactive && !c.gameObject.activeSelf) continue;
			float z = c.localPosition.z;
			c.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, 0f, z) : new Vector3(0f, -cellHeight * i, z);
			i++;
		}
	}
}

/// Springs the scroll view (in its parents, or else its own object) so that one of its children is in the middle.
public class UICenterOnChild : MonoBehaviour
{
	/// The child in the middle, or springing there.
	public GameObject centeredObject { get; private set; }

	void OnEnable() { Recenter(); }

	/// Centres the active child nearest to the middle.
	public void Recenter()
	{
		Transform best = null;
		float min = float.MaxValue;
		foreach (Transform c in transform)
		{
			float d = Offset(c).sqrMagnitude;
			if (c.gameObject.activeSelf && d < min) { min = d; best = c; }
		}
		if (best != null) CenterOn(best);
	}

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
		Transform view = View();
		SpringPanel.Begin(view.gameObject, view.localPosition - Offset(target), 8f);
	}

	Transform View()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		return sv == null ? transform : sv.transform;
	}

	/// Where t is from the middle of the view, in the space the view moves in.
	Vector3 Offset(Transform t)
	{
		Transform p = View().parent;
		Vector3 v = p == null ? t.position : p.InverseTransformPoint(t.position);
		return new Vector3(v.x, v.y, 0f);
	}
}

/// A tap on its object centres it in the UICenterOnChild above it.
public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		UICenterOnChild center = transform.parent == null ? null : transform.parent.GetComponentInParent<UICenterOnChild>();
		if (center != null) center.CenterOn(transform);
	}
}
