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
	/// A part of the GUI, drawn on Stage.GUI and updated each update.
	/// </summary>
	public class Widget
	{
		/// <summary>The stage that widgets are drawn on.</summary>
		protected static Stage Stage { get { return Stage.GUI; } }

		protected Coord position;
		protected float z;
		public Coord Origin;
		public float Width;
		public float Height;
		public Rectangle Area;
		public Coord AbsolutePosition;
		public Widget Focus;
		public bool HasFocus { get { return true; } }
		public event EventHandler OnClick;

		public float X { get { return position.X; } set { position.X = value; } }
		public float Y { get { return position.Y; } set { position.Y = value; } }

		public void SetParent(Widget parent) { }
		public void AddChild(Widget child) { }
		public void RemoveChild(Widget child) { }
		protected void Arrange(Direction direction, float x, float y, float spacing, params Widget[] widgets) { }
		protected void setAbsolutePosition() { }
		protected virtual void Update() { }
		protected virtual void setGraphics() { }
		protected void suicide() { }
		public virtual void Dispose() { }

		protected virtual void onClick(object sender, EventArgs e)
		{
			if (OnClick != null)
				OnClick(sender, e);
		}

		internal static void UpdateAll() { }
	}

	public class MenuItem : Widget
	{
		public Font.Align Alignment;
		public Font.VerticalAlign VerticalAlignment;
	}

	public class SkinBox : Graphic
	{
		public Color BorderHue = Color.White;
		public Color BackgroundHue = Color.White;

		public SkinBox(Stage stage, string imageFile, float width, float height, float z, float x, float y)
		{
			Width = width;
			Height = height;
			Z = z;
			Position = new Coord(x, y);
			SetStage(stage);
		}
	}
}
