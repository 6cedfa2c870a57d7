using System;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using TorvoTro.OFE.GUI;
using TorvoTro.OFE.Input;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class GuiTests
	{
		static readonly string skin = Frame.Image("ofe-skin.png", System.Drawing.Color.White);

		// Sizes are given here, as a game's Font would measure them.
		static MenuItem item(float width, float height = 20f)
		{
			MenuItem m = new MenuItem("item", new Font("DejaVu Sans", 12));
			m.Width = width;
			m.Height = height;
			return m;
		}

		// A press and a release an update apart, as the mouse reads the button's state each update.
		static void click(int x, int y)
		{
			// Each press and release is its own update, because the mouse reads button state once
			// per update.
			MouseTests.Xdo("mousedown 1", x, y);
			Frame.Update();
			MouseTests.Xdo("mouseup 1");
			Frame.Update();
		}

		[Fact]
		public void AMenuOpensAtAPointTakesAClickOnAnItemAndClosesOnAClickOutside()
		{
			// The count lets the test check that the closed menu leaves no graphic behind.
			int graphics = Stage.GUI.graphics.Count;
			Mouse.Default.IsActive = true;
			MenuItem second = item(80);
			DropDownMenu menu = new DropDownMenu(skin, 40, 30, item(60), second, item(50));
			object sender = null;
			menu.OnClick += (s, e) => sender = s;
			menu.BackgroundHue = Color.Red;
			try
			{
				Frame.Update();
				// Width is the widest item plus 5 on each side: 80 + 10 = 90. Height is three rows
				// of 20 plus 10 = 70.
				Assert.Equal(90f, menu.Width);
				Assert.Equal(70f, menu.Height);
				Frame.Draw();
				// (85, 65) lies inside the box, which spans 40..130 by 30..100.
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(85, 65)));

				// The second item spans y 55..75 (30 + 5 padding + 20 for the first item), so (60,
				// 62) hits it.
				click(60, 62);
				Assert.Same(second, sender);
				// A click on an item leaves the menu open and focused.
				Assert.True(menu.HasFocus);

				click(250, 200);
				Assert.False(menu.HasFocus);
				// Closing removes the box and every item from the GUI stage.
				Assert.Equal(graphics, Stage.GUI.graphics.Count);
			}
			finally { menu.Dispose(); Mouse.Default.IsActive = false; Widget.Focus = null; }
		}

		[Fact]
		public void TheBoxFitsTheItemsAndTheItemsFollowTheAlignment()
		{
			MenuItem a = item(60), b = item(80), c = item(100, 10);
			DropDownMenu menu = new DropDownMenu(skin, 40, 30, a, b);
			try
			{
				Frame.Update();
				Assert.Equal(45f, a.AbsolutePosition.X);
				Assert.Equal(new Coord(45f, 55f), b.AbsolutePosition);

				menu.Alignment = Font.Align.Center;
				Frame.Update();
				// With centre alignment the position is the item's anchor, the middle of the inner
				// area: 40 + 5 + 80 / 2 = 85.
				Assert.Equal(40f + 45f, b.AbsolutePosition.X);
				Assert.Equal(Font.Align.Center, b.Alignment);
				menu.Alignment = Font.Align.Right;
				Frame.Update();
				// With right alignment the anchor is the inner right edge: 40 + 90 - 5 = 125.
				Assert.Equal(40f + 85f, a.AbsolutePosition.X);

				menu.AddMenuItem(c);
				// An added item takes the menu's current alignment.
				Assert.Equal(Font.Align.Right, c.Alignment);
				// c is 100 wide, so 100 + 10 = 110. The heights add up to 20 + 20 + 10 + 10 = 60.
				Assert.Equal(new Coord(110f, 60f), new Coord(menu.Width, menu.Height));
				menu.RemoveMenuItem(a, c);
				// Only b is left: 80 + 10 by 20 + 10.
				Assert.Equal(new Coord(90f, 30f), new Coord(menu.Width, menu.Height));
				Assert.Single(menu.MenuItems);
			}
			finally { menu.Dispose(); a.Dispose(); c.Dispose(); Widget.Focus = null; }
		}

		[Fact]
		public void ARemovedItemIsNeitherDrawnNorReported()
		{
			int graphics = Stage.GUI.graphics.Count;
			Mouse.Default.IsActive = true;
			MenuItem removed = item(80);
			DropDownMenu menu = new DropDownMenu(skin, 100, 100, item(60), removed);
			object sender = null;
			menu.OnClick += (s, e) => sender = s;
			try
			{
				Frame.Update();
				menu.RemoveMenuItem(removed);
				Frame.Update();
				// The box and the one item left make two graphics.
				Assert.Equal(graphics + 2, Stage.GUI.graphics.Count);
				// Where the item, laid out at (5, 25) in the menu, would stand at the top level.
				click(10, 30);
				Assert.Null(sender);
			}
			finally { menu.Dispose(); removed.Dispose(); Mouse.Default.IsActive = false; Widget.Focus = null; }
		}

		[Fact]
		public void TheMenuIsKeptInsideTheTitleSafeArea()
		{
			// At (310, 230) the 90x50 box would run past the 320x240 screen.
			DropDownMenu low = new DropDownMenu(skin, 310, 230, item(80), item(80));
			DropDownMenu high = new DropDownMenu(skin, -50, -50, item(80));
			Widget.Focus = null;
			Rectangle safe = Stage.GUI.TitleSafe;
			try
			{
				Widget.Focus = low;
				Frame.Update();
				// The box's right edge (90 wide, its padding included) meets the safe area's.
				Assert.Equal(safe.Right - 90f, low.X);
				// Two 20-high items plus 5 padding on each side make 50.
				Assert.Equal(safe.Bottom - 50f, low.Y);

				Widget.Focus = high;
				Frame.Update();
				// A menu placed past the top-left is pulled to the safe area's corner.
				Assert.Equal(new Coord(safe.Left, safe.Top), new Coord(high.X, high.Y));
			}
			finally { low.Dispose(); high.Dispose(); Widget.Focus = null; }
		}

		[Fact]
		public void AMenuThatLosesTheFocusClosesWithItsItemsAndBox()
		{
			int graphics = Stage.GUI.graphics.Count;
			DropDownMenu first = new DropDownMenu(skin, 10, 10, item(40));
			Frame.Update();
			// One box plus one item.
			Assert.Equal(graphics + 2, Stage.GUI.graphics.Count);

			// A second menu takes the focus, so the first one closes.
			DropDownMenu second = new DropDownMenu(skin, 100, 10);
			Frame.Update();
			// The empty second menu adds only its box, and the first menu's box and item are gone.
			Assert.Equal(graphics + 1, Stage.GUI.graphics.Count);
			Assert.True(second.HasFocus);
			second.Dispose();
			Assert.Equal(graphics, Stage.GUI.graphics.Count);
			// Disposing the focused menu clears the focus.
			Assert.Null(Widget.Focus);
		}
	}
}
