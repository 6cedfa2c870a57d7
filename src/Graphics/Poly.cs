/*
 * A triangle as three indices into a vertex array; Out passes those vertices to DrawCycle in V1,
 * V2, V3 order.
 */
using TorvoTro.OFE.Graphics.OFE3D;
using System.Diagnostics;
namespace TorvoTro.OFE.Graphics
{
	[DebuggerDisplay("{V1}, {V2}, {V3}")]
	public struct Poly
	{
		public int V1, V2, V3;

		public Poly(int v1, int v2, int v3)
		{
			V1 = v1;
			V2 = v2;
			V3 = v3;
		}

		public void Out(Vertex[] vertexList)
		{
			DrawCycle.Add(vertexList[V1], vertexList[V2], vertexList[V3]);
		}
	}
}
