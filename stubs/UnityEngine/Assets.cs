// Stand-in for the Unity engine: assets (Material, Shader, textures with PNG encoding, TextAsset, clips) and yield instructions.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		internal Shader(string name)
		{
			objName = name;
		}

		public static Shader Find(string name)
		{
			// Gives a new Shader for any name, unlike Unity, which returns null when no shader of
			// that name is found.
			return new Shader(name);
		}
	}

	public sealed class Material : Object
	{
		internal Shader shader;
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			objName = "Material";
		}

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.colors = new Dictionary<string, Color>(colors);
			m.textures = new Dictionary<string, Texture>(textures);
			m.offsets = new Dictionary<string, Vector2>(offsets);
			return m;
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				textures.TryGetValue("_MainTex", out t);
				return t;
			}
			set { textures["_MainTex"] = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;

		public int width { get { return w; } }

		public int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		internal Color[] pixels;

		internal Texture2D(int width, int height)
		{
			w = width;
			h = height;
			objName = "";
		}

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.pixels = pixels == null ? null : (Color[])pixels.Clone();
			return t;
		}

		private Color[] Pixels
		{
			get
			{
				if (pixels == null)
				{
					pixels = new Color[w * h];
				}
				return pixels;
			}
		}

		// Pixels outside the texture read as clear and are not written.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[Math.Max(0, blockWidth * blockHeight)];
			Color[] p = Pixels;
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int px = x + i;
					int py = y + j;
					if (px >= 0 && py >= 0 && px < w && py < h)
					{
						result[j * blockWidth + i] = p[py * w + px];
					}
				}
			}
			return result;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			Color[] p = Pixels;
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int px = x + i;
					int py = y + j;
					int k = j * blockWidth + i;
					if (px >= 0 && py >= 0 && px < w && py < h && k < colors.Length)
					{
						p[py * w + px] = colors[k];
					}
				}
			}
		}

		/// <summary>
		/// Empty here because GetPixels and EncodeToPNG read the pixel array directly, whereas
		/// Unity needs Apply to upload changes to the graphics card.
		/// </summary>
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			Color[] p = Pixels;
			MemoryStream raw = new MemoryStream();
			for (int row = h - 1; row >= 0; row--)
			{
				raw.WriteByte(0);
				for (int i = 0; i < w; i++)
				{
					Color c = p[row * w + i];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(zs);
			}
			MemoryStream png = new MemoryStream();
			png.Write(PngSignature, 0, PngSignature.Length);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, (uint)w);
			WriteBE(ihdr, 4, (uint)h);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		internal static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f);
		}

		private static void WriteBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBE(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, head.Length);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
			crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBE(tail, 0, crc);
			s.Write(tail, 0, tail.Length);
		}

		private static uint[] crcTable;

		private static uint Crc32(byte[] data, int offset, int count, uint crc)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = offset; i < offset + count; i++)
			{
				crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		// A texture of the given image bytes: size and pixels from a PNG (else an 8x8 clear texture).
		internal static Texture2D FromImageBytes(byte[] bytes)
		{
			int width = 8;
			int height = 8;
			if (bytes != null && bytes.Length >= 24)
			{
				bool isPng = true;
				for (int i = 0; i < PngSignature.Length; i++)
				{
					isPng &= bytes[i] == PngSignature[i];
				}
				if (isPng)
				{
					width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
					height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
				}
			}
			Texture2D t = new Texture2D(width, height);
			try
			{
				t.pixels = DecodePng(bytes, width, height);
			}
			catch (Exception)
			{
				t.pixels = null;
			}
			return t;
		}

		// Pixels of a non-interlaced 8-bit PNG (grey, RGB, grey+alpha, RGBA); null for other kinds.
		private static Color[] DecodePng(byte[] b, int width, int height)
		{
			if (b == null || b.Length < 33 || b[1] != PngSignature[1] || b[24] != 8 || b[28] != 0)
			{
				return null;
			}
			int colorType = b[25];
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0)
			{
				return null;
			}
			MemoryStream idat = new MemoryStream();
			int at = PngSignature.Length;
			while (at + 8 <= b.Length)
			{
				int n = (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
				string type = System.Text.Encoding.ASCII.GetString(b, at + 4, 4);
				if (type == "IDAT")
				{
					idat.Write(b, at + 8, n);
				}
				at += 12 + n;
			}
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
			{
				zs.CopyTo(raw);
			}
			byte[] data = raw.ToArray();
			int stride = width * channels;
			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			Color[] result = new Color[width * height];
			for (int row = 0; row < height; row++)
			{
				int filter = data[row * (stride + 1)];
				Array.Copy(data, row * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int left = i >= channels ? cur[i - channels] : 0;
					int up = prev[i];
					int upLeft = i >= channels ? prev[i - channels] : 0;
					int add = filter == 1 ? left : filter == 2 ? up : filter == 3 ? (left + up) / 2 : filter == 4 ? Paeth(left, up, upLeft) : 0;
					cur[i] = (byte)(cur[i] + add);
				}
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int k = x * channels;
					float g = cur[k] / 255f;
					Color c = channels == 1 ? new Color(g, g, g, 1f)
						: channels == 2 ? new Color(g, g, g, cur[k + 1] / 255f)
						: channels == 3 ? new Color(g, cur[k + 1] / 255f, cur[k + 2] / 255f, 1f)
						: new Color(g, cur[k + 1] / 255f, cur[k + 2] / 255f, cur[k + 3] / 255f);
					result[y * width + x] = c;
				}
				byte[] swap = prev;
				prev = cur;
				cur = swap;
			}
			return result;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}

	public sealed class TextAsset : Object
	{
		internal string content;

		internal TextAsset(string name, string text)
		{
			objName = name;
			content = text;
		}

		public string text { get { return content; } }

		// the tree loaders parse txt.ToString(): a TextAsset's string is its text
		public override string ToString()
		{
			return content;
		}
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip(string name)
		{
			objName = name;
		}
	}

	public sealed class AnimationClip : Object
	{
		internal AnimationClip(string name)
		{
			objName = name;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unity exposes isDone on an AsyncOperation; this stub keeps only an internal flag.
		/// </summary>
		internal bool done;
	}
}
