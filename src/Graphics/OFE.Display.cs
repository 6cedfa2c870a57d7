using System;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// The Display class manages the monitor info, window size, background color, and mouse/keyboard events.
	/// </summary>
	public static class Display {
		public static bool IsFullScreen = false;
		public static Color BackgroundColor = Color.Black;

		static string windowTitle; /// <summary>The title (caption) of the window.</summary>
		static int titleSafePercentage = 10;
		static int actionSafePercentage = 5;

		internal static void Init() {
			Debug.Log("Initializing the Display...");
			// See what specs the video card has...
			Core.glWindow.glVersionString = GL.GetString(StringName.Version);
			// The driver's version string is split on dots, so "4.6.0 vendor" gives the parts "4",
			// "6" and "0 vendor". Only the first two are parsed.
			string[] versionParts = Core.glWindow.glVersionString.Split('.');
			if (versionParts.Length >= 2) {
				// TryParse writes 0 when a part is not a plain number, so a malformed string
				// leaves the version as 0.0 rather than throwing.
				int.TryParse(versionParts[0], out Core.glWindow.glVersionMajor);
				int.TryParse(versionParts[1], out Core.glWindow.glVersionMinor);
			}
			// The shading language version is queried only for this log line and is not stored.
			Debug.Log("OpenGL version is " + Core.glWindow.glVersionString + " with shader version " + GL.GetString(StringName.ShadingLanguageVersion) + ".");

			// Set special stuff...
			Core.glWindow.VSync = VSyncMode.Off;
			// The depth test is enabled once here and applies to all later drawing.
			GL.Enable(EnableCap.DepthTest); // make sure nothing in the background gets overlayed by something else
			LogErrors();

			// Position the screen...
			if (Width < 0) {
				// No viewport width provided; use the native aspect ratio!
				SetViewportAspect(NativeAspectRatio);
			}
			if (IsFullScreen) {
				SetFullScreen(true);
			} else {
				fitOnScreen();
			}
			CenterWindow();
			LogErrors();
			Debug.LogSuccess("The Display was initialized.");
			Debug.LogNote("The screen resolution is " + Resolution.X + "x" + Resolution.Y + ".");
		}
		/// <summary>The title (caption) of the window.</summary>
		public static string WindowTitle {
			get { return windowTitle; }
			set {
				windowTitle = value;
				// The window is not touched during shutdown, but the title is still stored.
				if (!Core.IsShuttingDown) {
					Core.glWindow.Title = value;
				}
			}
		}
		/// <summary>
		/// Centers the window on the screen.
		/// </summary>
		public static void CenterWindow() {
			if (!IsFullScreen) {
				// Integer halves are used, so an odd leftover pixel goes to the right and bottom.
				// Full-screen windows are left where they are.
				Core.glWindow.X = DisplayDevice.Default.Width / 2 - Core.glWindow.Width / 2;
				Core.glWindow.Y = DisplayDevice.Default.Height / 2 - Core.glWindow.Height / 2;
			}
		}
		/// <summary>
		/// Checks that the window is not larger than the monitor's resolution.
		/// </summary>
		static void fitOnScreen() {
			// Set sizes...
			int w = ActualWidth, h = ActualHeight;

			// The window is shrunk only when it passes 95% of the monitor in either axis. It is
			// then set to 85% of the monitor width. On a 1920x1080 monitor the limit is 1824x1026,
			// and the new width is 1632. With the native ratio of about 1.778, the height becomes
			// 918.
			if (w > Resolution.X * 0.95f || h > Resolution.Y * 0.95f) {
				w = (int)(Resolution.X * 0.85f);
				// The height always comes from the width and a ratio, never from the monitor
				// height. A locked ratio wins over the monitor's own.
				if (AspectRatioIsLocked)
					h = (int)(w / LockedAspectRatio);
				else
					h = (int)(w / NativeAspectRatio);
				SetSize(w, h);
			}
		}
		/// <summary>The resolution of the monitor.</summary>
		public static CoordInt Resolution {
			get {
				return new CoordInt(DisplayDevice.Default.Width, DisplayDevice.Default.Height);
			}
		}
		public static Coord Scale {
			get {
				// This gives the game size per window pixel. A 1280-wide game in a 640-wide window
				// gives an X scale of 2. A window with zero size makes this divide by zero.
				return new Coord((float)Width / ActualWidth, (float)Height / ActualHeight);
			}
		}
		/// <summary>The width of the actual game.</summary>
		static int width;
		public static int Width {
			get { return width; }
			private set { width = value; }
		}
		/// <summary>The height of the actual game.</summary>
		static int height;
		public static int Height {
			get { return height; }
			private set { height = value; }
		}
		/// <summary>The width of the actual window.</summary>
		public static int ActualWidth {
			get { return Core.glWindow.Width; }
		}
		/// <summary>The height of the actual window.</summary>
		public static int ActualHeight {
			get { return Core.glWindow.Height; }
		}
		/// <summary>The aspect ratio (Width / Height) of the current window.</summary>
		public static float AspectRatio {
			get {
				return (float)ActualWidth / ActualHeight;
			}
		}
		/// <summary>When true, the aspect ratio's width and height will always be changed in proportion to one another.</summary>
		static bool aspectRatioIsLocked = false;
		public static bool AspectRatioIsLocked {
			get { return aspectRatioIsLocked; }
			private set { aspectRatioIsLocked = value; }
		}
		/// <summary>The desired, locked aspect ratio of the window.</summary>
		static float lockedAspectRatio = 1f;
		internal static float LockedAspectRatio {
			get { return lockedAspectRatio; }
			private set { lockedAspectRatio = value; }
		}
		/// <summary>Locks the aspect ratio to the ratio provided.</summary>
		public static void LockAspectRatio(float ratio) {
			AspectRatioIsLocked = true;
			LockedAspectRatio = ratio;
			// Update window...
			SetSize(Display.ActualWidth, Display.ActualHeight);
			fitOnScreen();
		}
		/// <summary>Unlocks the aspect ratio.</summary>
		public static void UnlockAspectRatio() {
			AspectRatioIsLocked = false;
		}
		/// <summary>The y-position of the top of the screen.</summary>
		public static int Top {
			get { return 0; }
		}
		/// <summary>The y-position of the bottom of the screen.</summary>
		public static int Bottom {
			get { return Height; }
		}
		/// <summary>The x-position of the left of the screen.</summary>
		public static int Left {
			get { return 0; }
		}
		/// <summary>The x-position of the right of the screen.</summary>
		public static int Right {
			get { return Width; }
		}
		/// <summary>The center of the screen.</summary>
		public static Coord Center {
			// The halving is integer division, so a width of 801 gives 400, not 400.5.
			get { return new Coord(Width / 2, Height / 2); }
		}
		/// <summary>
		/// The Title-Safe percentage represents 
		/// how far away from the true edge of the screen 
		/// all important navigation buttons, etc. should be.
		/// </summary>
		public static int TitleSafePercentage {
			get { return titleSafePercentage; }
			set { titleSafePercentage = value; }
		}
		/// <summary>
		/// The Action-Safe percentage represents 
		/// how far away from the true edge of the screen 
		/// spite, vengence, action, etc. should be.
		/// </summary>
		public static int ActionSafePercentage {
			get { return actionSafePercentage; }
			set { actionSafePercentage = value; }
		}
		/// <summary>The native aspect ratio of the current monitor.</summary>
		public static float NativeAspectRatio {
			get { return (float)DisplayDevice.Default.Width / DisplayDevice.Default.Height; }
		}
		/// <summary>Returns true if the given area has components which are on the display.</summary>
		public static bool IsOnScreen(float X1, float Y1, float X2, float Y2) {
			// The area counts as off screen only when both corners lie past the same edge. An area
			// that spans the whole display still counts as on screen.
			if ((X1 < 0.0f && X2 < 0.0f) || (Y1 < 0.0f && Y2 < 0.0f) || (X1 > Display.Width && X2 > Display.Width) || (Y1 > Display.Height && Y2 > Display.Height))
				return false;
			return true;
		}
		/// <summary>Changes the resolution of the display/monitor.</summary>
		public static void SetResolution(int width, int height) {
			if (!IsFullScreen)
				return;
			if (AspectRatioIsLocked && !IsFullScreen) {
				if (width > height) {
					height = Mather.Round(width / LockedAspectRatio);
				} else {
					width = Mather.Round(height * LockedAspectRatio);
				}
			}
			// Both sides at once: the window reports a new size only when X answers, so setting
			// Width and then Height would resize with the old width.
			Core.glWindow.ClientSize = new System.Drawing.Size(width, height);
			// The mode is requested at 32 bits per pixel and 60 Hz.
			DisplayDevice.Default.ChangeResolution(width, height, 32, 60);
			OFE2D.Stage.RecenterAll();
		}
		/// <summary>Changes the resolution of the window.</summary>
		public static void SetSize(int width, int height) {
			// The lock is skipped in full screen, so the window can match the monitor exactly.
			if (AspectRatioIsLocked && !IsFullScreen) {
				// Always resize in proportion to the locked ratio...
				if (width > height) {
					height = Mather.Round(width / LockedAspectRatio);
				} else {
					width = Mather.Round(height * LockedAspectRatio);
				}
			}
			// Both sides at once: the window reports a new size only when X answers, so setting
			// Width and then Height would resize with the old width.
			Core.glWindow.ClientSize = new System.Drawing.Size(width, height);
			OFE2D.Stage.RecenterAll();
		}
		/// <summary>Changes the size of the game to maintain the specified resolution.</summary>
		public static void SetViewport(int width, int height) {
			Width = width;
			Height = height;
			OFE2D.Stage.RecenterAll();
		}
		/// <summary>Changes the size of the game to maintain the specified resolution using the current aspect ratio</summary>
		public static void SetViewport(int height) {
			// Height must be stored before SetViewportAspect runs, because it derives the width
			// from Height.
			Height = height;
			SetViewportAspect(NativeAspectRatio);
		}
		/// <summary>Changes the size of the game to maintain the specified aspect ratio based on the native height.</summary>
		public static void SetViewportAspect(float aspectRatio) {
			if (!float.IsNaN(aspectRatio)) {
				// The game width comes from the stored height. A height of 720 at ratio 1.778
				// gives 1280. A NaN ratio, as from 0/0, leaves the viewport unchanged.
				int newWidth = (int)Math.Round(aspectRatio * Height);
				SetViewport(newWidth, Height);
			}
		}
		public static void ToggleFullScreen() {
			// Switch...
			if (IsFullScreen)
				SetFullScreen(false);
			else
				SetFullScreen(true);
		}
		public static void SetFullScreen(bool enabled) {
			// Update status...
			if (enabled) {
				IsFullScreen = true;
				// IsFullScreen is set first so that SetSize skips the aspect lock and uses the
				// exact monitor size.
				SetSize(Resolution.X, Resolution.Y);
			} else {
				IsFullScreen = false;
				Core.glWindow.WindowState = OpenTK.WindowState.Normal;
				DisplayDevice.Default.RestoreResolution();
				fitOnScreen();
				CenterWindow();
			}
			// Update window...
			if (IsFullScreen) {
				Core.glWindow.WindowState = OpenTK.WindowState.Fullscreen;
			}
		}
		/// <summary>True when vertical synchronization is enabled.</summary>
		public static bool VSyncEnabled {
			get {
				switch (Core.glWindow.VSync) {
					case VSyncMode.On:
					// Adaptive sync counts as enabled, but the setter only ever chooses On or Off.
					case VSyncMode.Adaptive:
						return true;
					default:
						return false;
				}
			}
			set {
				if (value)
					Core.glWindow.VSync = VSyncMode.On;
				else
					Core.glWindow.VSync = VSyncMode.Off;
				LogErrors();
			}
		}
		public static void EnableVSync() {
			Core.glWindow.VSync = VSyncMode.On;
			LogErrors();
		}
		public static void DisableVSync() {
			Core.glWindow.VSync = VSyncMode.Off;
			LogErrors();
		}

		static bool anisotropyEnabled = false;
		static int anisotropicSamples = 0;
		public static bool AnisotropyEnabled {
			get { return anisotropyEnabled; }
			private set { anisotropyEnabled = value; }
		}
		public static int AnisotropicSamples {
			get { return anisotropicSamples; }
			private set { anisotropicSamples = value; }
		}
		public static void EnableAnisotropy(int samples) {
			AnisotropyEnabled = true;
			AnisotropicSamples = samples;
		}
		public static void EnableAnisotropy() {
			// With no argument, 16 samples are used.
			EnableAnisotropy(16);
		}
		public static void DisableAnisotropy() {
			// The sample count is reset to 0, so it stays 0 whenever anisotropy is off.
			AnisotropyEnabled = false;
			AnisotropicSamples = 0;
		}

		public static void EnableAntiAliasing() {
			// This turns polygon smoothing on and asks for its best quality, a hint OpenGL may ignore.
			GL.Enable(EnableCap.PolygonSmooth);
			GL.Hint(HintTarget.PolygonSmoothHint, HintMode.Nicest);
			LogErrors();
		}
		public static void DisableAntiAliasing() {
			GL.Disable(EnableCap.PolygonSmooth);
			GL.Hint(HintTarget.PolygonSmoothHint, HintMode.Fastest);
			LogErrors();
		}

		private static EventHandler onClose; /// <summary>When the window is closed</summary>
		public static EventHandler OnClose { get { return onClose; } set { onClose = value; } }
		private static EventHandler onResize; /// <summary>When the window's size is altered</summary>
		public static EventHandler OnResize { get { return onResize; } set { onResize = value; } }
		private static EventHandler onRotate; /// <summary>When the orientation is changed from landscape to portrait</summary>
		public static EventHandler OnRotate { get { return onRotate; } set { onRotate = value; } }

		/// <summary>Logs any OpenGL errors (with some text description).</summary>
		/// <returns>Returns true if error(s) occured.</returns>
		public static bool LogErrors() {
			// While a draw cycle is active, errors are not read. They stay queued in OpenGL and
			// get reported by the next call made outside the cycle.
			if (DrawCycle.IsActive) {
				return false;
			} else {
				bool returnValue = false;
				// GL.GetError returns one error flag per call and clears it. The loop runs until
				// NoError so that every pending flag is logged and cleared.
				for (var error = GL.GetError(); error != OpenTK.Graphics.OpenGL.ErrorCode.NoError; error = GL.GetError()) {
					returnValue = true;
					switch (error) {
						case OpenTK.Graphics.OpenGL.ErrorCode.InvalidFramebufferOperation:
							Debug.LogFailure("OpenGL reported that a recent frame buffer operation was invalid!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.InvalidOperation:
							Debug.LogFailure("OpenGL reported that an invalid operation was attempted!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.InvalidValue:
							Debug.LogFailure("OpenGL reported that an invalid value was passed!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.OutOfMemory:
							Debug.LogFailure("OpenGL reported that it is out of memory!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.StackOverflow:
							Debug.LogFailure("OpenGL reported that a stack overflow occured!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.StackUnderflow:
							Debug.LogFailure("OpenGL reported that a stack underflow occured!");
							break;
						case OpenTK.Graphics.OpenGL.ErrorCode.TextureTooLargeExt:
							Debug.LogFailure("OpenGL reported that a recently mounted texture was too large for this system's graphics card!");
							break;
						default:
							Debug.LogFailure("OpenGL error: " + error.ToString() + "!");
							break;
					}
				}
				return returnValue;
			}
		}
	}
}
