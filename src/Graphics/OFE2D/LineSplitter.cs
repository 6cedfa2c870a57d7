using System.Collections.Generic;

namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// Splits a text's content into chunks by line and tag, and places them.
	/// </summary>
	internal class LineSplitter {
		public List<TextChunk> Split(string content, Font font, float boxWidth, float lineHeight) {
			return new List<TextChunk>();
		}

		public void Align(List<TextChunk> chunks, Font font, Font.Align align) {
		}
	}

	/// <summary>
	/// A run of text drawn in one style on one line.
	/// </summary>
	internal class TextChunk {
		public string Content = string.Empty;
		public int Length { get { return this.Content.Length; } }
		public int Line;
		public float X;
		public float Y;
		public Color Color = Color.None;
		public float Skew;
		public Coord Scale = new Coord(1, 1);
		public float Beat;
	}
}
