using System;
using System.Runtime.CompilerServices;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;

[assembly: InternalsVisibleTo("OFE.Tests")]

namespace TorvoTro.OFE
{
	/// <summary>
	/// The engine's start and loop: a game opens the window with Init, builds its stages and
	/// scenes, then hands the loop to Run.
	/// </summary>
	public static class Core
	{
		/// <summary>The window that OFE draws into.</summary>
		public static GLWindow glWindow;
		/// <summary>True once the window has begun to close.</summary>
		public static bool IsShuttingDown = false;
		/// <summary>The number of logic updates run each second.</summary>
		public static int SetLPS = 60;
		/// <summary>Frames drawn in the last full second.</summary>
		public static int fps;
		internal static int fpsCounter;
		internal static long fpsTimer;
		internal static DateTime lastUpdate = DateTime.Now;
		/// <summary>Batches sent to OpenGL in the last frame.</summary>
		public static int DrawCalls;
		/// <summary>Vertices added in the last frame.</summary>
		public static int VertCount;

		/// <summary>Raised once each update, after the mouse and before the stages and scenes.</summary>
		public static event EventHandler OnUpdate;

		/// <summary>
		/// Opens a window of the given title and game size and starts the engine's parts.
		/// </summary>
		public static void Init(string title, int width, int height)
		{
			Debug.Log("Starting OFE...");
			IsShuttingDown = false;
			glWindow = new GLWindow(title, width, height);
			glWindow.Visible = true;
			glWindow.MakeCurrent();
			// Display.Init derives a viewport only when none is set, so the game size is set first.
			Display.SetViewport(width, height);
			Display.Init();
			Display.WindowTitle = title;
			DrawCycle.Init();
			Input.Mouse.Init();
			Stage.System = new Stage(0f);
			Stage.GUI = new Stage(0.5f);
			lastUpdate = DateTime.Now;
			Debug.LogSuccess("OFE has started.");
		}

		/// <summary>Runs the loop until the window closes: SetLPS updates a second, and a frame after each.</summary>
		public static void Run()
		{
			glWindow.Run(SetLPS, SetLPS);
		}

		/// <summary>Closes the window, which ends Run.</summary>
		public static void Exit()
		{
			glWindow.Exit();
		}

		internal static void Update()
		{
			Input.Mouse.UpdateAll();
			if (OnUpdate != null)
				OnUpdate(null, EventArgs.Empty);
			GraphicGroup.UpdateAll();
			Fade.Update();
			GUI.Widget.UpdateAll();
		}

		internal static void Shutdown()
		{
			if (IsShuttingDown)
				return;
			IsShuttingDown = true;
			Debug.Log("Shutting OFE down...");
			DrawCycle.Shutdown();
		}
	}
}
