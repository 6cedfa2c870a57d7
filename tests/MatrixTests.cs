using TorvoTro.OFE.Graphics;
using Xunit;

namespace OFE.Tests
{
	public class MatrixTests
	{
		static void near(Vector expected, Vector actual)
		{
			Assert.True(Vector.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void DecompositionGivesBackWhatTheCreateMethodsPutIn()
		{
			// With row vectors the leftmost factor applies first: move, scale, turn, then shift to
			// (160, 120).
			Matrix view = Matrix.Create2dTranslation(-40, 25) * Matrix.Create2dScale(2.5f) * Matrix.Create2dRotation(30) * Matrix.Create2dTranslation(160, 120);
			// 2D matrices leave Z at scale 1.
			near(new Vector(2.5f, 2.5f, 1), view.GetScale());
			// A 2D rotation is reported in degrees about Z.
			near(new Vector(0, 0, 30), view.GetRotation());
			// The translation is where the point 0, 0 ends up.
			near(Vector.Transform(Vector.Zero, view), view.GetTranslation());
			// Angles come back in -180..180, so 225 reads as -135.
			near(new Vector(0, 0, -135), Matrix.Create2dRotation(225).GetRotation());
			near(new Vector(7, -3, 0), Matrix.Create2dTranslation(7, -3).GetTranslation());
		}

		[Fact]
		public void MatricesApplyLeftFirstToRowVectors()
		{
			Matrix turnThenMove = Matrix.Create2dRotation(90) * Matrix.CreateTranslation(10, 0, 0);
			// Turning first takes (1, 0, 0) to (0, 1, 0), and the move then gives (10, 1, 0). In
			// the other order the result would be (0, 11, 0).
			near(new Vector(10, 1, 0), new Vector(1, 0, 0) * turnThenMove);
			// Yaw turns about Z, which is up.
			near(new Vector(0, 1, 0), Vector.Transform(new Vector(1, 0, 0), Matrix.CreateFromYawPitchRoll(90, 0, 0)));
			// Pitch lifts +Y toward +Z.
			near(new Vector(0, 0, 1), Vector.Transform(new Vector(0, 1, 0), Matrix.CreateFromYawPitchRoll(0, 90, 0)));
		}

		[Fact]
		public void InvertUndoesCreateLookAt()
		{
			Vector eye = new Vector(4, -6, 3);
			Vector target = new Vector(1, 2, 0);
			Matrix view = Matrix.CreateLookAt(eye, target, Vector.Up);
			// The eye goes to the view's origin and the target straight down -Z.
			near(Vector.Zero, eye * view);
			// The distance is sqrt(3² + 8² + 3²) = sqrt(82).
			near(new Vector(0, 0, -Vector.Distance(eye, target)), target * view);
			Vector point = new Vector(-2, 5, 7);
			near(point, point * view * Matrix.Invert(view));
			Matrix identity = view * Matrix.Invert(view);
			// The product must be the identity, so scale is 1 and there is no translation.
			near(new Vector(1, 1, 1), identity.GetScale());
			near(Vector.Zero, identity.GetTranslation());
		}

		[Fact]
		public void VectorOperations()
		{
			near(new Vector(0, 0, 1), Vector.Cross(new Vector(1, 0, 0), new Vector(0, 1, 0)));
			Assert.Equal(32f, Vector.Dot(new Vector(1, 2, 3), new Vector(4, 5, 6)));
			near(new Vector(0, 0.6f, 0.8f), Vector.Normalize(new Vector(0, 3, 4)));
			Assert.Equal(Vector.Zero, Vector.Normalize(Vector.Zero));
			Assert.Equal(5f, Vector.Distance(Vector.Zero, new Vector(0, 3, 4)));
		}
	}
}
