using System;
using TorvoTro.OFE.Graphics.OFE2D;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// Controls fading effects.
	/// </summary>
	public static class Fade {
		/// <summary>
		/// True while a fade is counting down. It is updated only by Update.
		/// </summary>
		public static bool IsActive = false;
		/// <summary>
		/// Returns true once a fade to black is done and then automatically resets itself.
		/// </summary>
		public static bool OutIsDone {
			// Reading this clears the flag, so only the first caller after a fade-out sees true.
			get {
				if (outIsDone) {
					outIsDone = false;
					return true;
				} else {
					return false;
				}
			}
		}
		/// <summary>
		/// Returns true is a fadeout is active.
		/// </summary>
		public static bool ActiveOut {
			get {
				// The sign of fader gives the direction: negative means fading out and positive
				// means fading in.
				if (fader < 0) {
					return true;
				} else {
					return false;
				}
			}
		}
		static Shape curtain;
		static Color color = Color.Black;
		public static Color LastColor = Color.Black;
		static int fader = 0;
		static int fadeFrom = 0;
		static bool outIsDone = false;
		/// <summary>
		/// Fades all drawn graphics in from a color.
		/// </summary>
		/// <param name="color">The color to fade from.</param>
		/// <param name="seconds">The length of the fade.</param>
		public static void In(Color color, float seconds) {
			Fade.color = color;
			// fader counts update ticks: at SetLPS 60, a 1.5 second fade gives 90 ticks. Zero
			// seconds gives 0, and the next Update disposes the curtain.
			fader = (int)Math.Floor(seconds * Core.SetLPS);
			fadeFrom = (int)Math.Floor(seconds * Core.SetLPS);
			outIsDone = false;
			resetCurtain();
			createCurtain(color);
			// A fade-in starts fully covered. A fade-out starts from the Box default opacity.
			curtain.Opacity = 1;
		}
		/// <summary>
		/// Fades all drawn graphics in from the color of the last fade.
		/// </summary>
		/// <param name="seconds">The length of the fade.</param>
		public static void InFromLast(float seconds) {
			In(LastColor, seconds);
		}
		/// <summary>
		/// Fades all drawn graphics out to a color.
		/// </summary>
		/// <param name="color">The color to fade to.</param>
		/// <param name="seconds">The length of the fade.</param>
		public static void Out(Color color, float seconds) {
			LastColor = color;
			Fade.color = color;
			// Fade-out stores negative counts, so fadeFrom is negative too and the opacity formula
			// below relies on that sign.
			fader = (int)Math.Floor(seconds * Core.SetLPS) * -1;
			fadeFrom = (int)Math.Floor(seconds * Core.SetLPS) * -1;
			outIsDone = false;
			resetCurtain();
			createCurtain(color);
		}

		public static void Update() {
			// Within -1 to 1 no fade is running, and the curtain is disposed on every such Update.
			if (fader > -1 && fader < 1) {
				IsActive = false;
				if (curtain != null) {
					curtain.Dispose();
				}
			} else {
				IsActive = true;
			}
			// Listeners fire when fader reaches -1 or 1, one tick before it reaches zero. Those that
			// fired are then removed, so each subscription fires only once, and one made by a
			// listener waits for the next fade.
			if (Mather.Approx(fader, -1)) {
				outIsDone = true;
				if (OnFadeOut != null) {
					Delegate[] fired = OnFadeOut.GetInvocationList();
					OnFadeOut(null, EventArgs.Empty);
					foreach (var e in fired) {
						OnFadeOut -= (EventHandler)e;
					}
				}
			} else if (Mather.Approx(fader, 1)) {
				if (OnFadeIn != null) {
					Delegate[] fired = OnFadeIn.GetInvocationList();
					OnFadeIn(null, EventArgs.Empty);
					foreach (var e in fired) {
						OnFadeIn -= (EventHandler)e;
					}
				}
			}
			if (fader > 0) {
				fader -= 1;
			} else if (fader < 0) {
				fader += 1;
			}
			if (fader > 0) {
				// Fade-in opacity falls from about 1 toward 0: with fadeFrom 90 and fader 89, the
				// value is 88/90.
				curtain.Opacity = ((float)fader - 1) / fadeFrom;
			} else if (Mather.Approx(fader, -1)) {
				// The last fade-out tick holds full cover so the screen stays covered until the
				// curtain is removed.
				curtain.Opacity = 1;
			} else if (fader < 0) {
				// Because fadeFrom is negative, this is 1 minus |fader|/|fadeFrom|: -89 of -90
				// gives about 0.011, rising toward 1.
				curtain.Opacity = (float)(fader * -1) / fadeFrom + 1;
			}
		}
		static void createCurtain(Color color) {
			// The curtain is a box spanning the system stage bounds.
			curtain = Shape.Box(Stage.System, 0, color, null, 0, 0.1f, Stage.System.Left, Stage.System.Top, Stage.System.Right, Stage.System.Bottom);
		}
		static void resetCurtain() {
			if (curtain != null) {
				curtain.Dispose();
			}
		}
		/// <summary>
		/// An event that is raised whenever OFE finishes a fade-in effect. OFE unsubscribes each listener after they have been called.
		/// </summary>
		public static EventHandler OnFadeIn { get; set; }
		/// <summary>
		/// An event that is raised whenever OFE finishes a fade-out effect. OFE unsubscribes each listener after they have been called.
		/// </summary>
		public static EventHandler OnFadeOut { get; set; }
	}
}
