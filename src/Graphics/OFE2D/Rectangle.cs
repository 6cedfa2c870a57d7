namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// An area given by its four edges.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("({Left}, {Top}) - ({Right}, {Bottom})")]
	public struct Rectangle {
		public float Left, Top, Right, Bottom;

		/// <summary>An area of the given size with its top left at 0, 0.</summary>
		public Rectangle(float width, float height) {
			this.Left = 0;
			this.Top = 0;
			this.Right = width;
			this.Bottom = height;
		}

		/// <summary>Moves the area by the given offset.</summary>
		public void Move(Coord offset) {
			this.Left += offset.X;
			this.Right += offset.X;
			this.Top += offset.Y;
			this.Bottom += offset.Y;
		}
	}

	/// <summary>
	/// The axes on which a graphic is mirrored.
	/// </summary>
	public enum Flip {
		None,
		Horizontal,
		Vertical,
		Both
	}
}
