using System.Diagnostics;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using TorvoTro.OFE.Input;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class MouseTests
	{
		/// <summary>Runs xdotool against the X display of the test window; x and y are window points.</summary>
		internal static void Xdo(string args, int x = -1, int y = -1)
		{
			// The default -1 means "do not move the pointer", so only non-negative points move it.
			if (x >= 0)
			{
				// xdotool works in screen pixels, so the window point is converted first.
				System.Drawing.Point p = Core.glWindow.PointToScreen(new System.Drawing.Point(x, y));
				// The move comes before the action in the same call, so the press lands at that
				// point.
				args = "mousemove " + p.X + " " + p.Y + " " + args;
			}
			using (Process xdo = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
				xdo.WaitForExit();
			// The pause lets the events reach the window before the caller's next update reads
			// them.
			System.Threading.Thread.Sleep(50);
		}

		static void reset(Mouse mouse)
		{
			// The cursor is disposed, shown and deactivated so each test starts from the same
			// mouse.
			if (mouse.Cursor != null)
				mouse.Cursor.Dispose();
			mouse.Cursor = null;
			mouse.Show();
			mouse.IsActive = false;
		}

		[Fact]
		public void PointerMovesClicksAndWheelReachTheDefaultMouseAndTheCursorFollows()
		{
			Mouse mouse = Mouse.Default;
			mouse.Show(Frame.Image("ofe-cursor.png", System.Drawing.Color.Red));
			try
			{
				Xdo("", 100, 80);
				Frame.Update();
				// Mouse coordinates are game units: window pixels times Display.Scale.
				Assert.Equal(100 * Display.Scale.X, mouse.X);
				Assert.Equal(80 * Display.Scale.Y, mouse.Y);
				Assert.True(mouse.IsOnScreen);
				// The cursor sprite stands on the System stage, at that stage's mouse position.
				Assert.Equal(Stage.System.Mouse.X, mouse.Cursor.X);
				Assert.Equal(Stage.System.Mouse.Y, mouse.Cursor.Y);
				Assert.True(mouse.Cursor.IsActive);
				Frame.Draw();
				// A point 3 pixels right of and below the pointer falls on the drawn cursor.
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(103, 83)));

				Xdo("mousedown 1");
				Frame.Update();
				Assert.True(mouse.Pressed(Mouse.Button.Left));
				Xdo("mouseup 1");
				Frame.Update();
				// LeftClick is true on the update the button is released.
				Assert.True(mouse.LeftClick());

				// X wheel steps arrive as buttons 4 (up) and 5 (down).
				Xdo("click 4");
				Frame.Update();
				Assert.True(mouse.ScrolledUp);
				Xdo("click 5");
				Frame.Update();
				Assert.True(mouse.ScrolledDown);
				// Off the window the next update reports no scroll.
				mouse.AbsolutePosition = new CoordInt(-5, -5);
				Frame.Update();
				Assert.False(mouse.ScrolledDown);
			}
			finally { reset(mouse); }
		}

		[Fact]
		public void SettingXAndYPutsThePointerAtThatPointOfTheWindow()
		{
			Mouse mouse = Mouse.Default;
			mouse.X = 150 * Display.Scale.X;
			mouse.Y = 90 * Display.Scale.Y;
			// Warping the pointer goes through the window system, so the test polls until it
			// lands.
			Assert.True(Frame.Until(() => mouse.X == 150 * Display.Scale.X && mouse.Y == 90 * Display.Scale.Y), mouse.X + ", " + mouse.Y);
		}

		[Fact]
		public void ASecondMouseIsGivenThePointersPosition()
		{
			Mouse second = new Mouse(2);
			Xdo("", 70, 40);
			Frame.Update();
			// A mouse created later still reads the shared pointer.
			Assert.Equal(new Coord(70 * Display.Scale.X, 40 * Display.Scale.Y), new Coord(second.X, second.Y));
		}

		[Fact]
		public void ButtonsArePressedHeldAndLiftedEachOnlyOnTheirOwnUpdates()
		{
			Mouse mouse = Mouse.Default;
			mouse.IsActive = true;
			try
			{
				Xdo("mousedown 3", 50, 50);
				Frame.Update();
				// A new press counts as both pressed and held on its first update.
				Assert.True(mouse.Pressed(Mouse.Button.Right) && mouse.Held(Mouse.Button.Right));
				Assert.False(mouse.Held(Mouse.Button.Left));
				Frame.Update();
				// Pressed lasts one update only, while Held goes on.
				Assert.False(mouse.Pressed(Mouse.Button.Right));
				Assert.True(mouse.Held(Mouse.Button.Right));
				Assert.False(mouse.Lifted(Mouse.Button.Right));

				Xdo("mouseup 3");
				Frame.Update();
				Assert.True(mouse.Lifted(Mouse.Button.Right) && mouse.RightClick());
				Assert.False(mouse.Held(Mouse.Button.Right));
				Frame.Update();
				// The click is reported on the release update only.
				Assert.False(mouse.RightClick());

				// A button past NumberOfButtons reads as never down rather than failing.
				Assert.False(mouse.Pressed(mouse.NumberOfButtons) || mouse.Held(mouse.NumberOfButtons) || mouse.Lifted(mouse.NumberOfButtons + 5));
			}
			finally { reset(mouse); }
		}

		[Fact]
		public void HideShowAndDisableFollowTheirRules()
		{
			Mouse mouse = Mouse.Default;
			try
			{
				// With no sprite, Hide changes nothing.
				mouse.Hide();
				Assert.False(mouse.Hiding);

				Xdo("", 60, 60);
				Frame.Update();
				mouse.Show(Frame.Image("ofe-cursor.png", System.Drawing.Color.Red));
				Sprite first = mouse.Cursor;
				mouse.Hide();
				Frame.Update();
				Assert.True(mouse.Hiding);
				Assert.False(first.IsActive);

				// A new sprite replaces (and disposes) the old one but stays hidden until Show().
				Sprite second = new Sprite(Stage.System, Frame.Image("ofe-cursor2.png", System.Drawing.Color.Blue), 0.1f);
				mouse.Show(second);
				// The replaced sprite is disposed, so it has left its stage.
				Assert.Null(first.Stage);
				Assert.False(second.IsActive);
				mouse.Show();
				Assert.True(second.IsActive);

				// Disable stops updates and hides the sprite, leaving Hiding as it was.
				mouse.Disable();
				Assert.False(mouse.IsActive || second.IsActive || mouse.Hiding);

				// Off the window the sprite is not shown.
				mouse.Show();
				mouse.AbsolutePosition = new CoordInt(-5, 10);
				Frame.Update();
				// The mouse is off the window, so the shown sprite stays inactive.
				Assert.False(mouse.IsOnScreen || second.IsActive);
			}
			finally { reset(mouse); }
		}
	}
}
