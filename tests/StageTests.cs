/*
 * Checks 2D drawing on Stages: sprites and boxes at their places, draw order by stage Priority and
 * by the value each graphic is given before its corners, the stage camera's move, zoom and turn,
 * drawing into a Texture, shaders with uniform values, and the screen Fade. Each test disposes its
 * stages and textures in finally and reads the window back with Frame.Pixel. From the asserts,
 * Shape.Box takes that order value, then left, top, right and bottom.
 */
using System;
using OpenTK.Graphics.OpenGL;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class StageTests
	{
		static readonly Color green = new Color(0, 1, 0);

		[Fact]
		public void StageDrawsSpritesAndBoxesWhereTheyStand()
		{
			Stage stage = new Stage(1f);
			try
			{
				Sprite sprite = new Sprite(stage, Frame.Image("ofe-blue.png", System.Drawing.Color.Blue), 0.5f);
				sprite.Position = new Coord(20, 20);
				sprite.ScaleWidth = 2;
				// The box runs from 100,50 to 150,100, so 125,75 is inside it and 160,75 is black.
				Shape box = Shape.Box(stage, 0, green, null, 0, 0.5f, 100, 50, 150, 100);
				Frame.Draw();
				Assert.True(Frame.Near(Color.Blue, Frame.Pixel(34, 22)));
				Assert.True(Frame.Near(green, Frame.Pixel(125, 75)));
				Assert.True(Frame.Near(Color.Black, Frame.Pixel(160, 75)));

				// Hidden, inactive or disposed graphics are not drawn; a second Dispose does nothing.
				sprite.IsVisible = false;
				box.Dispose();
				box.Dispose();
				Frame.Draw();
				Assert.True(Frame.Near(Color.Black, Frame.Pixel(34, 22)));
				Assert.True(Frame.Near(Color.Black, Frame.Pixel(125, 75)));
				Assert.Null(box.Stage);
			}
			finally { stage.Dispose(); }
		}

		[Fact]
		public void LowerZAndLowerPriorityDrawOnTop()
		{
			// front has the lower Priority, so it draws over back where the white and red boxes
			// meet at 95,95.
			Stage back = new Stage(5f), front = new Stage(4f);
			try
			{
				Shape.Box(back, 0, Color.Red, null, 0, 0.9f, 0, 0, 100, 100);
				Shape.Box(back, 0, Color.Blue, null, 0, 0.1f, 0, 0, 50, 50);
				Shape.Box(back, 0, green, null, 0, 0.5f, 0, 0, 80, 80);
				Shape.Box(front, 0, Color.White, null, 0, 1f, 90, 90, 120, 120);
				Frame.Draw();
				// Blue has the lowest value, 0.1, so it covers green and red inside 0..50; at
				// 65,65 only green and red overlap and green's 0.5 wins.
				Assert.True(Frame.Near(Color.Blue, Frame.Pixel(25, 25)));
				Assert.True(Frame.Near(green, Frame.Pixel(65, 65)));
				Assert.True(Frame.Near(Color.White, Frame.Pixel(95, 95)));
				front.Priority = 6f;
				Frame.Draw();
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(95, 95)));
				// A stage may leave the stages while they update.
				new Leaving();
				Frame.Update();
			}
			finally { back.Dispose(); front.Dispose(); }
		}

		class Leaving : Stage
		{
			protected override void Update() { base.Update(); Dispose(); }
		}

		[Fact]
		public void CameraMovesZoomsAndTurnsTheView()
		{
			Stage stage = new Stage(1f);
			try
			{
				Assert.Equal(0f, stage.Left, 3);
				Assert.Equal(320f, stage.Right, 3);
				Shape.Box(stage, 0, green, null, 0, 0.5f, 150, 110, 170, 130);
				stage.Camera.X += 100;
				stage.Camera.Zoom = 2;
				// At zoom 2 the 320 by 240 view shows 160 by 120 stage units about the camera at
				// 260,120: 180..340 across and 60..180 down.
				Assert.Equal(180f, stage.Left, 3);
				Assert.Equal(340f, stage.Right, 3);
				Assert.Equal(60f, stage.Top, 3);
				Assert.Equal(180f, stage.Bottom, 3);
				Assert.Equal(new Coord(260, 120), stage.Center);
				// Stage point 160, 120 is 100 left of the camera, drawn 200 left of the centre.
				Assert.Equal(new Coord(160, 120), stage.ToStage(new Coord(-40, 120)));
				Frame.Draw();
				// The green box at stage x 150..170 lands at screen 160 + (150 - 260) * 2 = -60
				// through -20, left of the window.
				Assert.True(Frame.Near(Color.Black, Frame.Pixel(160, 120)));

				stage.Camera.X -= 100;
				stage.Camera.Zoom = 1;
				stage.Camera.Rotation = 90;
				// Turned 90 at zoom 1, screen point 160,10, 110 above the centre, maps to stage
				// 50,120, 110 left of it, which the red box below covers.
				Coord turned = stage.ToStage(new Coord(160, 10));
				Assert.Equal(50f, turned.X, 3);
				Assert.Equal(120f, turned.Y, 3);
				Shape.Box(stage, 0, Color.Red, null, 0, 0.4f, 40, 110, 60, 130);
				Frame.Draw();
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(160, 10)));
			}
			finally { stage.Dispose(); }
		}

		[Fact]
		public void TargetStageDrawsIntoATextureThatAnotherStageShows()
		{
			Stage inner = new Stage(3f), outer = new Stage(2f);
			Texture target = new Texture(64, 32);
			try
			{
				// inner draws into the 64 by 32 texture instead of the window; with origin and
				// camera at 0,0 its red box starts at texel 0.
				inner.SetTarget(target);
				inner.BackgroundColor = Color.Blue;
				inner.Origin = new Coord(0, 0);
				inner.Camera.X = inner.Camera.Y = 0;
				Shape.Box(inner, 0, Color.Red, null, 0, 0.5f, 0, 0, 16, 16);
				Sprite shown = new Sprite(outer, target, 0.5f);
				shown.Position = new Coord(100, 100);
				Frame.Draw();
				// The texture itself holds what the stage drew: row 0 is the stage's top.
				byte[] texels = new byte[64 * 32 * 4];
				GL.BindTexture(TextureTarget.Texture2D, target.glTextureID);
				GL.GetTexImage(TextureTarget.Texture2D, 0, PixelFormat.Rgba, PixelType.UnsignedByte, texels);
				Assert.Equal(new byte[] { 255, 0, 0, 255 }, new[] { texels[0], texels[1], texels[2], texels[3] });
				// Texels are RGBA bytes in rows of 64, so row 20, column 40 starts at (20 * 64 +
				// 40) * 4; it lies outside the red box and holds the blue background.
				Assert.Equal(new byte[] { 0, 0, 255, 255 }, new[] { texels[(20 * 64 + 40) * 4], texels[(20 * 64 + 40) * 4 + 1], texels[(20 * 64 + 40) * 4 + 2], texels[(20 * 64 + 40) * 4 + 3] });
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(104, 104)));
				Assert.True(Frame.Near(Color.Blue, Frame.Pixel(150, 120)));
			}
			finally { inner.Dispose(); outer.Dispose(); target.Dispose(); }
		}

		[Fact]
		public void ShaderChangesHowAGraphicDrawsAndABrokenOneFallsBack()
		{
			Stage stage = new Stage(1f);
			try
			{
				// The fragment shader ignores the box's own colour and gives 0, level, 0; with
				// level set to 1 the box draws green.
				ShaderProgram shader = new ShaderProgram(
					"void main() { gl_Position = ftransform(); }",
					"uniform float level; void main() { gl_FragColor = vec4(0.0, level, 0.0, 1.0); }");
				Assert.True(shader.IsLoaded);
				shader.Values["level"] = 1f;
				// Its fragment code does not compile, so the box given it draws in its own red.
				ShaderProgram broken = new ShaderProgram("void main() { gl_Position = ftransform(); }", "void main() { not glsl }");
				Assert.False(broken.IsLoaded);
				Assert.True(broken.HasErrors);
				Shape.Box(stage, 0, Color.Red, null, 0, 0.5f, 0, 0, 50, 50).Shader = shader;
				Shape.Box(stage, 0, Color.Red, null, 0, 0.5f, 100, 0, 150, 50).Shader = broken;
				Frame.Draw();
				Assert.True(Frame.Near(green, Frame.Pixel(25, 25)));
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(125, 25)));
			}
			finally { stage.Dispose(); }
		}

		[Fact]
		public void ShaderValuesChangedBetweenFramesShowOnTheNextFrame()
		{
			Stage stage = new Stage(1f);
			try
			{
				ShaderProgram shader = new ShaderProgram(
					"void main() { gl_Position = ftransform(); }",
					"uniform float amount; void main() { gl_FragColor = vec4(1.0 - amount, amount, amount, 1.0); }");
				shader.Values["amount"] = 0f;
				Shape.Box(stage, 0, Color.Red, null, 0, 0.5f, 0, 0, 50, 50).Shader = shader;
				Frame.Draw();
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(25, 25)));
				shader.Values["amount"] = 1f;
				Frame.Draw();
				// amount 0 gives 1,0,0 and amount 1 gives 0,1,1; the new value shows on the next
				// Draw without setting Shader again.
				Assert.True(Frame.Near(new Color(0, 1, 1), Frame.Pixel(25, 25)));
			}
			finally { stage.Dispose(); }
		}

		[Fact]
		public void StageWithADisposedTargetDrawsToTheScreen()
		{
			Stage first = new Stage(3f), stage = new Stage(2f);
			Texture target = new Texture(64, 32);
			try
			{
				Shape.Box(first, 0, Color.Red, null, 0, 0.5f, 200, 150, 250, 200);
				stage.SetTarget(target);
				stage.BackgroundColor = Color.Blue;
				Shape.Box(stage, 0, green, null, 0, 0.5f, 20, 20, 60, 60);
				// With its target disposed the stage draws to the window: its green box shows at
				// 40,40, and its blue background does not cover first's red box.
				target.Dispose();
				Frame.Draw();
				Assert.True(Frame.Near(green, Frame.Pixel(40, 40)));
				Assert.True(Frame.Near(Color.Red, Frame.Pixel(225, 175)));
			}
			finally { first.Dispose(); stage.Dispose(); }
		}

		[Fact]
		public void FadeOutCoversTheScreenThenFadeInUncoversIt()
		{
			int outs = 0, ins = 0;
			// A listener may wait for the next fade-out.
			Fade.OnFadeOut += (s, e) => { outs++; Fade.OnFadeOut += (s2, e2) => outs++; };
			Fade.Out(Color.White, 0.5f);
			// A quarter of Core.SetLPS updates is halfway through the 0.5 fade, so the white
			// cover's red is checked near one half.
			Frame.Update(Core.SetLPS / 4);
			Frame.Draw();
			Color half = Frame.Pixel(160, 120);
			Assert.InRange(half.R, 0.3f, 0.7f);
			Assert.True(Fade.IsActive);
			Frame.Update(Core.SetLPS / 4 + 2);
			// OutIsDone is true once; reading it clears it.
			Assert.True(Fade.OutIsDone);
			Assert.False(Fade.OutIsDone);
			Assert.Equal(1, outs);

			Fade.OnFadeIn += (s, e) => ins++;
			// It fades in from the last fade-out's white: one update in, the window is still
			// nearly white, and a full Core.SetLPS later it is black and the fade is over.
			Fade.InFromLast(0.5f);
			Frame.Update(1);
			Frame.Draw();
			Assert.True(Frame.Pixel(160, 120).R > 0.9f);
			Frame.Update(Core.SetLPS);
			Frame.Draw();
			Assert.True(Frame.Near(Color.Black, Frame.Pixel(160, 120)));
			Assert.Equal(1, ins);
			Assert.False(Fade.IsActive);
			Fade.Out(Color.Black, 0.1f);
			// The 0.1 fade ends within half of Core.SetLPS updates, raising outs to 2.
			Frame.Update(Core.SetLPS / 2);
			Assert.Equal(2, outs);
		}
	}
}
