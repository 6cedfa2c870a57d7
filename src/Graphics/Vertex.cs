namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A corner of a triangle: a position, a colour and a point on the texture.
	/// </summary>
	public class Vertex {
		public Vector Position;
		public Color Color = Color.White;
		public Coord TextureCoords;

		public float X { get { return this.Position.X; } }
		public float Y { get { return this.Position.Y; } }
		public float Z { get { return this.Position.Z; } }

		public void CopyFrom(Vertex vertex) {
			this.Position = vertex.Position;
			this.Color = vertex.Color;
			this.TextureCoords = vertex.TextureCoords;
		}

		public void Set(float x, float y, float z, Color color, float u, float v) {
			this.Position = new Vector(x, y, z);
			this.Color = color;
			this.TextureCoords = new Coord(u, v);
		}
	}
}
