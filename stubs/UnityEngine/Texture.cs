// Stand-in for UnityEngine's Texture and Texture2D (no GPU or renderer here): a texture keeps its name and size;
// LoadImage reads the size from PNG (IHDR) or JPEG (SOF) data, nothing is decoded or drawn.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		int m_Width;
		int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }

		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		/// <summary>Size of a blank placeholder, and of the "?" texture made from data that is not an image.</summary>
		internal const int BlankSize = 8;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
		}

		/// <summary>A blank placeholder texture (an asset that is not here).</summary>
		internal static Texture2D Blank(string name)
		{
			Texture2D t = new Texture2D(BlankSize, BlankSize);
			t.name = name ?? string.Empty;
			return t;
		}

		/// <summary>A texture from image file data (PNG or JPEG); other data gives a blank "?" texture.</summary>
		internal static Texture2D FromBytes(byte[] data, string name)
		{
			Texture2D t = Blank(name);
			t.LoadImage(data);
			return t;
		}

		/// <summary>Takes the image size from PNG or JPEG data. Returns false (size unchanged) for other data.</summary>
		internal bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h)) return false;
			width = w;
			height = h;
			return true;
		}

		internal static bool IsPng(byte[] d)
		{
			return d != null && d.Length >= 8 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47
				&& d[4] == 0x0D && d[5] == 0x0A && d[6] == 0x1A && d[7] == 0x0A;
		}

		static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (IsPng(d))
			{
				// The first chunk is IHDR: length(4) "IHDR"(4) width(4, big-endian) height(4).
				if (d.Length < 24 || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
				w = BE32(d, 16);
				h = BE32(d, 20);
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				// JPEG: walk the markers to a start-of-frame (SOF0..SOF15 except DHT/JPG/DAC).
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m == 0xFF) { i++; continue; }
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					if (m == 0xD9 || len < 2) return false;
					i += 2 + len;
				}
			}
			return false;
		}

		static int BE32(byte[] d, int o)
		{
			return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
		}
	}
}
