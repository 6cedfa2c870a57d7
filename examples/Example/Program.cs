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

		// The mouse, with a cursor sprite that follows the pointer.
		TorvoTro.OFE.Input.Mouse.Default.Show(assets + "cursor.png");

		// A right click opens a drop-down menu of three items at the pointer; a click on one is reported.
		Font menuFont = new Font();
		Core.OnUpdate += (s, e) => {
			if (!TorvoTro.OFE.Input.Mouse.Default.RightClick()) return;
			var menu = new TorvoTro.OFE.GUI.DropDownMenu(assets + "skin.png", new TorvoTro.OFE.GUI.MenuItem("Open", menuFont), new TorvoTro.OFE.GUI.MenuItem("Save", menuFont), new TorvoTro.OFE.GUI.MenuItem("Quit", menuFont));
			menu.BorderHue = Color.White;
			menu.BackgroundHue = new Color(0.2f, 0.2f, 0.2f);
			menu.OnClick += (sender, a) => Console.WriteLine("Menu item " + (menu.MenuItems.IndexOf((TorvoTro.OFE.GUI.MenuItem)sender) + 1) + " clicked");
		};

		int updates = 0;
		float seconds = args.Length > 0 ? float.Parse(args[0]) : float.PositiveInfinity;
		Core.OnUpdate += (s, e) => { if (++updates >= seconds * Core.SetLPS) Core.Exit(); };
		Core.Run();
	}
}
