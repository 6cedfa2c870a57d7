using OpenTK.Graphics;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A colour of four float channels from 0 to 1.
	/// </summary>
	public struct Color {
		public float R, G, B, A;

		public Color(float r, float g, float b, float a) {
			this.R = r;
			this.G = g;
			this.B = b;
			this.A = a;
		}
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static readonly Color Black = new Color(0, 0, 0);
		public static readonly Color White = new Color(1, 1, 1);
		public static readonly Color Red = new Color(1, 0, 0);
		public static readonly Color Blue = new Color(0, 0, 1);
		/// <summary>No colour at all: every channel 0, as a Color field starts.</summary>
		public static readonly Color None = new Color(0, 0, 0, 0);

		/// <summary>The colour as OpenGL takes it.</summary>
		public Color4 glColorFetcher {
			get { return new Color4(this.R, this.G, this.B, this.A); }
		}

		public static bool operator ==(Color a, Color b) {
			return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
		}
		public static bool operator !=(Color a, Color b) {
			return !(a == b);
		}
		public override bool Equals(object obj) {
			return obj is Color && (Color)obj == this;
		}
		public override int GetHashCode() {
			return this.R.GetHashCode() ^ (this.G.GetHashCode() << 7) ^ (this.B.GetHashCode() << 14) ^ (this.A.GetHashCode() << 21);
		}
		public override string ToString() {
			return "(" + this.R + ", " + this.G + ", " + this.B + ", " + this.A + ")";
		}
	}
}
