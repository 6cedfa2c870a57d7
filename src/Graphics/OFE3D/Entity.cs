using System.Collections.Generic;

namespace TorvoTro.OFE.Graphics.OFE3D
{
	/// <summary>
	/// Anything placed in a <see cref="Scene"/>.
	/// </summary>
	public class Entity
	{
		public string Name = string.Empty;
		public Vector Position;
		/// <summary>Turns in degrees: X is the pitch, Y the roll and Z the yaw.</summary>
		public Vector Rotation;
		public Vector Scale = Vector.One;
		public bool Active = true;
		public bool Visible = true;
		public Scene Scene;
		/// <summary>Beyond this distance from the camera the entity is not drawn; 0 for no limit.</summary>
		public float CullDistance;
		private Entity parent;
		private List<Entity> children = new List<Entity>();

		public Entity() { }

		public float X { get { return Position.X; } set { Position.X = value; } }
		public float Y { get { return Position.Y; } set { Position.Y = value; } }
		public float Z { get { return Position.Z; } set { Position.Z = value; } }
		public float Yaw { get { return Rotation.Z; } set { Rotation.Z = value; } }
		public float Pitch { get { return Rotation.X; } set { Rotation.X = value; } }
		public float Roll { get { return Rotation.Y; } set { Rotation.Y = value; } }

		/// <summary>The position in the scene: the parent's absolute position plus this one's.</summary>
		public Vector AbsolutePosition
		{
			get { return parent == null ? Position : parent.AbsolutePosition + Position; }
		}

		public void AddChild(Entity child)
		{
			if (child.parent != null)
				child.parent.children.Remove(child);
			child.parent = this;
			children.Add(child);
		}

		/// <summary>
		/// Turns the entity toward another: its front, +Y before any turn, is pitched up or down and
		/// yawed about Z until it points at the target. Roll is left alone.
		/// </summary>
		public void Face(Entity target)
		{
			Vector to = target.AbsolutePosition - AbsolutePosition;
			if (to == Vector.Zero)
				return;
			Yaw = Mather.RevolutionsToDegrees(Mather.Atan2(-to.X, to.Y));
			Pitch = Mather.RevolutionsToDegrees(Mather.Atan2(to.Z, (float)System.Math.Sqrt(to.X * to.X + to.Y * to.Y)));
		}

		/// <summary>Takes the entity out of its scene.</summary>
		public virtual void Die()
		{
			if (Scene != null)
				Scene.Kill(this);
		}

		internal virtual void Update() { }

		internal virtual void Draw() { }
	}
}
