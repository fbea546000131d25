// Stand-ins for small SDK pieces not on this machine: Adobe analytics (ADBMobile, logs each event), TextureScale (resamples a
// texture), and the namespaces Boomlagoon.JSON and P31.TimeUtilities (the game imports them and uses nothing from them).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ADBMobile
{
	public static void TrackCustomEvent(string eventName, Dictionary<string, string> data)
	{
		Debug.Log("Analytics " + eventName + ": " + string.Join(", ", data.Select(d => d.Key + "=" + d.Value)));
	}
}

public static class TextureScale
{
	/// Resizes the texture, each new pixel mixing the four nearest old ones
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color32[] src = tex.GetPixels32();
		int w = tex.width, h = tex.height;
		Color32[] dst = new Color32[newWidth * newHeight];
		for(int y = 0; y < newHeight && src.Length > 0; y++)
		{
			float fy = newHeight > 1 ? (float)y * (h - 1) / (newHeight - 1) : 0;
			int y0 = (int)fy, y1 = Mathf.Min(y0 + 1, h - 1);
			for(int x = 0; x < newWidth; x++)
			{
				float fx = newWidth > 1 ? (float)x * (w - 1) / (newWidth - 1) : 0;
				int x0 = (int)fx, x1 = Mathf.Min(x0 + 1, w - 1);
				dst[y * newWidth + x] = Mix(Mix(src[y0 * w + x0], src[y0 * w + x1], fx - x0), Mix(src[y1 * w + x0], src[y1 * w + x1], fx - x0), fy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels32(dst);
		tex.Apply();
	}

	static Color32 Mix(Color32 a, Color32 b, float t)
	{
		return new Color32((byte)(a.r + (b.r - a.r) * t + 0.5f), (byte)(a.g + (b.g - a.g) * t + 0.5f), (byte)(a.b + (b.b - a.b) * t + 0.5f), (byte)(a.a + (b.a - a.a) * t + 0.5f));
	}
}

namespace Boomlagoon.JSON
{
	internal class Placeholder
	{
	}
}

namespace P31.TimeUtilities
{
	internal class Placeholder
	{
	}
}
