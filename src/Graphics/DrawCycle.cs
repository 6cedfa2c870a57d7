using System;
using OpenTK.Graphics.OpenGL;
using TorvoTro.OFE.Graphics.OFE2D;
using TorvoTro.OFE.Graphics.OFE3D;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// Provides access to the render pipeline and its drawing run loop.
	/// </summary>
	public static class DrawCycle {
		/// <summary>
		/// Ignore this unless you're working heavily with vertices.
		/// </summary>
		public const int BufferSize = 1024;
		/// <summary>
		/// Ignore this unless you're working heavily with vertices.
		/// </summary>
		public const int VertsPerPoly = 3;
		internal static int glFrameBufferID;
		static int glVertexArrayID;
		static Texture target;
		static Vertex[] verts;
		static short[] indices;
		static int position;
		private static Matrix projection;
		private static Matrix view;
		
		internal static void Init() {
			Debug.Log("Initializing the Draw Cycle class...");
			try {
				// Contexts below version 3 use the EXT framebuffer entry points. The same split is
				// repeated wherever the framebuffer is touched.
				if (Core.glWindow.glVersionMajor < 3)
					GL.Ext.GenFramebuffers(1, out glFrameBufferID);
				else
					GL.GenFramebuffers(1, out glFrameBufferID);
			} catch {
				// Any failure creating the framebuffer is rethrown as
				// PlatformNotSupportedException with the reported version string.
				throw new PlatformNotSupportedException("This system's OpenGL version is not supported. OpenGL version is " + Core.glWindow.glVersionString);
			}
			GL.GenVertexArrays(1, out glVertexArrayID);
			GL.BindVertexArray(glVertexArrayID);
			verts = new Vertex[BufferSize];
			indices = new short[BufferSize];
			for (int i = 0; i < BufferSize; i++) {
				verts[i] = new Vertex();
			}
			Debug.LogSuccess("Draw Cycle class initialized.");
		}
		internal static void Shutdown() {
			if (Core.glWindow.glVersionMajor < 3)
				GL.Ext.DeleteFramebuffers(1, ref glFrameBufferID);
			else
				GL.DeleteFramebuffers(1, ref glFrameBufferID);
			Display.LogErrors();
		}

		/// <summary>
		/// Represents the texture that will be used next time OFE draws geometry to the screen or to a stage.
		/// </summary>
		public static Texture Texture { get; private set; }
		/// <summary>
		/// Represents the shader that will be used next time OFE draws geometry to the screen or to a stage.
		/// </summary>
		public static ShaderProgram ActiveShader { get; private set; }
		/// <summary>
		/// Updates the shader program that will be used next time OFE draws to the screen or to a stage.
		/// </summary>
		/// <param name="shader">The shader to change to.</param>
		/// <exception cref="InvalidOperationException">Raised if the draw cycle is not active (DrawCycle.IsActive is false).</exception>
		public static void SetShader(ShaderProgram shader) {
			if (!IsActive) {
				throw new InvalidOperationException("Cannot set shaders until the draw cycle has begun.");
			}
			// Buffered vertices are sent before the program changes, so they are drawn with the
			// shader that was active when they were added.
			if (ActiveShader != shader) {
				send();
				Display.LogErrors();
				// A null, unloaded or errored shader falls back to program 0, and ActiveShader
				// becomes null.
				if (shader == null || !shader.IsLoaded || shader.HasErrors) {
					GL.UseProgram(0);
					ActiveShader = null;
				} else {
					GL.UseProgram(shader.glProgramID);
					ActiveShader = shader;
					ActiveShader.AssignValues();
				}
				// A GL error raised while binding or assigning values marks the shader HasErrors
				// and falls back to program 0, as every later SetShader with it does.
				if (ActiveShader != null && Display.LogErrors()) {
					Debug.LogFailure("There was an error with one of the shaders programs! OFE has disabed that shader program.");
					ActiveShader.HasErrors = true;
					GL.UseProgram(0);
					ActiveShader = null;
				}
			}
		}

		internal static void Add(Vertex vertex) {
			if (!IsActive) {
				throw new InvalidOperationException("Cannot add vertices until the draw cycle has begun.");
			}
			Core.VertCount++;
			// Flushes only on a triangle boundary when fewer than three slots remain, so a
			// triangle never splits across two batches. With BufferSize 1024, the flush happens at
			// position 1023, so each batch holds at most 341 triangles.
			if (position % VertsPerPoly == 0 && position + VertsPerPoly >= verts.Length) {
				send();
			}
			verts[position].CopyFrom(vertex);
			// The World matrix is applied when a vertex is added, so changing World later does not
			// move vertices that are already buffered.
			verts[position].Position *= World;
			position++;
		}
		internal static void Add(Vertex vert1, Vertex vert2, Vertex vert3) {
			Add(vert1);
			Add(vert2);
			Add(vert3);
		}

		/// <summary>
		/// Represents the projection that will be applied when the next draw cycle is initiated.
		/// </summary>
		public static Matrix Projection {
			get {
				return projection;
			}
		}
		/// <summary>
		/// Represents the view that will be applied when the next draw cycle is initiated.
		/// </summary>
		public static Matrix View {
			get {
				return view;
			}
		}
		/// <summary>
		/// Represents the world that will be applied when the next draw cycle is initiated.
		/// </summary>
		public static Matrix World { get; set; }

		internal static void Start2d(Stage stage) {
			start();
			Mode2d = true;
			Display.LogErrors();
			// A disposed target is no longer mounted and counts as no target: the stage draws to the screen.
			target = stage.Target != null && stage.Target.glIsMounted ? stage.Target : null;
			if (target != null) {
				if (Core.glWindow.glVersionMajor < 3) {
					GL.Ext.BindFramebuffer(FramebufferTarget.Framebuffer, glFrameBufferID);
					GL.Ext.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, stage.Target.glTextureID, 0);
				} else {
					GL.BindFramebuffer(FramebufferTarget.Framebuffer, glFrameBufferID);
					GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, stage.Target.glTextureID, 0);
				}
				// An incomplete framebuffer ends the cycle here, so IsActive is false and later
				// Add calls will throw.
				if (!glFramebufferIsOkay()) {
					finish();
					return;
				}
			} else {
				if (Core.glWindow.glVersionMajor < 3)
					GL.Ext.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
				else
					GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
			}
			Display.LogErrors();
			// Update the camera:
			view = Matrix.Create2dTranslation(-stage.Camera.X, -stage.Camera.Y) * Matrix.Create2dScale(stage.Camera.Zoom) * Matrix.Create2dRotation(stage.Camera.Rotation) * Matrix.Create2dTranslation(stage.Origin.X, stage.Origin.Y);
			projection = Matrix.Identity;
			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadIdentity();
			if (target == null) {
				// The depth range 0 to 1.0001 pairs with the Z negation in send, so 2D vertices
				// need Z between 0 and 1.0001 to stay visible.
				GL.Ortho(Display.Left, Display.Right, Display.Bottom, Display.Top, 0, 1.0001f);
				GL.Viewport(0, 0, Core.glWindow.ClientRectangle.Width, Core.glWindow.ClientRectangle.Height);
			} else {
				GL.Ortho(0, target.Width, 0, target.Height, 0, 1.0001f);
				GL.Viewport(0, 0, target.Width, target.Height);
				if(stage.BackgroundColor.HasValue) {
					// Only off-screen targets are cleared to the stage background. The screen is
					// cleared once per frame in Draw.
					GL.ClearColor(stage.BackgroundColor.Value.glColorFetcher);
					GL.Clear(ClearBufferMask.ColorBufferBit);
				}
			}
			Display.LogErrors();
			GL.Disable(EnableCap.DepthTest);
			Display.LogErrors();
			GL.Enable(EnableCap.Blend);
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			Display.LogErrors();
			GL.MatrixMode(MatrixMode.Modelview);
			Display.LogErrors();
		}
		internal static void Finish2d() {
			finish();
		}
		internal static void Start3d(Scene scene) {
			start();
			ClearDepthBuffer();
			Camera3D camera = scene.Camera;
			projection = camera.GetProjectionMatrix();
			view = Matrix.CreateLookAt(camera.Position, camera.Target.Position, Vector.Up);
			// send rebuilds the view in GL from GetRotation, and its GL.Rotate calls (about X,
			// then GL Z, then GL Y, with Y and Z swapped) compose to the transpose of the
			// rotation they are read from; so the rotation part is handed over transposed, and
			// send then reproduces the look-at exactly, in GL's swapped axes.
			float swap;
			swap = view.M12; view.M12 = view.M21; view.M21 = swap;
			swap = view.M13; view.M13 = view.M31; view.M31 = swap;
			swap = view.M23; view.M23 = view.M32; view.M32 = swap;
			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadMatrix(projection.ToArray());
			// Before the perspective, GL's eye space is turned back into view space: its Y and Z
			// swapped back, so that view-space +X is drawn toward the right edge as
			// Camera3D.Unproject takes it.
			GL.MultMatrix(new float[] { 1, 0, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 1 });
			GL.Viewport(0, 0, Core.glWindow.ClientRectangle.Width, Core.glWindow.ClientRectangle.Height);
			GL.Enable(EnableCap.DepthTest);
			GL.MatrixMode(MatrixMode.Modelview);
			Display.LogErrors();
		}
		internal static void Finish3d() {
			finish();
		}

		static void start() {
			if (IsActive) {
				throw new InvalidOperationException("OFE attempted to start a draw cycle before the last one was completed.");
			}
			// Resetting position discards anything left in the buffer from an aborted cycle.
			IsActive = true;
			position = 0;
			// Each cycle starts with no shader, so the first SetShader of a cycle hands its Values over.
			GL.UseProgram(0);
			ActiveShader = null;
		}
		static void finish() {
			if (!IsActive) {
				throw new InvalidOperationException("OFE attempted to end a draw cycle before any draw cycle was initiated.");
			}
			// The remaining vertices are flushed before the cycle is marked inactive, because send
			// throws once IsActive is false.
			send();
			IsActive = false;
			Mode2d = false;
		}

		internal static void Draw() {
			Core.fpsCounter++;
			Core.fpsTimer += DateTime.Now.Ticks - Core.lastUpdate.Ticks;
			Core.lastUpdate = DateTime.Now;
			// 10,000,000 ticks of 100 ns each is one second, so fps holds the number of frames
			// counted in the last full second.
			if (Core.fpsTimer >= TimeSpan.TicksPerSecond) {
				Core.fpsTimer = TimeSpan.Zero.Ticks;
				Core.fps = Core.fpsCounter;
				Core.fpsCounter = 0;
			}
			Core.DrawCalls = 0;
			Core.VertCount = 0;
			clearTo(Display.BackgroundColor);
			GraphicGroup.DrawAll();
			Display.LogErrors();
			Core.glWindow.SwapBuffers();
			Display.LogErrors();
		}

		internal static void ClearDepthBuffer() {
			GL.Clear(ClearBufferMask.DepthBufferBit);
			Display.LogErrors();
		}
		internal static void clearTo(Color color) {
			Display.LogErrors();
			GL.ClearColor(color.glColorFetcher);
			GL.Clear(ClearBufferMask.ColorBufferBit);
			Display.LogErrors();
		}

		/// <summary>
		/// Changing the texture flushes first. Doing so outside a draw cycle throws, because send
		/// requires IsActive, but setting the same texture again does nothing.
		/// </summary>
		public static void SetTexture(Texture texture) {
			if (texture != Texture) {
				send();
				Texture = texture;
			}
		}
		private static void send() {
			if (!IsActive) {
				throw new InvalidOperationException("OFE attempted to send the vertices buffer out to the graphics card before the draw cycle had begun.");
			}
			// An empty buffer issues no GL calls and does not count as a draw call.
			if (position == 0) return;
			GL.LoadIdentity();
			GL.Translate(0f, 0f, 0f);
			Display.LogErrors();
			// If the texture is set but not loaded or mounted, the batch is dropped without
			// drawing, and position is still reset below.
			if (Texture == null || (Texture != null && Texture.IsLoaded && Texture.glIsMounted)) {
				if (Texture == null) {
					GL.Disable(EnableCap.Texture2D);
					Display.LogErrors();
				} else {
					GL.Enable(EnableCap.Texture2D);
					GL.ActiveTexture(TextureUnit.Texture0);
					GL.BindTexture(TextureTarget.Texture2D, Texture.glTextureID);
					Display.LogErrors();
					switch (Texture.Smoothing) {
						case Texture.FilterMode.Nearest:
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
							break;
						case Texture.FilterMode.Linear:
						default:
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
							break;
					}
					GL.TexParameter(TextureTarget.Texture2D, (TextureParameterName)ExtTextureFilterAnisotropic.TextureMaxAnisotropyExt, Display.AnisotropyEnabled ? Display.AnisotropicSamples : 1);
					Display.LogErrors();
					switch (Texture.Repeat) {
						case Texture.RepeatMode.Clamp:
							// Only the three listed repeat modes set wrap parameters. Any other
							// value leaves the texture's previous wrap state.
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapR, (int)TextureWrapMode.Clamp);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Clamp);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Clamp);
							break;
						case Texture.RepeatMode.Mirror:
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapR, (int)TextureWrapMode.MirroredRepeat);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.MirroredRepeat);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.MirroredRepeat);
							break;
						case Texture.RepeatMode.Wrap:
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapR, (int)TextureWrapMode.Repeat);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
							GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
							break;
					}
					Display.LogErrors();
				}
				if (Mode2d) {
					GL.Translate(view.GetTranslation().X, view.GetTranslation().Y, view.GetTranslation().Z);
					GL.Rotate(view.GetRotation().Z, OpenTK.Vector3d.UnitZ);
					GL.Scale(view.GetScale().X, view.GetScale().Y, view.GetScale().Z);
				} else {
					// In 3D, Y and Z are swapped here and in the vertex calls below, so engine Y
					// maps to GL Z.
					GL.Translate(view.GetTranslation().X, view.GetTranslation().Z, view.GetTranslation().Y);
					GL.Rotate(view.GetRotation().X, OpenTK.Vector3d.UnitX);
					GL.Rotate(view.GetRotation().Y, OpenTK.Vector3d.UnitZ);
					GL.Rotate(view.GetRotation().Z, OpenTK.Vector3d.UnitY);
					GL.Scale(view.GetScale().X, view.GetScale().Y, view.GetScale().Z);
				}
				Display.LogErrors();
				Core.DrawCalls ++;
				GL.Begin(PrimitiveType.Triangles);
				for (int i = 0; i < position; i++) {
					GL.Color4(verts[i].Color.R, verts[i].Color.G, verts[i].Color.B, verts[i].Color.A);
					if(Mode2d) {
						GL.TexCoord2(verts[i].TextureCoords.X, verts[i].TextureCoords.Y);
						// Z is negated because the orthographic volume looks down negative Z.
						GL.Vertex3(verts[i].X, verts[i].Y, -verts[i].Z);
					}
					else if(!Mode2d) {
						GL.TexCoord2(verts[i].TextureCoords.X, verts[i].TextureCoords.Y);
						GL.Vertex3(verts[i].X, verts[i].Z, verts[i].Y);
					}
				}
				GL.End();
				Display.LogErrors();
			}
			// The buffer is emptied even when nothing was drawn.
			position = 0;
		}

		/// <summary>
		/// Checks to see if a vector is available for drawing on the current stage or screen given the current view.
		/// </summary>
		/// <returns>True or false.</returns>
		public static bool IsOnScreen(Vector vector) {
			vector *= World * View * Projection;
			if (vector.X < Display.Left || vector.X > Display.Right || vector.Y < Display.Top || vector.Y > Display.Bottom) {
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// Indicates whether or not the draw cycle has begun and not yet stopped.
		/// </summary>
		public static bool IsActive = false;
		/// <summary>
		/// Indicates whether or not the draw cycle is operating off of a 2d view.
		/// </summary>
		public static bool Mode2d = false;

		static bool glFramebufferIsOkay() {
			FramebufferErrorCode status;
			if (Core.glWindow.glVersionMajor < 3)
				status = GL.Ext.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
			else
				status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
			// Both the core and the EXT completeness codes are accepted, since either entry point
			// may have been used.
			if (status == FramebufferErrorCode.FramebufferComplete || status == FramebufferErrorCode.FramebufferCompleteExt) {
				return true;
			} else {
				Debug.LogFailure("OpenGL framebuffer error: " + status.ToString() + "!");
				return false;
			}
		}
	}
}
