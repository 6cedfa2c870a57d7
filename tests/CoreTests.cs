using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class CoreTests
	{
		[Fact]
		public void StartOpensAWindowAndDrawsTheBackground()
		{
			Assert.NotNull(Core.glWindow);
			Assert.True(Core.glWindow.glVersionMajor >= 2);
			Assert.Equal(320, Display.Width);
			Assert.Equal(240, Display.Height);
			Assert.Equal(320, Core.glWindow.Width);

			Display.BackgroundColor = new Color(0, 1, 0);
			Frame.Draw();
			Assert.True(Frame.Near(new Color(0, 1, 0), Frame.Pixel(160, 120)));
			// Other tests in the collection compare pixels against black, so the default
			// background is put back.
			Display.BackgroundColor = Color.Black;
		}
	}
}
