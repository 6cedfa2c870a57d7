namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// A plain shape on a stage, filled with a colour and optionally outlined.
	/// </summary>
	public class Shape : Graphic {
		public Color Fill;
		/// <summary>The colour of the outline, or null for none.</summary>
		public Color? Outline;
		public float OutlineWidth;

		/// <summary>A box from left, top to right, bottom, turned by rotation degrees about its top left.</summary>
		public static Shape Box(Stage stage, float rotation, Color fill, Color? outline, float outlineWidth, float z, float left, float top, float right, float bottom) {
			Shape box = new Shape();
			box.Rotation = rotation;
			box.Fill = fill;
			box.Outline = outline;
			box.OutlineWidth = outlineWidth;
			box.Z = z;
			box.Position = new Coord(left, top);
			box.Width = right - left;
			box.Height = bottom - top;
			box.SetStage(stage);
			return box;
		}

		public override void Draw() {
			this.drawQuad(null, this.Fill);
			if (this.Outline.HasValue && this.OutlineWidth > 0) {
				// The outline is the four edges drawn inside the box.
				float left = -this.Origin.X, top = -this.Origin.Y, right = left + this.Width, bottom = top + this.Height;
				float w = this.OutlineWidth;
				this.drawQuad(null, this.Outline.Value, left, top, right, top + w, 0, 0, 1, 1);
				this.drawQuad(null, this.Outline.Value, left, bottom - w, right, bottom, 0, 0, 1, 1);
				this.drawQuad(null, this.Outline.Value, left, top, left + w, bottom, 0, 0, 1, 1);
				this.drawQuad(null, this.Outline.Value, right - w, top, right, bottom, 0, 0, 1, 1);
			}
		}
	}
}
