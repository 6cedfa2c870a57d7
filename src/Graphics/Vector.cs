using System;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A point or direction in three dimensions. Z is up.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("({X}, {Y}, {Z})")]
	public struct Vector {
		public float X, Y, Z;

		public Vector(float x, float y, float z) {
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public static readonly Vector Zero = new Vector(0, 0, 0);
		public static readonly Vector One = new Vector(1, 1, 1);
		public static readonly Vector Up = new Vector(0, 0, 1);

		public static Vector operator +(Vector a, Vector b) {
			return new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}
		public static Vector operator -(Vector a, Vector b) {
			return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}
		/// <summary>Transforms the point by the matrix (see <see cref="Transform"/>).</summary>
		public static Vector operator *(Vector vector, Matrix matrix) {
			return Transform(vector, matrix);
		}
		public static bool operator ==(Vector a, Vector b) {
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}
		public static bool operator !=(Vector a, Vector b) {
			return !(a == b);
		}
		public override bool Equals(object obj) {
			return obj is Vector && (Vector)obj == this;
		}
		public override int GetHashCode() {
			// The shifts move Y's and Z's hashes to other bits, so vectors holding the same values
			// in another order do not cancel to the same hash.
			return this.X.GetHashCode() ^ (this.Y.GetHashCode() << 10) ^ (this.Z.GetHashCode() << 20);
		}
		public override string ToString() {
			return "(" + this.X + ", " + this.Y + ", " + this.Z + ")";
		}

		public static Vector Cross(Vector a, Vector b) {
			// Right-handed: (1, 0, 0) crossed with (0, 1, 0) gives (0, 0, 1), which is Up.
			return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
		public static float Dot(Vector a, Vector b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}
		/// <summary>The vector scaled to length 1; a zero vector stays zero.</summary>
		public static Vector Normalize(Vector vector) {
			float length = (float)Math.Sqrt(Dot(vector, vector));
			// Dividing by a zero length would give infinite scale and NaN components, so a zero
			// vector comes back unchanged.
			if (length == 0) return vector;
			return Multiply(1f / length, vector);
		}
		public static float Distance(Vector a, Vector b) {
			Vector d = b - a;
			return (float)Math.Sqrt(Dot(d, d));
		}
		public static Vector Multiply(float scale, Vector vector) {
			return new Vector(vector.X * scale, vector.Y * scale, vector.Z * scale);
		}
		/// <summary>Transforms a point as a row vector (W = 1) by the matrix, translation included.</summary>
		public static Vector Transform(Vector v, Matrix m) {
			// The fourth row (M41..M43) is added whole, as if W were 1. With the identity plus M41
			// = 10, the point (1, 2, 3) becomes (11, 2, 3).
			return new Vector(
				v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
				v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
				v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);
		}
	}
}
