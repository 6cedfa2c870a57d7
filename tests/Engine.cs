using OpenTK.Graphics.OpenGL;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OFE.Tests
{
	/// <summary>Starts the engine once, in a real window, for every test that draws.</summary>
	public class EngineFixture
	{
		public EngineFixture()
		{
			if (Core.glWindow == null)
				Core.Init("OFE tests", 320, 240);
		}
	}

	[CollectionDefinition("Engine")]
	public class EngineCollection : ICollectionFixture<EngineFixture> { }

	/// <summary>Runs updates and frames as the loop does, and reads back what was drawn.</summary>
	public static class Frame
	{
		public static void Update(int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				Core.glWindow.ProcessEvents();
				Core.Update();
			}
		}

		/// <summary>
		/// Handles the window's events until the condition holds twice in a row (the X server
		/// answers a resize later), for two seconds at most.
		/// </summary>
		public static bool Until(System.Func<bool> condition)
		{
			for (int i = 0, held = 0; i < 100; i++)
			{
				System.Threading.Thread.Sleep(20);
				Core.glWindow.ProcessEvents();
				held = condition() ? held + 1 : 0;
				if (held == 2) return true;
			}
			return false;
		}

		public static void Draw()
		{
			Core.glWindow.ProcessEvents();
			DrawCycle.Draw();
		}

		/// <summary>The colour at a point of the window (top left is 0, 0) in the frame last drawn (Mesa keeps the back buffer after a swap).</summary>
		public static Color Pixel(int x, int y)
		{
			byte[] rgba = new byte[4];
			GL.ReadBuffer(ReadBufferMode.Back);
			GL.ReadPixels(x, Core.glWindow.ClientRectangle.Height - 1 - y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, rgba);
			return new Color(rgba[0] / 255f, rgba[1] / 255f, rgba[2] / 255f, rgba[3] / 255f);
		}

		/// <summary>Writes a plain 8 by 8 image of one colour to the temp folder and gives its path.</summary>
		public static string Image(string name, System.Drawing.Color color)
		{
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), name);
			using (var bitmap = new System.Drawing.Bitmap(8, 8))
			{
				using (var g = System.Drawing.Graphics.FromImage(bitmap))
					g.Clear(color);
				bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			}
			return file;
		}

		public static bool Near(Color a, Color b)
		{
			return System.Math.Abs(a.R - b.R) < 0.02f && System.Math.Abs(a.G - b.G) < 0.02f && System.Math.Abs(a.B - b.B) < 0.02f;
		}
	}
}
