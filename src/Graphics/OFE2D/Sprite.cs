namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// A picture on a stage, drawn from a texture.
	/// </summary>
	public class Sprite : Graphic {
		public Texture Texture;

		/// <summary>A sprite of an image file, as large as the image.</summary>
		public Sprite(Stage stage, string imageFile, float z) {
			this.Load(imageFile);
			this.Z = z;
			this.SetStage(stage);
		}

		/// <summary>A sprite of a texture, such as a stage's target, as large as the texture.</summary>
		public Sprite(Stage stage, Texture texture, float z) {
			this.Texture = texture;
			this.Width = texture.Width;
			this.Height = texture.Height;
			this.Z = z;
			this.SetStage(stage);
		}

		/// <summary>Reads another image into the sprite and takes its size.</summary>
		public void Load(string imageFile) {
			this.Texture = new Texture(imageFile);
			this.Width = this.Texture.Width;
			this.Height = this.Texture.Height;
		}

		public override void Draw() {
			this.drawQuad(this.Texture, Color.White);
		}
	}
}
