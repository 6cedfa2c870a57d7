using Bitmap = System.Drawing.Bitmap;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using TorvoTro.OFE.Input;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class TileMapTests
	{
		static readonly Color Red = new Color(1, 0, 0), Blue = new Color(0, 0, 1), Green = new Color(0, 1, 0);

		// An atlas of two 8px tiles with a white 1px gutter: tile 0 red on its left half and blue
		// on its right, tile 1 green.
		static Texture atlas()
		{
			using (Bitmap b = new Bitmap(20, 10))
			{
				for (int x = 0; x < 20; x++)
					for (int y = 0; y < 10; y++)
					{
						bool gutter = y == 0 || y == 9 || x % 10 == 0 || x % 10 == 9;
						b.SetPixel(x, y, gutter ? System.Drawing.Color.White : x < 5 ? System.Drawing.Color.Red : x < 10 ? System.Drawing.Color.Blue : System.Drawing.Color.Lime);
					}
				return new Texture(b) { Smoothing = Texture.FilterMode.Nearest };
			}
		}

		// Four 20px cells in a row across the middle of the 320x240 window, x 120..200, y 110..130:
		// tile 0, tile 0 flipped, empty, tile 1.
		static TileMap makeMap(Stage stage)
		{
			TileMap map = new TileMap(stage, atlas(), new Coord(20, 20), new Coord(8, 8), 4, 1, 0) { Gutter = 1 };
			map[1, 0] = new CoordInt(0, 0);
			map.Layout[1, 0].Flip = Flip.Horizontal;
			map[2, 0] = new CoordInt(-1, 0);
			map[3, 0] = new CoordInt(1, 0);
			return map;
		}

		static void drawn(params (int x, Color color)[] expected)
		{
			Frame.Draw();
			foreach (var e in expected)
				Assert.True(Frame.Near(e.color, Frame.Pixel(e.x, 120)), "pixel at " + e.x);
		}

		[Fact]
		public void DrawsEachTileInItsCellFlippedOrEmpty()
		{
			Stage stage = new Stage(1f);
			TileMap map = makeMap(stage);
			try
			{
				drawn((124, Red), (136, Blue), (144, Blue), (156, Red), (170, Display.BackgroundColor), (190, Green));
				// Flipping the whole map mirrors it in place; Hue and Opacity tint every tile.
				map.Flip = Flip.Horizontal;
				map.Hue = new Color(0.5f, 1, 1);
				drawn((130, Green), (150, Display.BackgroundColor), (164, new Color(0.5f, 0, 0)), (176, Blue), (184, Blue), (196, new Color(0.5f, 0, 0)));
				map.Opacity = 0;
				drawn((130, Display.BackgroundColor));
			}
			finally { map.Texture.Dispose(); stage.Dispose(); }
		}

		[Fact]
		public void WidthAndHeightScaleTheMapFromItsLeftEdge()
		{
			Stage stage = new Stage(1f);
			TileMap map = makeMap(stage);
			try
			{
				map.Width = 160;
				map.Height = 40;
				Assert.Equal(120, map.Left);
				Assert.Equal(280, map.Right);
				// The last cell now spans x 240..280 and y 110..150.
				drawn((124, Red), (260, Green), (230, Display.BackgroundColor));
				Assert.True(Frame.Near(Green, Frame.Pixel(260, 145)));
			}
			finally { map.Texture.Dispose(); stage.Dispose(); }
		}

		[Fact]
		public void AFlippedMapLargerThanTheStageIsDrawnWhole()
		{
			Stage stage = new Stage(1f);
			// 40x30 cells of 20px mirrored on both axes about the view's centre: -240..560, -180..420.
			TileMap map = new TileMap(stage, atlas(), new Coord(20, 20), new Coord(8, 8), 40, 30, 0) { Gutter = 1, Flip = Flip.Both };
			try
			{
				Frame.Draw();
				// Column 27 at the view's left and row 20 at its top, each mirrored tile blue then red.
				Assert.True(Frame.Near(Blue, Frame.Pixel(4, 236)));
				Assert.True(Frame.Near(Red, Frame.Pixel(316, 4)));
			}
			finally { map.Texture.Dispose(); stage.Dispose(); }
		}

		[Fact]
		public void ARaisedTileReachesAboveItsCell()
		{
			Stage stage = new Stage(1f);
			// Cut 8 by 4 with a rise of 4, drawn 20 high: the rise is scaled as the tile is, so the
			// tile's 8 atlas rows span y 90..130, 20 pixels above the cell at y 110 and its body.
			TileMap map = new TileMap(stage, atlas(), new Coord(20, 20), new Coord(8, 4), 4, 1, 4) { Gutter = 1 };
			try
			{
				Frame.Draw();
				Assert.True(Frame.Near(Red, Frame.Pixel(124, 91)));
				Assert.True(Frame.Near(Display.BackgroundColor, Frame.Pixel(124, 88)));
				Assert.True(Frame.Near(Red, Frame.Pixel(124, 128)));
			}
			finally { map.Texture.Dispose(); stage.Dispose(); }
		}

		[Fact]
		public void ShiftWrapsTilesAroundTheEdges()
		{
			Stage stage = new Stage(1f);
			TileMap map = new TileMap(stage, null, new Coord(16, 16), new Coord(16, 16), 3, 2, 0);
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 2; y++)
					map[x, y] = new CoordInt(x, y);
			map.Layout[2, 0].Flip = Flip.Vertical;
			map.Shift(2, -1);
			// Column c moves to (c + 2) mod 3 and row r to (r - 1) mod 2, each tile with its flip.
			Assert.Equal(new CoordInt(2, 0), map[1, 1]);
			Assert.Equal(Flip.Vertical, map.Layout[1, 1].Flip);
			Assert.Equal(new CoordInt(0, 1), map[2, 0]);
			Assert.Equal(new CoordInt(1, 0), map[0, 1]);
			stage.Dispose();
		}

		[Fact]
		public void FirstAndLastSpanTheStageView()
		{
			Stage stage = new Stage(1f);
			// 40x30 tiles of 16px centred on the 320x240 view: the map spans -160..480, -120..360.
			TileMap map = new TileMap(stage, null, new Coord(16, 16), new Coord(16, 16), 40, 30, 8);
			Assert.Equal(new CoordInt(10, 7), map.First);
			// One more tile than fit the view, and one row for the rise.
			Assert.Equal(new CoordInt(31, 24), map.Last);
			// Halved, the map spans 160 * 2 = 320 pixels from -160: tiles 20 on are in view.
			map.ScaleWidth = map.ScaleHeight = 0.5f;
			Assert.Equal(new CoordInt(20, 15), map.First);
			Assert.Equal(new CoordInt(39, 29), map.Last);
			map.ScaleWidth = map.ScaleHeight = 1;
			// Past the view's left and top, the first tile is clamped at 0.
			map.Position = new Coord(400, 300);
			Assert.Equal(CoordInt.Zero, map.First);
			map.Flip = Flip.Both;
			map.Position = stage.Center;
			Assert.Equal(CoordInt.Zero, map.First);
			stage.Dispose();
		}

		[Fact]
		public void TileSpaceAndTileMouseIsOverAnswerInStageCoordinates()
		{
			Stage stage = new Stage(1f);
			TileMap map = makeMap(stage);
			map.Position = new Coord(100, 50);
			bool active = Mouse.Default.IsActive;
			CoordInt at = Mouse.Default.AbsolutePosition;
			try
			{
				Rectangle space = map.TileSpace(new CoordInt(3, 0));
				Assert.Equal(120, space.Left);
				Assert.Equal(40, space.Top);
				Assert.Equal(140, space.Right);
				Assert.Equal(60, space.Bottom);

				Mouse.Default.AbsolutePosition = new CoordInt(125, 45);
				Mouse.Default.IsActive = false;
				Assert.Equal(CoordInt.Zero, map.TileMouseIsOver);
				Mouse.Default.IsActive = true;
				Assert.Equal(new CoordInt(3, 0), map.TileMouseIsOver);
				Mouse.Default.AbsolutePosition = new CoordInt(50, 45);
				Assert.Equal(new CoordInt(-1, 0), map.TileMouseIsOver);
				Assert.False(map.IsInBounds(map.TileMouseIsOver));
			}
			finally
			{
				Mouse.Default.IsActive = active;
				Mouse.Default.AbsolutePosition = at;
				map.Texture.Dispose();
				stage.Dispose();
			}
		}
	}
}
