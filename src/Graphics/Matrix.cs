using System;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A 4x4 matrix for row vectors: a point is transformed as <c>point * matrix</c>, translation
	/// sits in M41..M43, and <c>a * b</c> applies a first. Angles are in degrees, as OpenGL takes
	/// them.
	/// </summary>
	public struct Matrix {
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static readonly Matrix Identity = new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

		public static Matrix operator *(Matrix a, Matrix b) {
			Matrix r;
			r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return r;
		}

		#region Creation
		public static Matrix CreateTranslation(float x, float y, float z) {
			Matrix m = Identity;
			m.M41 = x;
			m.M42 = y;
			m.M43 = z;
			return m;
		}
		public static Matrix Create2dTranslation(float x, float y) {
			return CreateTranslation(x, y, 0);
		}
		public static Matrix CreateScale(float x, float y, float z) {
			Matrix m = Identity;
			m.M11 = x;
			m.M22 = y;
			m.M33 = z;
			return m;
		}
		/// <summary>Scales X and Y alike and leaves depth alone.</summary>
		public static Matrix Create2dScale(float scale) {
			return CreateScale(scale, scale, 1);
		}
		/// <summary>Turns about Z from X toward Y.</summary>
		public static Matrix Create2dRotation(float degrees) {
			return rotation(degrees, 0, 1);
		}
		/// <summary>Turns about X (Y toward Z).</summary>
		static Matrix rotationX(float degrees) { return rotation(degrees, 1, 2); }
		/// <summary>Turns about Y (Z toward X).</summary>
		static Matrix rotationY(float degrees) { return rotation(degrees, 2, 0); }
		// A turn that carries axis `from` toward axis `to` (0 = X, 1 = Y, 2 = Z).
		static Matrix rotation(float degrees, int from, int to) {
			double radians = degrees * Math.PI / 180;
			float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
			float[] m = Identity.ToArray();
			m[from * 4 + from] = c;
			m[from * 4 + to] = s;
			m[to * 4 + from] = -s;
			m[to * 4 + to] = c;
			return FromArray(m);
		}
		/// <summary>
		/// Yaw turns about Z (up), pitch about X and roll about Y; roll is applied first, then
		/// pitch, then yaw.
		/// </summary>
		public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) {
			return rotationY(roll) * rotationX(pitch) * Create2dRotation(yaw);
		}
		/// <summary>
		/// An OpenGL perspective projection (clip depth -1 to 1) for a view that looks down -Z.
		/// </summary>
		/// <param name="fieldOfView">The vertical field of view in degrees.</param>
		public static Matrix CreatePerspectiveFOV(float fieldOfView, float aspectRatio, float near, float far) {
			float f = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360);
			Matrix m = new Matrix();
			m.M11 = f / aspectRatio;
			m.M22 = f;
			m.M33 = (far + near) / (near - far);
			m.M34 = -1;
			m.M43 = 2 * far * near / (near - far);
			return m;
		}
		/// <summary>
		/// A view from eye toward target: in view space the target lies down -Z and up is +Y.
		/// </summary>
		public static Matrix CreateLookAt(Vector eye, Vector target, Vector up) {
			Vector z = Vector.Normalize(eye - target);
			Vector x = Vector.Normalize(Vector.Cross(up, z));
			Vector y = Vector.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector.Dot(x, eye);
			m.M42 = -Vector.Dot(y, eye);
			m.M43 = -Vector.Dot(z, eye);
			return m;
		}
		#endregion

		/// <summary>The inverse of the matrix; a singular matrix gives all NaN.</summary>
		public static Matrix Invert(Matrix matrix) {
			float[] a = matrix.ToArray();
			float[] inv = new float[16];
			// Gauss-Jordan elimination with partial pivoting on [a | I].
			double[,] w = new double[4, 8];
			for (int r = 0; r < 4; r++) {
				for (int c = 0; c < 4; c++) w[r, c] = a[r * 4 + c];
				w[r, 4 + r] = 1;
			}
			for (int col = 0; col < 4; col++) {
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
					if (Math.Abs(w[r, col]) > Math.Abs(w[pivot, col])) pivot = r;
				for (int c = 0; c < 8; c++) {
					double t = w[col, c]; w[col, c] = w[pivot, c]; w[pivot, c] = t;
				}
				double p = w[col, col];
				for (int c = 0; c < 8; c++) w[col, c] /= p;
				for (int r = 0; r < 4; r++) {
					if (r == col) continue;
					double f = w[r, col];
					for (int c = 0; c < 8; c++) w[r, c] -= f * w[col, c];
				}
			}
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++) inv[r * 4 + c] = (float)w[r, 4 + c];
			return FromArray(inv);
		}

		#region Decomposition
		/// <summary>The translation: M41, M42, M43.</summary>
		public Vector GetTranslation() {
			return new Vector(this.M41, this.M42, this.M43);
		}
		/// <summary>The scale on each axis: the length of each of the first three rows.</summary>
		public Vector GetScale() {
			return new Vector(length(this.M11, this.M12, this.M13), length(this.M21, this.M22, this.M23), length(this.M31, this.M32, this.M33));
		}
		/// <summary>
		/// The turns in degrees about X, Y and Z that, applied in that order, give the matrix's
		/// rotation once its scale is taken out; Create2dRotation(r) gives back (0, 0, r).
		/// </summary>
		public Vector GetRotation() {
			Vector scale = this.GetScale();
			float m11 = this.M11 / scale.X, m12 = this.M12 / scale.X, m13 = this.M13 / scale.X;
			float m21 = this.M21 / scale.Y, m22 = this.M22 / scale.Y, m23 = this.M23 / scale.Y;
			float m33 = this.M33 / scale.Z;
			float x, y, z;
			y = (float)Math.Asin(Math.Max(-1f, Math.Min(1f, -m13)));
			if (Math.Abs(m13) < 0.99999f) {
				x = (float)Math.Atan2(m23, m33);
				z = (float)Math.Atan2(m12, m11);
			} else {
				// Gimbal lock: the X turn is folded into the Z turn.
				x = 0;
				z = (float)Math.Atan2(-m21, m22);
			}
			return new Vector(Mather.RadiansToDegrees(x), Mather.RadiansToDegrees(y), Mather.RadiansToDegrees(z));
		}
		#endregion

		static float length(float a, float b, float c) {
			return (float)Math.Sqrt(a * a + b * b + c * c);
		}

		/// <summary>The sixteen values row by row, which is the column-major order OpenGL loads.</summary>
		public float[] ToArray() {
			return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}
		static Matrix FromArray(float[] m) {
			return new Matrix {
				M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3],
				M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
				M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11],
				M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15]
			};
		}
	}
}
