using System.Diagnostics;

namespace TorvoTro.OFE.Graphics
{
	/// <summary>
	/// Four indices into a vertex list, in order around the quad's edge.
	/// </summary>
	[DebuggerDisplay("{V1}, {V2}, {V3}, {V4}")]
	public struct Quad
	{
		public int V1, V2, V3, V4;

		public Quad(int v1, int v2, int v3, int v4)
		{
			V1 = v1;
			V2 = v2;
			V3 = v3;
			V4 = v4;
		}

		/// <summary>Draws the quad as two triangles.</summary>
		public void Out(Vertex[] vertexList)
		{
			DrawCycle.Add(vertexList[V1], vertexList[V2], vertexList[V3]);
			DrawCycle.Add(vertexList[V1], vertexList[V3], vertexList[V4]);
		}
	}
}
