// Stand-in for Unity's built-in components (renderers, Animator, AudioSource, colliders, Camera, GUITexture, TextMesh,
// ParticleSystem) and WWW — Unity engine, not on this machine. Nothing is drawn, animated or heard: each keeps its state;
// the colliders and the camera ray do their geometry for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material mat;
		public Material material { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	/// Keeps its parameters; a trigger stays set until ResetTrigger. A copy starts with none, as in Unity.
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		/// The popups' opening clips (Animation/Popup*, no clips here, so they end at once) end with the event OnOpen.
		void Start() { if (runtimeAnimatorController != null && runtimeAnimatorController.name.StartsWith("Popup")) SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver); }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) playing = true; }
	}

	#region Colliders
	/// A collider's box in world space: its centre and size scaled by the object's lossy scale, moved to its position.
	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, c = LocalBox.center, z = LocalBox.size;
				return new Bounds(transform.position + Vector3.Scale(c, s), new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), Math.Abs(z.z * s.z)));
			}
		}
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			hitInfo.point = ray.GetPoint(d);
			hitInfo.distance = d;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class Collider2D : Behaviour
	{
		/// Whether the point, moved into the collider's unscaled local frame, is inside its shape.
		internal virtual bool Inside(Vector2 p, Vector2 scale) { return false; }
		public bool OverlapPoint(Vector2 point)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 s = transform.lossyScale;
			return Inside(point - (Vector2)transform.position, new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center;
		public Vector2 size = Vector2.one;
		internal override bool Inside(Vector2 p, Vector2 s)
		{
			return Math.Abs(p.x - center.x * s.x) <= size.x * s.x / 2 && Math.Abs(p.y - center.y * s.y) <= size.y * s.y / 2;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public Vector2 center;
		public float radius = 0.5f;
		internal override bool Inside(Vector2 p, Vector2 s)
		{
			return (p - new Vector2(center.x * s.x, center.y * s.y)).magnitude <= radius * Math.Max(s.x, s.y);
		}
	}
	#endregion

	/// An orthographic camera: the screen's centre on its position, its height 2 * orthographicSize world units.
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 1f;

		public static Camera main
		{
			get { GameObject go = GameObject.FindWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; }
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			return new Ray(transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0) * unitsPerPixel, Vector3.forward);
		}
	}

	/// Loads `file://` URLs and local paths at once; there is no network on this device.
	public class WWW : CustomYieldInstruction
	{
		public readonly string url;
		public byte[] bytes;
		public string error;

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url.Contains("://") ? null : url;
			if (path == null) error = "no network on this device";
			else if (!File.Exists(path)) error = "Couldn't open file " + path;
			else bytes = File.ReadAllBytes(path);
		}
		public override bool keepWaiting { get { return false; } }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (bytes != null) t.LoadImage(bytes); return t; } }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}
}
