using System.Collections.Generic;
using System.Linq;

namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// A 2D layer of graphics seen through its own camera. Stages draw in Priority order, highest
	/// first, so the lowest ends on top.
	/// </summary>
	public class Stage : GraphicGroup {
		/// <summary>The engine's own stage, over every other: fades and the mouse cursor.</summary>
		public static Stage System;
		/// <summary>The stage of the GUI's widgets, under the System stage.</summary>
		public static Stage GUI;

		/// <summary>The point of the stage shown at Origin, and the zoom and turn (degrees) about it.</summary>
		public Camera2D Camera = new Camera2D();
		/// <summary>Where on the display the camera's point is shown; kept at the display's centre.</summary>
		public Coord Origin;
		internal List<Graphic> graphics = new List<Graphic>();

		public Stage(float priority) {
			this.Origin = Display.Center;
			this.Camera.X = this.Origin.X;
			this.Camera.Y = this.Origin.Y;
			this.Init(priority);
		}
		public Stage() : this(1f) { }

		/// <summary>Puts each stage's Origin at the display's centre.</summary>
		public static void RecenterAll() {
			foreach (GraphicGroup group in all) {
				Stage stage = group as Stage;
				if (stage != null)
					stage.Origin = Display.Center;
			}
		}

		/// <summary>The camera's transform from stage to display coordinates, as DrawCycle applies it.</summary>
		public Matrix View {
			get { return Matrix.Create2dTranslation(-this.Camera.X, -this.Camera.Y) * Matrix.Create2dScale(this.Camera.Zoom) * Matrix.Create2dRotation(this.Camera.Rotation) * Matrix.Create2dTranslation(this.Origin.X, this.Origin.Y); }
		}

		/// <summary>Turns a point on the display into the stage's coordinates.</summary>
		public Coord ToStage(Coord displayPoint) {
			Vector v = Vector.Transform(new Vector(displayPoint.X, displayPoint.Y, 0), Matrix.Invert(this.View));
			return new Coord(v.X, v.Y);
		}

		// The area in view: the stage-space bounds of the display's four corners.
		Rectangle view {
			get {
				Coord[] corners = { this.ToStage(new Coord(Display.Left, Display.Top)), this.ToStage(new Coord(Display.Right, Display.Top)), this.ToStage(new Coord(Display.Left, Display.Bottom)), this.ToStage(new Coord(Display.Right, Display.Bottom)) };
				Rectangle r = new Rectangle { Left = corners[0].X, Right = corners[0].X, Top = corners[0].Y, Bottom = corners[0].Y };
				foreach (Coord c in corners) {
					r.Left = Mather.Min(r.Left, c.X);
					r.Right = Mather.Max(r.Right, c.X);
					r.Top = Mather.Min(r.Top, c.Y);
					r.Bottom = Mather.Max(r.Bottom, c.Y);
				}
				return r;
			}
		}
		public float Left { get { return this.view.Left; } }
		public float Top { get { return this.view.Top; } }
		public float Right { get { return this.view.Right; } }
		public float Bottom { get { return this.view.Bottom; } }
		public float Width { get { return this.Right - this.Left; } }
		public float Height { get { return this.Bottom - this.Top; } }
		public Coord Center { get { return new Coord((this.Left + this.Right) / 2, (this.Top + this.Bottom) / 2); } }

		/// <summary>The mouse pointer in the stage's coordinates.</summary>
		public Coord Mouse {
			get { return this.ToStage(new Coord(Input.Mouse.Default.X, Input.Mouse.Default.Y)); }
		}

		/// <summary>The area in view less Display.TitleSafePercentage of its size at each edge.</summary>
		public Rectangle TitleSafe {
			get {
				Rectangle r = this.view;
				float x = (r.Right - r.Left) * Display.TitleSafePercentage / 100f, y = (r.Bottom - r.Top) * Display.TitleSafePercentage / 100f;
				return new Rectangle { Left = r.Left + x, Top = r.Top + y, Right = r.Right - x, Bottom = r.Bottom - y };
			}
		}

		protected override void Draw() {
			if (!this.IsActive) return;
			DrawCycle.Start2d(this);
			// Start2d ends the cycle itself when the target cannot be drawn into.
			if (!DrawCycle.IsActive) return;
			// The deepest first, so the lowest Z ends on top; OrderBy keeps the order of equals.
			foreach (Graphic graphic in this.graphics.ToArray().OrderByDescending(g => g.Z)) {
				if (graphic.IsActive && graphic.IsVisible) {
					DrawCycle.World = Matrix.Identity;
					graphic.Draw();
				}
			}
			DrawCycle.World = Matrix.Identity;
			DrawCycle.Finish2d();
		}

		protected override void Update() {
			if (!this.IsActive) return;
			// A copy, since an update may dispose a graphic.
			foreach (Graphic graphic in this.graphics.ToArray()) {
				if (graphic.IsActive)
					graphic.Update();
			}
		}
	}

	/// <summary>
	/// A stage's camera: the point it looks at, its zoom and its turn in degrees.
	/// </summary>
	public class Camera2D {
		public float X;
		public float Y;
		public float Zoom = 1f;
		public float Rotation;
	}
}
