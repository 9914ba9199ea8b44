// Stand-in for the Unity engine: Texture, Texture2D (pixels kept in memory, EncodeToPNG writes a
// real PNG file of them), RenderTexture (size and format only, nothing is drawn into it), Sprite
// and the texture enums.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGBHalf = 2,
		Default = 7,
		DefaultHDR = 9
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		internal int w, h;

		public int width { get { return w; } }

		public int height { get { return h; } }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		static Texture2D white;
		readonly TextureFormat textureFormat;
		Color[] pixels;

		public Texture2D (int width, int height) : this (width, height, TextureFormat.ARGB32, true) { }

		public Texture2D (int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			textureFormat = format;
			pixels = new Color[width * height];
			for (var i = 0; i < pixels.Length; i++)
				pixels[i] = Color.black;
		}

		public static Texture2D whiteTexture {
			get {
				if (white == null) {
					white = new Texture2D (4, 4);
					for (var i = 0; i < white.pixels.Length; i++)
						white.pixels[i] = Color.white;
				}
				return white;
			}
		}

		// rows run from the bottom of the texture up, as in Unity
		public Color[] GetPixels () { return (Color[])pixels.Clone (); }

		public void SetPixels (Color[] colors) { pixels = (Color[])colors.Clone (); }

		// uploads to the graphics card in Unity; nothing to do here
		public void Apply () { }

		// the rendering is not rebuilt, so what is read from the screen or RenderTexture.active is
		// the empty black image
		public void ReadPixels (Rect source, int destX, int destY)
		{
			for (var y = 0; y < (int)source.height; y++)
				for (var x = 0; x < (int)source.width; x++)
					if (destX + x >= 0 && destX + x < w && destY + y >= 0 && destY + y < h)
						pixels[(destY + y) * w + destX + x] = Color.black;
		}

		public byte[] EncodeToPNG ()
		{
			var alpha = textureFormat != TextureFormat.RGB24;
			var channels = alpha ? 4 : 3;
			var raw = new MemoryStream ();
			using (var z = new ZLibStream (raw, CompressionLevel.Optimal, true)) {
				var row = new byte[1 + w * channels];
				for (var y = h - 1; y >= 0; y--) {
					for (var x = 0; x < w; x++) {
						Color32 c = pixels[y * w + x];
						var o = 1 + x * channels;
						row[o] = c.r;
						row[o + 1] = c.g;
						row[o + 2] = c.b;
						if (alpha)
							row[o + 3] = c.a;
					}
					z.Write (row, 0, row.Length);
				}
			}
			var png = new MemoryStream ();
			png.Write (new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var header = new byte[13];
			BigEndian (header, 0, (uint)w);
			BigEndian (header, 4, (uint)h);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			Chunk (png, "IHDR", header);
			Chunk (png, "IDAT", raw.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		static void BigEndian (byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void Chunk (Stream png, string type, byte[] data)
		{
			var chunk = new byte[8 + data.Length + 4];
			BigEndian (chunk, 0, (uint)data.Length);
			for (var i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy (data, 0, chunk, 8, data.Length);
			BigEndian (chunk, 8 + data.Length, Crc32 (chunk, 4, 4 + data.Length));
			png.Write (chunk, 0, chunk.Length);
		}

		static uint Crc32 (byte[] data, int offset, int count)
		{
			var crc = 0xFFFFFFFFu;
			for (var i = offset; i < offset + count; i++) {
				crc ^= data[i];
				for (var k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture (int width, int height, int depth) : this (width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture (int width, int height, int depth, RenderTextureFormat format)
		{
			w = width;
			h = height;
			this.format = format;
		}

		public RenderTextureFormat format { get; set; }

		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary (int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture (width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary (RenderTexture temp) { }
	}

	public sealed class Sprite : Object
	{
	}
}
