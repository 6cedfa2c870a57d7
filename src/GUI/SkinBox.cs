using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;

namespace TorvoTro.OFE.GUI
{
	/// <summary>
	/// A box of any size drawn from a skin image cut in three by three: the corners and edges of
	/// the image make the border, tinted BorderHue, and its middle fills the box, tinted
	/// BackgroundHue.
	/// </summary>
	public class SkinBox : Graphic
	{
		private Texture skin;
		/// <summary>The tint of the border.</summary>
		public Color BorderHue = Color.White;
		/// <summary>The tint of the middle.</summary>
		public Color BackgroundHue = Color.White;

		/// <summary>A box of the given size from a skin image, with its top left at (x, y).</summary>
		public SkinBox(Stage stage, string imageFile, float width, float height, float z, float x, float y)
		{
			skin = new Texture(imageFile);
			Width = width;
			Height = height;
			Z = z;
			Position = new Coord(x, y);
			SetStage(stage);
		}

		public override void Draw()
		{
			// The border is a third of the image, and at most half the box.
			float bw = Mather.Min(skin.Width / 3f, Width / 2f), bh = Mather.Min(skin.Height / 3f, Height / 2f);
			float[] xs = { -Origin.X, -Origin.X + bw, -Origin.X + Width - bw, -Origin.X + Width };
			float[] ys = { -Origin.Y, -Origin.Y + bh, -Origin.Y + Height - bh, -Origin.Y + Height };
			float[] uv = { 0f, 1f / 3f, 2f / 3f, 1f };

			for (int row = 0; row < 3; row++)
				for (int col = 0; col < 3; col++)
					drawQuad(skin, row == 1 && col == 1 ? BackgroundHue : BorderHue, xs[col], ys[row], xs[col + 1], ys[row + 1], uv[col], uv[row], uv[col + 1], uv[row + 1]);
		}
	}
}
