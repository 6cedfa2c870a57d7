using System;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using TorvoTro.OFE.Graphics.OFE3D;
using TorvoTro.OFE.GUI;
using TorvoTro.OFE.Input;

// A short game on OFE: a stage with a sprite, a box, text and a tile map over a 3D scene, a cursor
// and a menu, faded in from black.
// Run with a number of seconds as its argument to close by itself after that long.
static class Program
{
	static void Main(string[] args)
	{
		string assets = AppDomain.CurrentDomain.BaseDirectory + "assets/";
		Core.Init("OFE example", 800, 600);
		Display.BackgroundColor = new Color(0.1f, 0.2f, 0.4f);

		Stage stage = new Stage(1f);
		Sprite sprite = new Sprite(stage, assets + "sprite.png", 0.5f);
		sprite.Position = new Coord(100, 100);
		Shape.Box(stage, 0, Color.Red, Color.White, 2, 0.4f, 500, 100, 700, 250);

		// Text: a line, and a wrapped box with one coloured word that reveals itself 1 character an update.
		Font font = new Font("DejaVu Sans", 24);
		new Text(stage, "OFE example", font, Font.Align.Center, Color.White, 0.2f, 400, 40);
		new Text(stage, "A box of text wraps at word ends, with one [color=red]coloured[/color] word in it.", font, Font.Align.Left, 1, Color.White, 0.2f, 600, 470, 360);

		// 3D: a cube read from a .x file, in a scene drawn under the stage, seen from an angle.
		Scene scene = new Scene(2f);
		Model cube = new Model(scene, true, assets + "cube");
		scene.Camera.Position = new Vector(5, -6, 4);

		// The mouse, with a cursor sprite that follows the pointer.
		Mouse.Default.Show(assets + "cursor.png");

		// A right click opens a drop-down menu of three items at the pointer; a click on one is reported.
		Font menuFont = new Font("DejaVu Sans", 16);
		Core.OnUpdate += (s, e) => {
			if (!Mouse.Default.RightClick()) return;
			var menu = new DropDownMenu(assets + "skin.png", new MenuItem("Open", menuFont), new MenuItem("Save", menuFont), new MenuItem("Quit", menuFont));
			menu.BorderHue = Color.White;
			menu.BackgroundHue = new Color(0.2f, 0.2f, 0.2f);
			menu.OnClick += (sender, a) => { if (sender is MenuItem item) Console.WriteLine("Menu item " + (menu.MenuItems.IndexOf(item) + 1) + " clicked"); };
		};

		// A 4 by 2 tile map around (300, 450): tiles 0..3 of the atlas, one flipped, one empty.
		TileMap map = new TileMap(stage, new Texture(assets + "tiles.png"), new Coord(32, 32), new Coord(32, 32), 4, 2, 0);
		map.Position = new Coord(300, 450);
		for (int i = 0; i < 8; i++) map[i % 4, i / 4] = new CoordInt(i % 4, 0);
		map.Layout[1, 1].Flip = Flip.Horizontal;
		map[2, 1] = new CoordInt(-1, 0);

		Fade.In(Color.Black, 2);

		int updates = 0;
		float seconds = args.Length > 0 ? float.Parse(args[0]) : float.PositiveInfinity;
		Core.OnUpdate += (s, e) => { if (++updates >= seconds * Core.SetLPS) Core.Exit(); };
		Core.Run();
	}
}
