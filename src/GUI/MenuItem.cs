using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;

namespace TorvoTro.OFE.GUI
{
	/// <summary>
	/// An entry of a menu: a line of text in a Font, as large as the text, that raises OnClick
	/// when clicked.
	/// </summary>
	public class MenuItem : Widget
	{
		private Text text;

		/// <summary>An entry showing content in the font, in the colour given.</summary>
		public MenuItem(string content, Font font, Color color)
		{
			text = new Text(Stage, content, font, Font.Align.Left, color, z, X, Y);
			Width = text.Width;
			Height = text.Height;
		}

		/// <summary>An entry showing content in the font, in white.</summary>
		public MenuItem(string content, Font font) : this(content, font, Color.White) { }

		/// <summary>Which side of the text sits at the entry's position.</summary>
		public Font.Align Alignment { get { return text.Alignment; } set { text.Alignment = value; } }

		public Font.VerticalAlign VerticalAlignment { get { return text.VerticalAlignment; } set { text.VerticalAlignment = value; } }

		protected override void setGraphics()
		{
			base.setGraphics();
			text.Position = AbsolutePosition;
			text.Z = z;
			Area = new Rectangle(Width, Height);
			if (Alignment == Font.Align.Center)
				Area.Move(new Coord(-Width / 2f, 0f));
			else if (Alignment == Font.Align.Right)
				Area.Move(new Coord(-Width, 0f));
		}

		public override void Dispose()
		{
			base.Dispose();
			text.Dispose();
		}
	}
}
