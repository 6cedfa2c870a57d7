using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	/// <summary>
	/// Holds mesh and bone data that many Models share, and keeps track of every source created.
	/// </summary>
	public class ModelSource
	{
		#region Declarations ...
		public string FileName = string.Empty;
		public string FileNameAndPath = string.Empty;
		public List<Mesh> Meshes = new List<Mesh>();
		public List<Entity> Bones = new List<Entity>();
		public Entity RootBone;
		public bool BadFile = false;
		public static List<string> ValidExtensions = new List<string>() { ".x" };
		/// <summary>
		/// Every constructed source is added here and is never removed in this file.
		/// </summary>
		internal static List<ModelSource> allSources = new List<ModelSource>();
		#endregion

		public ModelSource(string fileName)
		{
            Load(fileName);
			// The source is registered even when loading fails, with BadFile set.
			allSources.Add(this);
		}

		#region Plumbing ...
		internal void Add(Model model)
		{
			if (model != null)
			{
			}
		}


		internal void Remove(Model model)
		{
			if (model != null)
			{
			}
		}
		#endregion

        #region Instancing ...
        /// <summary>
        /// Instances a new 3D model based on the source and adds it to the
        /// given scene located at the given coordinates.
        /// </summary>
        public Model Instance(Scene scene, float x, float y, float z)
        {
            // A null file name keeps the constructor from loading a second source.
            Model mdl = new Model(scene, true, null, x, y, z);

            mdl.SetSource(this);

            return mdl;
        } 
        #endregion

        #region Loading model file ...
        public void Load(string fileName)
		{
			// A path without an extension is allowed, because extensions are tried from
			// ValidExtensions.
			FileName = Path.GetFileNameWithoutExtension(fileName);
			FileNameAndPath = fileName;

			if (fileExists(fileName) == true)
				BadFile = false;
			else
				BadFile = true;

			Meshes.Clear();
			Bones.Clear();
			RootBone = new Entity() { Name = FileName };
			if (BadFile)
				return;
			// Only the text form of DirectX .x files is read; anything else, or any file that
			// does not parse, leaves the source empty and BadFile.
			try
			{
				string text = File.ReadAllText(getFileExtension(fileName));
				if (!text.StartsWith("xof ") || text.Substring(8, 3) != "txt")
					throw new InvalidDataException("not a text .x file");
				List<string> tokens = tokenize(text.Substring(16));
				int at = 0;
				readObjects(tokens, ref at, RootBone);
			}
			catch (System.Exception)
			{
				Meshes.Clear();
				Bones.Clear();
				BadFile = true;
			}
		}

		// Reads data objects until the end of the file or of the enclosing object: each Frame
		// becomes a bone under the given parent, each Mesh a Mesh of that bone; others are skipped.
		private void readObjects(List<string> tokens, ref int at, Entity parent)
		{
			while (at < tokens.Count && tokens[at] != "}")
			{
				string type = tokens[at++];
				string name = tokens[at] == "{" ? string.Empty : tokens[at++];
				if (type == "{" || tokens[at++] != "{")
					throw new InvalidDataException("expected an object at token " + at);
				if (type == "Frame")
				{
					Entity bone = new Entity() { Name = name };
					parent.AddChild(bone);
					Bones.Add(bone);
					readObjects(tokens, ref at, bone);
					at++;
				}
				else if (type == "FrameTransformMatrix")
				{
					Matrix m = new Matrix();
					float[] v = new float[16];
					for (int i = 0; i < 16; i++)
						v[i] = Number(tokens[at++]);
					m.M11 = v[0]; m.M12 = v[1]; m.M13 = v[2]; m.M14 = v[3];
					m.M21 = v[4]; m.M22 = v[5]; m.M23 = v[6]; m.M24 = v[7];
					m.M31 = v[8]; m.M32 = v[9]; m.M33 = v[10]; m.M34 = v[11];
					m.M41 = v[12]; m.M42 = v[13]; m.M43 = v[14]; m.M44 = v[15];
					parent.Position = m.GetTranslation();
					parent.Rotation = m.GetRotation();
					parent.Scale = m.GetScale();
					Skip(tokens, ref at);
				}
				else if (type == "Mesh")
				{
					Mesh mesh = new Mesh() { Name = name, ParentBone = parent };
					mesh.Read(tokens, ref at);
					Meshes.Add(mesh);
				}
				else
					Skip(tokens, ref at);
			}
		}

		// Splits .x text into "{", "}" and words; the ";" and "," separators and comments are
		// dropped, since every list in the format is preceded by its count.
		private static List<string> tokenize(string text)
		{
			List<string> tokens = new List<string>();
			foreach (string line in text.Split('\n'))
			{
				string content = line;
				int comment = content.IndexOf("//");
				if (comment >= 0)
					content = content.Substring(0, comment);
				comment = content.IndexOf('#');
				if (comment >= 0)
					content = content.Substring(0, comment);
				content = content.Replace("{", " { ").Replace("}", " } ");
				tokens.AddRange(content.Split(new char[] { ' ', '\t', '\r', ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries));
			}
			return tokens;
		}

		/// <summary>Skips the rest of an object whose "{" has been read, its "}" included.</summary>
		internal static void Skip(List<string> tokens, ref int at)
		{
			for (int depth = 1; depth > 0; at++)
			{
				if (tokens[at] == "{")
					depth++;
				else if (tokens[at] == "}")
					depth--;
			}
		}

		internal static float Number(string token)
		{
			return float.Parse(token, System.Globalization.CultureInfo.InvariantCulture);
		}

		// finds a valid model file path
		// when given a file name without extension the
		// path is searched using the ValidExtensions list;
		// a name that ends in one of them is taken as it is
		// returns null if not found
		private string getFileExtension(string fileName)
		{
			// Extensions are tried in list order and the first existing file wins.
			foreach (string ext in ValidExtensions)
			{
				if (File.Exists(fileName + ext))
					return fileName + ext;
				if (Path.GetExtension(fileName) == ext && File.Exists(fileName))
					return fileName;
			}
			return null;
		}

		// returns true if a file exists for the given name
		// with any of the valid extensions
		private bool fileExists(string fileName)
		{
			// A null result from the lookup makes File.Exists return false.
			fileName = getFileExtension(fileName);
			if (File.Exists(fileName))
				return true;
			return false;
		}
		#endregion
	}
}
