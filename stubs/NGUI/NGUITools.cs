// Stand-in for NGUI 3's NGUITools, NGUIMath and UIRoot (NGUI, not on this machine).
using UnityEngine;

public static class NGUITools
{
	/// Volume of the sounds played through PlaySound (0 mutes them).
	public static float soundVolume = 1f;

	/// A new empty object under the parent, with an identity local transform.
	public static GameObject AddChild(GameObject parent) { return Attach(parent, new GameObject()); }

	/// An instance of the prefab under the parent; as in NGUI its local transform is reset (position zero,
	/// no rotation, scale one) and it takes the parent's layer. Its name keeps Unity's "(Clone)".
	public static GameObject AddChild(GameObject parent, GameObject prefab) { return Attach(parent, Object.Instantiate(prefab)); }

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return go;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	/// A child object "Sprite" holding a UISprite of the atlas, drawn above the widgets already under go.
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
		GameObject child = AddChild(go);
		child.name = "Sprite";
		UISprite s = child.AddComponent<UISprite>();
		s.atlas = atlas;
		s.spriteName = spriteName;
		s.depth = depth;
		return s;
	}

	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
	public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	/// Plays the clip once through an AudioSource on the UI camera's object (added when missing); no clip or
	/// no volume plays nothing and returns null.
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		Camera cam = UICamera.mainCamera;
		if (clip == null || volume < 0.01f || cam == null) return null;
		AudioSource source = cam.GetComponent<AudioSource>();
		if (source == null) source = cam.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}
}

public static class NGUIMath
{
	/// The box around the widgets under content (content included), in relativeTo's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		Bounds b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		bool first = true;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
			foreach (Vector3 corner in w.WorldCorners())
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (first) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
				first = false;
			}
		return b;
	}
}

public class UIRoot : MonoBehaviour
{
	/// NGUI's pixel-perfect root: one unit of its space is one screen pixel for a camera of orthographicSize 1.
	void Awake()
	{
		float scale = 2f / Screen.height;
		transform.localScale = new Vector3(scale, scale, scale);
	}

	/// Units of the root's space per screen pixel.
	public static float GetPixelSizeAdjustment(GameObject go) { return 1f; }
}
