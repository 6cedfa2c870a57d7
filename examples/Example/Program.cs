using System;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;

// A short game on OFE: one window, one stage with a sprite and a box.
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

		// A 4 by 2 tile map around (300, 450): tiles 0..3 of the atlas, one flipped, one empty.
		TileMap map = new TileMap(stage, new Texture(assets + "tiles.png"), new Coord(32, 32), new Coord(32, 32), 4, 2, 0);
		map.Position = new Coord(300, 450);
		for (int i = 0; i < 8; i++) map[i % 4, i / 4] = new CoordInt(i % 4, 0);
		map.Layout[1, 1].Flip = Flip.Horizontal;
		map[2, 1] = new CoordInt(-1, 0);

		int updates = 0;
		float seconds = args.Length > 0 ? float.Parse(args[0]) : float.PositiveInfinity;
		Core.OnUpdate += (s, e) => { if (++updates >= seconds * Core.SetLPS) Core.Exit(); };
		Core.Run();
	}
}
