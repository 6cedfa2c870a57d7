using System;
using System.Collections.Generic;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;

namespace TorvoTro.OFE.GUI
{
	/// <summary>
	/// The directions in which Widget.Arrange lays widgets out.
	/// </summary>
	public enum Direction
	{
		Down,
		Up,
		Left,
		Right
	}

	/// <summary>
	/// A part of the GUI on Stage.GUI, placed relative to its parent and updated each update: it
	/// places its graphics, updates its children, and raises OnClick when the left button is
	/// clicked inside its Area.
	/// </summary>
	public class Widget
	{
		private static List<Widget> all = new List<Widget>();
		// Whether a widget has taken this update's click: children look first, so a parent does not take it too.
		private static bool clickTaken;

		/// <summary>The stage that widgets are drawn on.</summary>
		protected static Stage Stage { get { return Stage.GUI; } }

		/// <summary>The widget that holds the focus, or null: a left click outside every widget clears it.</summary>
		public static Widget Focus;

		private Widget parent;
		private List<Widget> children = new List<Widget>();
		private bool isDisposed = false;

		/// <summary>The place relative to the parent (or the stage, for a widget without one).</summary>
		protected Coord position;
		/// <summary>The depth on Stage.GUI; a child is put just in front of its parent.</summary>
		protected float z = 0.5f;
		/// <summary>The point of the widget, from its top left, that sits at its position.</summary>
		public Coord Origin;
		public float Width;
		public float Height;
		/// <summary>The area, relative to AbsolutePosition, in which a click reaches the widget.</summary>
		public Rectangle Area;
		/// <summary>The place on the stage, as setAbsolutePosition last worked it out.</summary>
		public Coord AbsolutePosition;
		/// <summary>Raised when the widget is clicked.</summary>
		public event EventHandler OnClick;

		protected Widget()
		{
			all.Add(this);
		}

		public float X { get { return position.X; } set { position.X = value; setAbsolutePosition(); } }
		public float Y { get { return position.Y; } set { position.Y = value; setAbsolutePosition(); } }

		/// <summary>Whether the focus is on this widget or one of its children.</summary>
		public bool HasFocus
		{
			get
			{
				if (Focus == this)
					return true;
				foreach (Widget child in children)
					if (child.HasFocus)
						return true;
				return false;
			}
		}

		/// <summary>Moves the widget under another (or, with null, to the top level).</summary>
		public void SetParent(Widget parent)
		{
			if (this.parent != null)
				this.parent.children.Remove(this);
			this.parent = parent;
			if (parent != null)
			{
				parent.children.Add(this);
				this.z = parent.z - 0.01f;
			}
			setAbsolutePosition();
		}

		public void AddChild(Widget child) { child.SetParent(this); }

		public void RemoveChild(Widget child)
		{
			if (child.parent == this)
				child.SetParent(null);
		}

		/// <summary>Lays widgets out one after another from (x, y), relative to this widget, with spacing between them.</summary>
		protected void Arrange(Direction direction, float x, float y, float spacing, params Widget[] widgets)
		{
			foreach (Widget widget in widgets)
			{
				widget.position = new Coord(x, y);
				switch (direction)
				{
					case Direction.Down: y += widget.Height + spacing; break;
					case Direction.Up: y -= widget.Height + spacing; break;
					case Direction.Right: x += widget.Width + spacing; break;
					case Direction.Left: x -= widget.Width + spacing; break;
				}
			}
		}

		/// <summary>Works out AbsolutePosition from the parent's, and then the children's.</summary>
		protected void setAbsolutePosition()
		{
			AbsolutePosition = parent != null ? new Coord(parent.AbsolutePosition.X + position.X, parent.AbsolutePosition.Y + position.Y) : position;
			foreach (Widget child in children)
				child.setAbsolutePosition();
		}

		/// <summary>Places the graphics, updates the children, then takes a left click inside Area.</summary>
		protected virtual void Update()
		{
			setGraphics();
			foreach (Widget child in children.ToArray())
				if (!child.isDisposed)
					child.Update();

			Input.Mouse mouse = Input.Mouse.Default;
			if (mouse.LeftClick() && !clickTaken)
			{
				Coord m = Stage.Mouse;
				Rectangle area = Area;
				area.Move(AbsolutePosition);
				if (m.X >= area.Left && m.X <= area.Right && m.Y >= area.Top && m.Y <= area.Bottom)
				{
					clickTaken = true;
					if (!HasFocus)
						Focus = this;
					onClick(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>Puts the widget's graphics where the widget is.</summary>
		protected virtual void setGraphics()
		{
			setAbsolutePosition();
		}

		/// <summary>Disposes the widget, as it does when it closes itself.</summary>
		protected void suicide()
		{
			Dispose();
		}

		/// <summary>Takes the widget out of the GUI and off its parent.</summary>
		public virtual void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;
			all.Remove(this);
			if (parent != null)
				parent.children.Remove(this);
			if (Focus == this)
				Focus = null;
		}

		protected virtual void onClick(object sender, EventArgs e)
		{
			if (OnClick != null)
				OnClick(sender, e);
		}

		/// <summary>Updates the top-level widgets; a left click anywhere first takes the focus away.</summary>
		internal static void UpdateAll()
		{
			clickTaken = false;
			if (Input.Mouse.Default.LeftClick())
				Focus = null;
			foreach (Widget widget in all.ToArray())
				if (widget.parent == null && !widget.isDisposed)
					widget.Update();
		}
	}
}
