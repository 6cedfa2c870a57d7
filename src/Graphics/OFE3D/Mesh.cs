/*
 * Holds one mesh of a .x model as vertex, per-vertex normal and triangle arrays, filled by Read
 * from the token list that ModelSource builds. Read takes the vertex list and the face list, cuts
 * each face into a fan of triangles, then walks the nested objects up to the closing brace. It
 * copies MeshNormals onto vertices and skips any other object with ModelSource.Skip. The shared
 * ref index ends just past the mesh's "}".
 */
using System.Collections.Generic;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using System.Diagnostics;
using TorvoTro.OFE.Graphics.OFE3D;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	[DebuggerDisplay("{Name} verts: {Vertices.Length}, polys: {Polygons.Length}")]
	public class Mesh
	{
		public string Name;
		public Vector[] Vertices;
		public Vector[] Normals;
		public Poly[] Polygons;
        public Entity ParentBone;

		public Mesh() { }
		private void initializeArrays(int vertices, int polygons)
		{
			Vertices = new Vector[vertices];
			Normals = new Vector[vertices];
			Polygons = new Poly[polygons];
		}

		/// <summary>
		/// Reads the body of a .x Mesh object, its "{" already read and its "}" included: the
		/// vertices, the faces cut into triangles as fans, and MeshNormals laid on the vertices of
		/// each face. Other objects inside the mesh are skipped.
		/// </summary>
		internal void Read(List<string> tokens, ref int at)
		{
			int vertexCount = int.Parse(tokens[at++]);
			Vector[] vertices = readVectors(tokens, ref at, vertexCount);
			int[][] faces = readFaces(tokens, ref at);
			// Each face of n indices gives n - 2 triangles, so a quad adds 2 and a pentagon 3.
			int triangles = 0;
			foreach (int[] face in faces)
				triangles += face.Length - 2;
			initializeArrays(vertexCount, triangles);
			vertices.CopyTo(Vertices, 0);
			int p = 0;
			// A fan keeps the first index, so the face {0,1,2,3} becomes (0,1,2) and (0,2,3).
			foreach (int[] face in faces)
				for (int i = 2; i < face.Length; i++)
					Polygons[p++] = new Poly(face[0], face[i - 1], face[i]);

			while (tokens[at] != "}")
			{
				string type = tokens[at++];
				// A nested object may carry a name before its "{"; the name is stepped over, then
				// the "{" itself.
				if (tokens[at] != "{")
					at++;
				at++;
				if (type == "MeshNormals")
				{
					Vector[] normals = readVectors(tokens, ref at, int.Parse(tokens[at++]));
					int[][] normalFaces = readFaces(tokens, ref at);
					// Normals are matched to vertices by position within the same face, so a
					// vertex shared by faces keeps the normal written last. Both bounds stop
					// mismatched face lists from running past either array.
					for (int f = 0; f < normalFaces.Length && f < faces.Length; f++)
						for (int i = 0; i < normalFaces[f].Length && i < faces[f].Length; i++)
							Normals[faces[f][i]] = normals[normalFaces[f][i]];
				}
				// Skip consumes whatever the object still holds, its "}" included, so MeshNormals
				// ends up read and skipped in one pass.
				ModelSource.Skip(tokens, ref at);
			}
			at++;
		}

		private static Vector[] readVectors(List<string> tokens, ref int at, int count)
		{
			Vector[] vectors = new Vector[count];
			for (int i = 0; i < count; i++, at += 3)
				vectors[i] = new Vector(ModelSource.Number(tokens[at]), ModelSource.Number(tokens[at + 1]), ModelSource.Number(tokens[at + 2]));
			return vectors;
		}

		private static int[][] readFaces(List<string> tokens, ref int at)
		{
			// Faces come as a count, then for each face its index count followed by that many
			// indices.
			int[][] faces = new int[int.Parse(tokens[at++])][];
			for (int f = 0; f < faces.Length; f++)
			{
				faces[f] = new int[int.Parse(tokens[at++])];
				for (int i = 0; i < faces[f].Length; i++)
					faces[f][i] = int.Parse(tokens[at++]);
			}
			return faces;
		}
	}
}
