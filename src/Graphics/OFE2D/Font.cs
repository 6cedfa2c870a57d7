namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// A typeface at one size, measured and drawn through DrawCycle.
	/// </summary>
	public class Font {
		public enum Align {
			Left,
			Center,
			Right,
			Justify
		}
		public enum VerticalAlign {
			Cap,
			Center,
			Baseline,
			Descent
		}

		public Color Outline;
		public Color Shadow;
		public float Skew;
		public Coord Scale = new Coord(1, 1);

		public float Height { get { return 0; } }
		public float Cap { get { return 0; } }
		public float Baseline { get { return 0; } }
		public float Descent { get { return 0; } }

		public float Width(string text) {
			return 0;
		}

		public void Out(string[] lines, int scroll, Align align, VerticalAlign verticalAlign, Color fill, float x, float y, float z) {
		}

		public void Out(string[] lines, int scroll, Align align, VerticalAlign verticalAlign, Color fill, float x, float y, float z, float boxWidth, float lineHeight, bool box) {
		}
	}
}
