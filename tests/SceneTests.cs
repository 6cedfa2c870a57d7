/*
 * Checks the 3D side of the engine: a Scene whose Camera draws Models read from text .x files, the
 * ModelSource reader's frames, triangulation and normals, how Entity adds up parent positions and
 * turns to face a target, and how a CompoundModel reuses its slots and hides its models. Each test
 * that makes a Scene disposes it in a finally block, and Frame.Draw followed by Frame.Pixel and
 * Frame.Near checks what reached the window.
 */
using System.IO;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE3D;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class SceneTests
	{
		/// <summary>A cube two units wide about the origin, its faces quads, the +X face fourth.</summary>
		internal const string Cube = "xof 0303txt 0032\nFrame Cube {\n Mesh CubeMesh {\n 8; -1;-1;-1;, 1;-1;-1;, 1;1;-1;, -1;1;-1;, -1;-1;1;, 1;-1;1;, 1;1;1;, -1;1;1;;\n"
			+ " 6; 4;3,2,1,0;, 4;4,5,6,7;, 4;0,1,5,4;, 4;1,2,6,5;, 4;2,3,7,6;, 4;3,0,4,7;;\n }\n}\n";

		/// <summary>Writes a .x file into a temp folder and gives its path without the extension, as sources take it.</summary>
		internal static string Write(string name, string content)
		{
			// Every call uses the same folder, so writing a name twice overwrites the earlier
			// file; CreateDirectory does nothing when the folder is already there.
			string dir = Path.Combine(Path.GetTempPath(), "ofe-scene-tests");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, name + ".x"), content);
			return Path.Combine(dir, name);
		}

		[Fact]
		public void ASceneDrawsAModelReadFromAnXFileInPerspective()
		{
			Scene scene = new Scene(2f);
			scene.Camera.Position = new Vector(5, -6, 4);
			Model cube = new Model(scene, true, Write("cube", Cube));
			// A path with no file behind it still gives a Model; its source is only marked BadFile
			// with no meshes, as the last two asserts check.
			Model missing = new Model(scene, true, Write("cube", Cube) + "-none");
			try
			{
				Frame.Draw();
				// Three points around the window centre, one above and two below to either side,
				// each expected on a different face of the cube.
				Color top = Frame.Pixel(160, 95), left = Frame.Pixel(140, 130), right = Frame.Pixel(180, 130);
				Assert.False(Frame.Near(top, Display.BackgroundColor));
				Assert.False(Frame.Near(top, left) || Frame.Near(left, right) || Frame.Near(top, right));
				Assert.True(Frame.Near(Frame.Pixel(20, 20), Display.BackgroundColor));

				cube.X = 50;
				Frame.Draw();
				Assert.True(Frame.Near(Frame.Pixel(160, 120), Display.BackgroundColor));

				cube.X = 0;
				// Seen from far up the Z axis the cube is drawn small in perspective, so the point
				// that showed its top face is background.
				scene.Camera.Position = new Vector(5, -6, 40);
				Frame.Draw();
				Assert.True(Frame.Near(Frame.Pixel(160, 95), Display.BackgroundColor));
				Assert.True(missing.Source.BadFile);
				Assert.Empty(missing.Source.Meshes);
			}
			finally { scene.Dispose(); }
		}

		[Fact]
		public void TheXReaderReadsFramesTriangulatesFacesAndLaysNormalsOnVertices()
		{
			string file = Write("frames", "xof 0303txt 0032\ntemplate Frame { <3D82AB46-62DA-11cf-AB39-0020AF71E433> [...] }\n"
				+ "Frame Body { FrameTransformMatrix { 1,0,0,0, 0,1,0,0, 0,0,1,0, 1,2,3,1;; }\n"
				+ " Frame Arm { FrameTransformMatrix { 1,0,0,0, 0,1,0,0, 0,0,1,0, 0,0,5,1;; } // a comment\n"
				+ "  Mesh { 5; 0;0;0;, 1;0;0;, 1;1;0;, 0;1;0;, 0;0;1;;\n   2; 4;0,1,2,3;, 3;0,1,4;;\n"
				+ "   MeshNormals { 2; 0;0;1;, 0;-1;0;; 2; 4;0,0,0,0;, 3;1,1,1;; }\n   MeshMaterialList { 1; 2; 0,0;; Material { 1;1;1;1;; 1; 0;0;0;; 0;0;0;; } }\n  }\n }\n}\n");
			ModelSource source = new ModelSource(file);

			Assert.False(source.BadFile);
			Assert.Single(new ModelSource(file + ".x").Meshes);
			Assert.Equal(new[] { "Body", "Arm" }, source.Bones.ConvertAll(b => b.Name));
			Mesh mesh = Assert.Single(source.Meshes);
			Assert.Same(source.Bones[1], mesh.ParentBone);
			// Frame translations add up: Body's 1, 2, 3 plus Arm's 0, 0, 5 gives 1, 2, 8.
			Assert.Equal(new Vector(1, 2, 8), mesh.ParentBone.AbsolutePosition);
			// The quad 0,1,2,3 is split as a fan from its first vertex into 0,1,2 and 0,2,3; the
			// triangle stays as it is.
			Assert.Equal(new[] { new Poly(0, 1, 2), new Poly(0, 2, 3), new Poly(0, 1, 4) }, mesh.Polygons);
			// Face normals are laid on each face's vertices: vertex 3 is only in the quad, whose
			// normal is 0,0,1, and vertex 4 only in the triangle, whose normal is 0,-1,0.
			Assert.Equal(new Vector(0, 0, 1), mesh.Normals[3]);
			Assert.Equal(new Vector(0, -1, 0), mesh.Normals[4]);

			Assert.True(new ModelSource(Write("binary", "xof 0303bin 0032 ...")).BadFile);
			// The first 120 characters stop inside the mesh data; the partly read mesh is not
			// kept.
			ModelSource cut = new ModelSource(Write("cut", Cube.Substring(0, 120)));
			Assert.True(cut.BadFile);
			Assert.Empty(cut.Meshes);
		}

		[Fact]
		public void AbsolutePositionAddsUpParentsAndFaceTurnsTowardATarget()
		{
			Entity root = new Entity() { Position = new Vector(1, 2, 3) }, mid = new Entity(), leaf = new Entity();
			mid.Position = new Vector(10, 0, 0);
			leaf.Position = new Vector(0, 0, 100);
			root.AddChild(mid);
			mid.AddChild(leaf);
			Assert.Equal(new Vector(11, 2, 103), leaf.AbsolutePosition);
			// Adding leaf to root takes mid out of its chain, leaving 1,2,3 plus 0,0,100.
			root.AddChild(leaf);
			Assert.Equal(new Vector(1, 2, 103), leaf.AbsolutePosition);

			Entity target = new Entity() { Position = new Vector(-3, 2, 6) };
			// From root at 1,2,3 the target lies along -4,0,3, of length 5, so root's front, +Y
			// turned by its yaw, pitch and roll, must become -0.8, 0, 0.6.
			root.Face(target);
			Vector front = new Vector(0, 1, 0) * Matrix.CreateFromYawPitchRoll(root.Yaw, root.Pitch, root.Roll);
			Assert.Equal(0.6f, front.Z, 4);
			Assert.Equal(-0.8f, front.X, 4);
		}

		[Fact]
		public void CompoundModelReusesClearedSlotsBeforeGrowing()
		{
			Scene scene = new Scene(2f);
			ModelSource source = new ModelSource(Write("cube", Cube));
			try
			{
				CompoundModel compound = new CompoundModel(scene, 2, new Vector(0, 0, 0));
				compound.Add(source, new Vector(1, 0, 0));
				compound.Add(source, new Vector(2, 0, 0));
				compound.Add(source, new Vector(3, 0, 0));
				// Made with 2, the compound grows to 3 on the third Add.
				Assert.Equal(3, compound.Capacity);
				Assert.Equal(3, compound.Count);

				compound.Clear();
				Assert.Equal(0, compound.Count);
				Assert.Equal(3, compound.Capacity);
				Assert.Equal(0, scene.ActiveModelCount);

				// This Add takes a cleared slot, so Capacity stays 3.
				compound.Add(source, new Vector(4, 0, 0), new Vector(0, 0, 90), Vector.One);
				Assert.Equal(3, compound.Capacity);
				Assert.Equal(1, scene.ActiveModelCount);
			}
			finally { scene.Dispose(); }
		}

		[Fact]
		public void HidingACompoundModelHidesItsModels()
		{
			Scene scene = new Scene(2f);
			scene.Camera.Position = new Vector(5, -6, 4);
			try
			{
				CompoundModel compound = new CompoundModel(scene, 1, Vector.Zero);
				compound.Add(new ModelSource(Write("cube", Cube)), Vector.Zero);
				Frame.Update();
				Frame.Draw();
				Assert.False(Frame.Near(Display.BackgroundColor, Frame.Pixel(160, 130)));
				compound.Visible = false;
				Frame.Update();
				Frame.Draw();
				Assert.True(Frame.Near(Display.BackgroundColor, Frame.Pixel(160, 130)));
			}
			finally { scene.Dispose(); }
		}
	}
}
