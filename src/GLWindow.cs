using System;
using OpenTK;
using OpenTK.Graphics;
using TorvoTro.OFE.Graphics;

namespace TorvoTro.OFE
{
	/// <summary>
	/// The engine's window: an OpenTK GameWindow that hands its updates, frames, pointer, size and
	/// closing to the engine.
	/// </summary>
	public class GLWindow : GameWindow
	{
		/// <summary>The OpenGL version as the driver reports it, and its two leading numbers.</summary>
		public string glVersionString = string.Empty;
		public int glVersionMajor;
		public int glVersionMinor;
		/// <summary>True while the window is taller than it is wide.</summary>
		bool portrait;

		internal GLWindow(string title, int width, int height)
			: base(width, height, new GraphicsMode(32, 24, 8), title)
		{
			portrait = height > width;
		}

		protected override void OnUpdateFrame(FrameEventArgs e)
		{
			base.OnUpdateFrame(e);
			Core.Update();
		}

		protected override void OnRenderFrame(FrameEventArgs e)
		{
			base.OnRenderFrame(e);
			if (!Core.IsShuttingDown)
				DrawCycle.Draw();
		}

		protected override void OnMouseMove(OpenTK.Input.MouseMoveEventArgs e)
		{
			base.OnMouseMove(e);
			if (Input.Mouse.Default != null)
				foreach (Input.Mouse mouse in Input.Mouse.all)
					mouse.AbsolutePosition = new CoordInt(e.X, e.Y);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (Display.OnResize != null)
				Display.OnResize(this, e);
			// The old orientation is compared before the new one is stored.
			if (portrait != (portrait = Height > Width) && Display.OnRotate != null)
				Display.OnRotate(this, e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			if (Display.OnClose != null)
				Display.OnClose(this, e);
			Core.Shutdown();
		}
	}
}
