// Stand-in for Unity's asset types (Texture, Texture2D with a pixel buffer and a real PNG codec, Sprite, AudioClip,
// Material, RuntimeAnimatorController) — Unity engine, not on this machine. The art has no files: placeholders are blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	/// Pixels run row by row from the bottom left, as in Unity.
	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;

		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color32[w * h]; }
		/// <summary>
		/// The mipmap flag is ignored and the format is only stored, while Unity builds a mip chain
		/// when asked; pixels are always kept as Color32.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color32[w * h]; return true; }
		/// <summary>
		/// An empty body here, while Unity's Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		/// There is no screen to read: the area reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = destY; y < Math.Min(h, destY + (int)source.height); y++)
				for (int x = destX; x < Math.Min(w, destX + (int)source.width); x++)
					pixels[y * w + x] = new Color32(0, 0, 0, 255);
		}

		#region PNG
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = pixels[y * w + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			Be(ihdr, 0, w); Be(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// Reads an 8-bit, non-interlaced grey, grey+alpha, RGB or RGBA PNG; the texture takes its size.
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage also reads JPG data; here anything without the PNG marker returns
			// false and leaves size and pixels unchanged.
			if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			int iw = 0, ih = 0, type = 0, depth = 0, interlace = 0;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = Be(data, p);
				string name = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (name == "IHDR") { iw = Be(data, p + 8); ih = Be(data, p + 12); depth = data[p + 16]; type = data[p + 17]; interlace = data[p + 20]; }
				else if (name == "IDAT") idat.Write(data, p + 8, len);
				p += 12 + len;
			}
			int bpp = type == 0 ? 1 : type == 4 ? 2 : type == 2 ? 3 : type == 6 ? 4 : 0;
			if (bpp == 0 || depth != 8 || interlace != 0) return false;
			idat.Position = 0;
			var raw = new MemoryStream();
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = iw * bpp;
			var prev = new byte[stride];
			var img = new Color32[iw * ih];
			for (int y = 0; y < ih; y++)
			{
				int f = b[y * (stride + 1)];
				var row = new byte[stride];
				Array.Copy(b, y * (stride + 1) + 1, row, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? row[i - bpp] : 0, u = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int pa = Math.Abs(u - c), pb = Math.Abs(a - c), pc = Math.Abs(a + u - 2 * c);
					int pred = f == 1 ? a : f == 2 ? u : f == 3 ? (a + u) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? u : c) : 0;
					row[i] = (byte)(row[i] + pred);
				}
				for (int x = 0; x < iw; x++)
				{
					int o = x * bpp;
					img[(ih - 1 - y) * iw + x] = bpp < 3 ? new Color32(row[o], row[o], row[o], bpp == 2 ? row[o + 1] : (byte)255)
						: new Color32(row[o], row[o + 1], row[o + 2], bpp == 4 ? row[o + 3] : (byte)255);
				}
				prev = row;
			}
			w = iw; h = ih; pixels = img;
			return true;
		}

		static int Be(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
		static void Be(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[data.Length + 8];
			Be(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < b.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(b, 0, b.Length);
			var c = new byte[4];
			Be(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
		#endregion
	}

	/// <summary>
	/// Sprite and AudioClip hold nothing here, while Unity's keep a texture and rect, or samples
	/// and a length.
	/// </summary>
	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public int renderQueue = 2000;
	}

	public class RuntimeAnimatorController : Object { }
}
