namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A point or size in two dimensions.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("({X}, {Y})")]
	public struct Coord {
		public float X, Y;

		public Coord(float x, float y) {
			this.X = x;
			this.Y = y;
		}

		/// <summary>Multiplies each axis by the other's.</summary>
		public static Coord operator *(Coord a, Coord b) {
			return new Coord(a.X * b.X, a.Y * b.Y);
		}
		public static Coord operator +(Coord a, Coord b) {
			return new Coord(a.X + b.X, a.Y + b.Y);
		}
		public static Coord operator -(Coord a, Coord b) {
			return new Coord(a.X - b.X, a.Y - b.Y);
		}
		public static Coord operator -(Coord a) {
			return new Coord(-a.X, -a.Y);
		}
	}

	/// <summary>
	/// A point or size in whole numbers.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("({X}, {Y})")]
	public struct CoordInt {
		public int X, Y;

		public CoordInt(int x, int y) {
			this.X = x;
			this.Y = y;
		}
		/// <summary>Both axes the same.</summary>
		public CoordInt(int n) : this(n, n) { }

		public static readonly CoordInt Zero = new CoordInt(0);
		public static readonly CoordInt One = new CoordInt(1);

		public static CoordInt operator +(CoordInt a, CoordInt b) {
			return new CoordInt(a.X + b.X, a.Y + b.Y);
		}
	}
}
