/*
 * Keeps its own list of entities, which join through Add and leave through Kill. Update and Draw
 * visit them in the order they were added. Draw does nothing without an active camera, and wraps
 * the child draws between DrawCycle.Start3d and Finish3d. MouseRay builds a picking ray from the
 * mouse position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvoTro.OFE.Input;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	public class Scene : GraphicGroup
	{
		public int EntityCount
		{
			get { return children.Count; }
		}

		public int ActiveEntityCount
		{
			get { return children.Count(e => e.Active); }
		}

		public int ModelCount
		{
			get { return children.Count(e => e is Model); }
		}

		public int ActiveModelCount
		{
			get { return children.Count(e => e is Model && e.Active); }
		}

		public Camera3D Camera;
		private List<Entity> children = new List<Entity>();

		public Scene(float priority)
		{
			Init(priority);
			Camera = new Camera3D(this);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

	    public Ray MouseRay()
	    {
	        // Depth 0 unprojects onto the near plane and depth 1 onto the far plane. The unit
	        // direction makes Ray.IntersectDistance results world distances.
	        Vector near = Camera.Unproject(new Coord(Mouse.Default.X, Mouse.Default.Y), 0);
	        Vector far = Camera.Unproject(new Coord(Mouse.Default.X, Mouse.Default.Y), 1);
	   
	        return new Ray(near, (Vector.Normalize(far - near)));
	    }

		internal void Add(Entity newChild)
		{
			children.Add(newChild);
			// The back-reference lets a Model reach Scene.Camera when it draws.
			newChild.Scene = this;
		}

		int sortModelsBySource(Entity entity1, Entity entity2)
		{
			// Nulls sort last and non-models before models. Models are grouped by source file
			// path, and those without a source come after those with one.
			if (entity1 == null && entity2 == null)
			{ return 0; }
			else if (entity1 == null)
			{ return 1; }
			else if (entity2 == null)
			{ return -1; }
			else
			{
				if (entity1 is Model && entity2 is Model)
				{
					Model mdl1 = (Model)entity1;
					Model mdl2 = (Model)entity2;
					if (mdl1.Source == mdl2.Source)
					{ return 0; }
					else if (mdl1.Source == null)
					{ return 1; }
					else if (mdl2.Source == null)
					{ return -2; }
					return mdl1.Source.FileNameAndPath.CompareTo(mdl2.Source.FileNameAndPath);
				}
				else if (entity1 is Model)
				{ return 1; }
				else if (entity2 is Model)
				{ return -1; }
				return 0;
			}
		}

		protected override void Draw()
		{
			if (Camera == null)
				return;

			if (Camera.Active == false || IsActive == false)
				return;

			DrawCycle.Start3d(this);

			foreach (Entity e in children)
			{ e.Draw(); }

			DrawCycle.Finish3d();
		}

		internal void Kill(Entity toDie)
		{
			children.Remove(toDie);
		}

		protected override void Update()
		{
			// Returns early when the scene is inactive or has no children.
			if (IsActive == false || children.Count < 1)
				return;

			foreach (Entity e in children)
			{ e.Update(); }
		}
	}
}
