using System;

namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// Anything drawn on a <see cref="Stage"/>: placed at its Position about its Origin, scaled,
	/// turned, flipped and faded.
	/// </summary>
	public class Graphic : IDisposable {
		/// <summary>Where the graphic's Origin is drawn, in its stage's coordinates.</summary>
		public Coord Position;
		/// <summary>The point of the graphic, from its top left, that sits at Position and that it turns about.</summary>
		public Coord Origin;
		/// <summary>The depth from 0 (front) to 1 (back); a stage draws the deepest first.</summary>
		public float Z;
		public float ScaleWidth = 1f;
		public float ScaleHeight = 1f;
		/// <summary>The turn in degrees.</summary>
		public float Rotation;
		public float Opacity = 1f;
		public Flip Flip = Flip.None;
		public bool IsActive = true;
		public bool IsVisible = true;
		/// <summary>The program that draws the graphic; null for the fixed pipeline.</summary>
		public ShaderProgram Shader;

		public float X { get { return this.Position.X; } set { this.Position.X = value; } }
		public float Y { get { return this.Position.Y; } set { this.Position.Y = value; } }
		public virtual float Width { get; set; }
		public virtual float Height { get; set; }

		/// <summary>The stage the graphic is on, or null.</summary>
		public Stage Stage { get; private set; }

		/// <summary>Moves the graphic onto a stage, off the one it was on.</summary>
		public void SetStage(Stage stage) {
			if (this.Stage != null)
				this.Stage.graphics.Remove(this);
			this.Stage = stage;
			if (stage != null)
				stage.graphics.Add(this);
		}

		/// <summary>Puts the Origin at the middle of the graphic.</summary>
		public virtual void CenterOrigin() {
			this.Origin = new Coord(this.Width / 2, this.Height / 2);
		}

		public virtual void Draw() {
		}

		public virtual void Update() {
		}

		/// <summary>
		/// Draws the graphic's Width by Height about its Origin with its scale, turn, flip and
		/// opacity, tinted by color, with the whole of the texture (or none).
		/// </summary>
		protected void drawQuad(Texture texture, Color color) {
			this.drawQuad(texture, color, -this.Origin.X, -this.Origin.Y, -this.Origin.X + this.Width, -this.Origin.Y + this.Height, 0, 0, 1, 1);
		}

		/// <summary>
		/// Draws the area from left, top to right, bottom (relative to the graphic's Position) with
		/// the graphic's scale, turn, flip and opacity, tinted by color, with the part u1, v1 to
		/// u2, v2 of the texture (or none).
		/// </summary>
		protected void drawQuad(Texture texture, Color color, float left, float top, float right, float bottom, float u1, float v1, float u2, float v2) {
			DrawCycle.SetShader(this.Shader);
			DrawCycle.SetTexture(texture);
			color.A *= this.Opacity;
			if (this.Flip == Flip.Horizontal || this.Flip == Flip.Both) Mather.Swap(ref u1, ref u2);
			if (this.Flip == Flip.Vertical || this.Flip == Flip.Both) Mather.Swap(ref v1, ref v2);
			Vertex[] verts = new Vertex[] { new Vertex(), new Vertex(), new Vertex(), new Vertex() };
			verts[0].Set(left, top, 0, color, u1, v1);
			verts[1].Set(right, top, 0, color, u2, v1);
			verts[2].Set(right, bottom, 0, color, u2, v2);
			verts[3].Set(left, bottom, 0, color, u1, v2);
			DrawCycle.World = Matrix.CreateScale(this.ScaleWidth, this.ScaleHeight, 1) * Matrix.Create2dRotation(this.Rotation) * Matrix.CreateTranslation(this.X, this.Y, this.Z);
			new Quad(0, 1, 2, 3).Out(verts);
			DrawCycle.World = Matrix.Identity;
		}

		private bool isDisposed = false;
		/// <summary>Takes the graphic off its stage; a second call does nothing.</summary>
		public void Dispose() {
			this.dispose(true);
		}
		protected virtual void dispose(bool dispose) {
			if (this.isDisposed) return;
			if (dispose)
				this.SetStage(null);
			this.isDisposed = true;
		}
	}
}
