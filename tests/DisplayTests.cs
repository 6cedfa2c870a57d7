using OpenTK.Graphics.OpenGL;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using Xunit;

namespace OFE.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, and these tests all resize or
	/// reconfigure the one shared window.
	/// </summary>
	[Collection("Engine")]
	public class DisplayTests
	{
		[Fact]
		public void CallsActOnTheWindow()
		{
			Display.WindowTitle = "Renamed";
			Assert.Equal("Renamed", Core.glWindow.Title);

			// Mesa's software renderer on Xvfb offers no swap control, so only turning it off shows.
			Display.VSyncEnabled = false;
			Assert.False(Display.VSyncEnabled);

			Display.EnableAnisotropy();
			// With no argument, EnableAnisotropy asks for 16 samples.
			Assert.Equal(16, Display.AnisotropicSamples);
			Display.DisableAnisotropy();
			Assert.False(Display.AnisotropyEnabled);
			Assert.Equal(0, Display.AnisotropicSamples);
		}

		[Fact]
		public void AnisotropyReachesTheTexturesDrawn()
		{
			Stage stage = new Stage(1f);
			try
			{
				Sprite sprite = new Sprite(stage, Frame.Image("ofe-blue.png", System.Drawing.Color.Blue), 0.5f);
				float samples;
				Display.EnableAnisotropy(8);
				Frame.Draw();
				// The value is read back from GL after a Draw, because that is when the setting
				// reaches the texture.
				GL.BindTexture(TextureTarget.Texture2D, sprite.Texture.glTextureID);
				GL.GetTexParameter(TextureTarget.Texture2D, (GetTextureParameter)ExtTextureFilterAnisotropic.TextureMaxAnisotropyExt, out samples);
				Assert.Equal(8f, samples);
				Display.DisableAnisotropy();
				Frame.Draw();
				GL.BindTexture(TextureTarget.Texture2D, sprite.Texture.glTextureID);
				GL.GetTexParameter(TextureTarget.Texture2D, (GetTextureParameter)ExtTextureFilterAnisotropic.TextureMaxAnisotropyExt, out samples);
				// Disabled shows as 1, GL's value for plain filtering.
				Assert.Equal(1f, samples);
			}
			finally { Display.DisableAnisotropy(); stage.Dispose(); }
		}

		[Fact]
		public void OnRotateIsRaisedOnlyWhenTheOrientationFlips()
		{
			int rotations = 0;
			Display.OnRotate = (sender, e) => rotations++;
			try
			{
				Display.SetSize(640, 360);
				// The window system applies resizes later, so Until polls for them. The message
				// shows the size actually reached.
				Assert.True(Frame.Until(() => Core.glWindow.Width == 640 && Core.glWindow.Height == 360), Core.glWindow.Width + "x" + Core.glWindow.Height);
				// 640x360 is landscape like the 320x240 start, so the orientation has not flipped.
				Assert.Equal(0, rotations);
				Display.SetSize(360, 640);
				Assert.True(Frame.Until(() => Core.glWindow.Width == 360 && Core.glWindow.Height == 640), Core.glWindow.Width + "x" + Core.glWindow.Height);
				Assert.Equal(1, rotations);
				Display.SetSize(320, 240);
				Assert.True(Frame.Until(() => Core.glWindow.Width == 320 && Core.glWindow.Height == 240), Core.glWindow.Width + "x" + Core.glWindow.Height);
				Assert.Equal(2, rotations);
			}
			finally
			{
				Display.OnRotate = null;
				// Later tests expect the 320x240 window.
				Display.SetSize(320, 240);
			}
		}

		[Fact]
		public void LockedAspectRatioKeepsTheWindowInProportion()
		{
			try
			{
				Display.LockAspectRatio(2f);
				Assert.True(Frame.Until(() => Core.glWindow.Width == 2 * Core.glWindow.Height), Core.glWindow.Width + "x" + Core.glWindow.Height);
				Display.SetSize(500, 300);
				// The longer side asked for is kept. 500x300 keeps 500 and gets a height of 500 /
				// 2 = 250.
				Assert.True(Frame.Until(() => Core.glWindow.Width == 500 && Core.glWindow.Height == 250), Core.glWindow.Width + "x" + Core.glWindow.Height);
				Display.SetSize(100, 300);
				// Here 300 is the longer side, so the width becomes 2 * 300 = 600.
				Assert.True(Frame.Until(() => Core.glWindow.Width == 600 && Core.glWindow.Height == 300), Core.glWindow.Width + "x" + Core.glWindow.Height);
			}
			finally
			{
				Display.UnlockAspectRatio();
				Display.SetSize(320, 240);
			}
			// Once unlocked, the window must take a size that is not 2:1 again.
			Assert.True(Frame.Until(() => Core.glWindow.Width == 320 && Core.glWindow.Height == 240), Core.glWindow.Width + "x" + Core.glWindow.Height);
		}

		[Fact]
		public void ViewportScalesTheGameToTheWindow()
		{
			try
			{
				Display.SetViewport(640, 480);
				// A 640x480 viewport on the 320x240 window gives 2 game units per pixel, centred
				// at half the viewport.
				Assert.Equal(new Coord(2, 2), Display.Scale);
				Assert.Equal(new Coord(320, 240), Display.Center);
				Display.SetViewport(240);
				// Given only a height, the width follows a 1024:768 ratio: 240 * 1024 / 768 = 320.
				Assert.Equal(240 * 1024 / 768, Display.Width);
			}
			finally
			{
				Display.SetViewport(320, 240);
			}
		}

		[Fact]
		public void FullScreenTakesTheMonitorsSizeAndComesBack()
		{
			Display.ToggleFullScreen();
			Assert.True(Display.IsFullScreen);
			Assert.True(Frame.Until(() => Core.glWindow.Width == Display.Resolution.X && Core.glWindow.Height == Display.Resolution.Y), Core.glWindow.Width + "x" + Core.glWindow.Height);
			Display.ToggleFullScreen();
			Assert.False(Display.IsFullScreen);
			// The size is set back and awaited so the next test starts at 320x240.
			Assert.Equal(OpenTK.WindowState.Normal, Core.glWindow.WindowState);
			Display.SetSize(320, 240);
			Assert.True(Frame.Until(() => Core.glWindow.Width == 320 && Core.glWindow.Height == 240), Core.glWindow.Width + "x" + Core.glWindow.Height);
		}

		[Fact]
		public void IsOnScreenOnlyRefusesAreasPastOneEdge()
		{
			// The screen is 320x240. Any overlap counts. (-20..-10) lies wholly left of 0, and
			// rows from 241 lie below 240.
			Assert.True(Display.IsOnScreen(-10, -10, 10, 10));
			Assert.True(Display.IsOnScreen(-10, -10, 1000, 1000));
			Assert.False(Display.IsOnScreen(-20, 5, -10, 50));
			Assert.False(Display.IsOnScreen(5, 241, 50, 300));
		}
	}
}
