using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE3D;
using TorvoTro.OFE.Input;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class PickingTests
	{
		static void Near(Vector expected, Vector? actual)
		{
			Assert.True(actual.HasValue);
			Assert.True(Vector.Distance(expected, actual.Value) < 0.001f, expected + " != " + actual.Value);
		}

		[Fact]
		public void TheMouseRayHitsTheModelDrawnUnderThePointer()
		{
			Scene scene = new Scene(2f);
			scene.Camera.Position = new Vector(5, -6, 4);
			Model cube = new Model(scene, true, SceneTests.Write("cube", SceneTests.Cube));
			CoordInt before = Mouse.Default.AbsolutePosition;
			try
			{
				Near(new Vector(1, 0, 0), new Ray(new Vector(5, 0, 0), new Vector(-1, 0, 0)).Intersects(cube));
				Assert.Null(new Ray(new Vector(5, 3, 0), new Vector(-1, 0, 0)).Intersects(cube));
				Near(new Vector(0, 0, -1), new Ray(new Vector(0, 0, 5), new Vector(0, 0, -1)).Intersects(new Plane(Vector.Up, 1)));

				// Seen from (5, -6, 4), Z up, the +X face is drawn right of the centre, the -Y face
				// left of it (told apart by Model.Draw's shading, light along (1, 2, 3)): the
				// pointer over each picks that face.
				Frame.Draw();
				float x = 0.3f + 0.7f / (float)System.Math.Sqrt(14), y = 0.3f + 1.4f / (float)System.Math.Sqrt(14);
				Assert.True(Frame.Near(new Color(x, x, x), Frame.Pixel(185, 135)));
				Assert.True(Frame.Near(new Color(y, y, y), Frame.Pixel(135, 135)));
				Mouse.Default.AbsolutePosition = new CoordInt(185, 135);
				Assert.Equal(1, scene.MouseRay().Intersects(cube).Value.X, 3);
				Mouse.Default.AbsolutePosition = new CoordInt(135, 135);
				Assert.Equal(-1, scene.MouseRay().Intersects(cube).Value.Y, 3);

				Mouse.Default.AbsolutePosition = new CoordInt(40, 40);
				Assert.True(Frame.Near(Display.BackgroundColor, Frame.Pixel(40, 40)));
				Assert.Null(scene.MouseRay().Intersects(cube));
			}
			finally
			{
				Mouse.Default.AbsolutePosition = before;
				scene.Dispose();
			}
		}

		[Fact]
		public void ARayTakesTheNearestHitAndNoneBehindItsSource()
		{
			Scene scene = new Scene(2f);
			Model cube = new Model(scene, true, SceneTests.Write("cube", SceneTests.Cube));
			try
			{
				// The +X face comes before the -X face in the file: from the -X side it is the far one.
				Near(new Vector(-1, 0.5f, 0), new Ray(new Vector(-5, 0.5f, 0), new Vector(1, 0, 0)).Intersects(cube));
				Assert.Null(new Ray(new Vector(5, 0, 0), new Vector(1, 0, 0)).Intersects(cube));
				cube.Position = new Vector(0, 0, 10);
				Near(new Vector(0.2f, 0, 9), new Ray(new Vector(0.2f, 0, 0), new Vector(0, 0, 1)).Intersects(cube));
				Model missing = new Model(scene, true, SceneTests.Write("cube", SceneTests.Cube) + "-none");
				Assert.Null(new Ray(new Vector(5, 0, 0), new Vector(-1, 0, 0)).Intersects(missing));
				Assert.Null(new Ray(new Vector(5, 0, 0), new Vector(-1, 0, 0)).Intersects(new Model(scene)));
			}
			finally { scene.Dispose(); }
		}

		[Fact]
		public void ARayMeetsAScaledModelWhereItIsDrawn()
		{
			Scene scene = new Scene(2f);
			Model cube = new Model(scene, true, SceneTests.Write("cube", SceneTests.Cube));
			try
			{
				// Scaled along X, then yawed a quarter turn, as Model.Draw places it: the -Y face stands at y = -2.
				cube.Scale = new Vector(2, 1, 1);
				cube.Yaw = 90;
				Near(new Vector(0, -2, 0.5f), new Ray(new Vector(0, -5, 0.5f), new Vector(0, 1, 0)).Intersects(cube));
			}
			finally { scene.Dispose(); }
		}

		[Fact]
		public void APlaneParallelToARayIsNeverHit()
		{
			Ray ray = new Ray(new Vector(0, 0, 5), new Vector(1, 0, 0));
			Plane ground = new Plane(Vector.Up, 0);
			Assert.Null(ray.IntersectDistance(ground));
			Assert.Null(ray.Intersects(ground));
			Assert.Equal(-5, new Ray(new Vector(0, 0, 5), new Vector(0, 0, 1)).IntersectDistance(ground).Value, 4);
		}
	}
}
