// Stand-in for UnityEngine.Texture2D (Unity 3): a pixel array in memory.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private readonly int w;
		private readonly int h;
		private readonly Color[] pixels;
		public TextureFormat format;
		public TextureWrapMode wrapMode;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, w, h, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
				}
			}
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[y * w + x];
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Compress(bool highQuality)
		{
		}
	}
}
