using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;

namespace TorvoTro.OFE.Graphics {
	/// <summary>
	/// A GLSL program compiled and linked from vertex and fragment source. Set as a Graphic's
	/// Shader, it replaces the fixed pipeline for that graphic.
	/// </summary>
	public class ShaderProgram {
		/// <summary>True once the program compiled and linked.</summary>
		public bool IsLoaded { get; private set; }
		/// <summary>Set when the program failed to compile or link, or raised a GL error in use.</summary>
		public bool HasErrors { get; internal set; }
		public int glProgramID { get; private set; }
		/// <summary>Float uniforms handed to the program each time it becomes active.</summary>
		public Dictionary<string, float> Values = new Dictionary<string, float>();

		public ShaderProgram(string vertexSource, string fragmentSource) {
			int vertex = compile(ShaderType.VertexShader, vertexSource);
			int fragment = compile(ShaderType.FragmentShader, fragmentSource);
			if (vertex != 0 && fragment != 0) {
				this.glProgramID = GL.CreateProgram();
				GL.AttachShader(this.glProgramID, vertex);
				GL.AttachShader(this.glProgramID, fragment);
				GL.LinkProgram(this.glProgramID);
				int linked;
				GL.GetProgram(this.glProgramID, GetProgramParameterName.LinkStatus, out linked);
				if (linked == 0) {
					Debug.LogFailure("A shader program did not link: " + GL.GetProgramInfoLog(this.glProgramID));
					GL.DeleteProgram(this.glProgramID);
					this.glProgramID = 0;
				} else {
					this.IsLoaded = true;
				}
			}
			if (vertex != 0) GL.DeleteShader(vertex);
			if (fragment != 0) GL.DeleteShader(fragment);
			this.HasErrors = !this.IsLoaded;
			Display.LogErrors();
		}

		static int compile(ShaderType type, string source) {
			int shader = GL.CreateShader(type);
			GL.ShaderSource(shader, source);
			GL.CompileShader(shader);
			int compiled;
			GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
			if (compiled == 0) {
				Debug.LogFailure("A " + type + " did not compile: " + GL.GetShaderInfoLog(shader));
				GL.DeleteShader(shader);
				return 0;
			}
			return shader;
		}

		/// <summary>Hands Values to the program, which must be in use.</summary>
		public void AssignValues() {
			foreach (KeyValuePair<string, float> value in this.Values) {
				int location = GL.GetUniformLocation(this.glProgramID, value.Key);
				if (location >= 0)
					GL.Uniform1(location, value.Value);
			}
		}
	}
}
