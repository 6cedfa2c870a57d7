using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using System.Diagnostics;
using TorvoTro.OFE.Graphics.OFE3D;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	/// <summary>
	/// Vertices and Normals share an index, and Poly indices point into Vertices.
	/// </summary>
	[DebuggerDisplay("{Name} verts: {Vertices.Length}, polys: {Polygons.Length}")]
	public class Mesh
	{
		public string Name;
		public Vector[] Vertices;
		public Vector[] Normals;
		public Poly[] Polygons;
        /// <summary>
        /// Ray.Intersects reads ParentBone's absolute position, so it must be set before hit tests.
        /// </summary>
        public Entity ParentBone;

		public Mesh() { }
		private void initializeArrays(int vertices, int polygons)
		{
			Vertices = new Vector[vertices];
			Normals = new Vector[vertices];
			Polygons = new Poly[polygons];
		}
	}
}
