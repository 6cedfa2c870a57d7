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
		}

		// finds a valid model file path
		// when given a file name without extension the
		// path is searched using the ValidExtensions list
		// returns null if not found
		private string getFileExtension(string fileName)
		{
			// Extensions are tried in list order and the first existing file wins.
			foreach (string ext in ValidExtensions)
			{
				if (File.Exists(fileName + ext))
					return fileName + ext;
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
