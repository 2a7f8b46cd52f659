// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture and their enums): textures are kept as
// pixel arrays in memory; nothing is uploaded or drawn. EncodeToPNG writes a real PNG of the pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Textures keep their pixels as a Color32 array in memory, bottom row first, and nothing
	/// reaches a graphics device. EncodeToPNG and LoadImage convert between that array and PNG
	/// bytes. There is no GetPixel or GetPixels to read pixels back, unlike the engine.
	/// </summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] m_Pixels;
		TextureFormat m_Format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipmap is ignored and no mip levels are kept, where the engine builds a mip chain when
		/// it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Format = format;
			m_Pixels = new Color32[m_Width * m_Height];
		}

		public TextureFormat format { get { return m_Format; } }

		static Texture2D s_White, s_Black;

		public static Texture2D whiteTexture
		{
			get
			{
				if ((object)s_White == null) s_White = Filled("UnityWhite", new Color32(255, 255, 255, 255));
				return s_White;
			}
		}

		public static Texture2D blackTexture
		{
			get
			{
				if ((object)s_Black == null) s_Black = Filled("UnityBlack", new Color32(0, 0, 0, 255));
				return s_Black;
			}
		}

		static Texture2D Filled(string name, Color32 c)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			t.name = name;
			for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
			return t;
		}

		public void SetPixel(int x, int y, Color color)
		{
			// Coordinates outside the texture are dropped here, whatever wrapMode says, where the
			// engine clamps or repeats them by the texture's wrap mode.
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		// Pixels live in memory only, so there is nothing to upload.
		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		public bool Resize(int width, int height)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Pixels = new Color32[m_Width * m_Height];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			m_Format = format;
			return Resize(width, height);
		}

		// Reads the active render target; nothing is drawn here, so the area reads back blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					SetPixel(destX + x, destY + y, Color.clear);
		}

		// Lays the textures out in rows no wider than maximumAtlasSize, copies their pixels in and returns each one's
		// place as a rect in 0..1 of the atlas.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			// makeNoLongerReadable is ignored, so the atlas pixels stay readable in memory, where
			// the engine drops its readable copy when the flag is true.
			int n = textures.Length;
			int[] px = new int[n], py = new int[n];
			int x = 0, y = 0, rowHeight = 0, atlasW = 0;
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				int tw = t == null ? 0 : t.m_Width, th = t == null ? 0 : t.m_Height;
				if (x > 0 && x + tw > maximumAtlasSize)
				{
					y += rowHeight + padding;
					x = 0;
					rowHeight = 0;
				}
				px[i] = x;
				py[i] = y;
				x += tw + padding;
				rowHeight = Math.Max(rowHeight, th);
				atlasW = Math.Max(atlasW, px[i] + tw);
			}
			int atlasH = y + rowHeight;
			Resize(Math.Max(1, atlasW), Math.Max(1, atlasH));

			Rect[] rects = new Rect[n];
			for (int i = 0; i < n; i++)
			{
				Texture2D t = textures[i];
				if (t == null) continue;
				for (int ty = 0; ty < t.m_Height; ty++)
					Array.Copy(t.m_Pixels, ty * t.m_Width, m_Pixels, (py[i] + ty) * m_Width + px[i], t.m_Width);
				rects[i] = new Rect((float)px[i] / m_Width, (float)py[i] / m_Height, (float)t.m_Width / m_Width, (float)t.m_Height / m_Height);
			}
			return rects;
		}

		// A PNG (8-bit RGBA, no interlace, filter 0 on each row) of the pixels; rows go top first as PNG wants.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)m_Width);
			WriteBigEndian(header, 4, (uint)m_Height);
			header[8] = 8;	// bit depth
			header[9] = 6;	// colour type: RGBA
			WriteChunk(png, "IHDR", header);

			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + m_Width * 4];
				for (int y = m_Height - 1; y >= 0; y--)
				{
					row[0] = 0;
					for (int x = 0; x < m_Width; x++)
					{
						Color32 c = m_Pixels[y * m_Width + x];
						int o = 1 + x * 4;
						row[o] = c.r;
						row[o + 1] = c.g;
						row[o + 2] = c.b;
						row[o + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads a PNG of 8-bit RGBA or RGB (not interlaced, filter types 0-4) into this texture, as WWW.texture does with
		// the bytes it got; any other data gives false and leaves the texture as it was.
		internal bool LoadImage(byte[] data)
		{
			// Only PNG bytes are read here. JPG data, which the engine's LoadImage also accepts,
			// gives false.
			if (data == null || data.Length < 8 + 25 || data[0] != 0x89 || data[1] != 0x50 || data[2] != 0x4E || data[3] != 0x47)
				return false;
			int w = 0, h = 0, channels = 0;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = (int)ReadBigEndian(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length + 4 > data.Length) return false;
				if (type == "IHDR")
				{
					w = (int)ReadBigEndian(data, body);
					h = (int)ReadBigEndian(data, body + 4);
					byte depth = data[body + 8], colourType = data[body + 9], interlace = data[body + 12];
					if (depth != 8 || interlace != 0) return false;
					if (colourType == 6) channels = 4;
					else if (colourType == 2) channels = 3;
					else return false;
				}
				else if (type == "IDAT")
					idat.Write(data, body, length);
				else if (type == "IEND")
					break;
				pos = body + length + 4;
			}
			if (channels == 0 || w <= 0 || h <= 0) return false;

			int stride = w * channels;
			byte[] raw = new byte[(stride + 1) * h];
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				{
					int read = 0, n;
					while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
					if (read < raw.Length) return false;
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}

			byte[] prev = new byte[stride], cur = new byte[stride];
			Color32[] pixels = new Color32[w * h];
			for (int row = 0; row < h; row++)
			{
				int o = row * (stride + 1);
				byte filter = raw[o];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int x = raw[o + 1 + i];
					switch (filter)
					{
						case 0: break;
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) / 2; break;
						case 4:
							int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
							x += (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c);
							break;
						default: return false;
					}
					cur[i] = (byte)x;
				}
				int y = h - 1 - row;	// PNG rows go top first, texture rows bottom first
				for (int px = 0; px < w; px++)
				{
					int s = px * channels;
					pixels[y * w + px] = new Color32(cur[s], cur[s + 1], cur[s + 2], channels == 4 ? cur[s + 3] : (byte)255);
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			m_Width = w;
			m_Height = h;
			m_Pixels = pixels;
			return true;
		}

		static uint ReadBigEndian(byte[] buffer, int offset)
		{
			return (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream output, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			output.Write(head, 0, 8);
			output.Write(data, 0, data.Length);
			uint crc = Crc32(0xFFFFFFFFu, head, 4, 4);
			crc = Crc32(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc);
			output.Write(tail, 0, 4);
		}

		static uint[] s_CrcTable;

		static uint Crc32(uint crc, byte[] data, int offset, int count)
		{
			if (s_CrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_CrcTable = table;
			}
			for (int i = offset; i < offset + count; i++)
				crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		// The render target that ReadPixels reads from (null is the screen).
		public static RenderTexture active { get; set; }

		// Nothing is held on a device, so there is nothing to free.
		public void Release() { }
	}
}
