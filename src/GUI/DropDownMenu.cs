/*
 * A drop-down menu widget that stacks MenuItem children vertically over a SkinBox background. The
 * box is sized to the widest item and the summed item heights, plus padding on each side. Adding
 * or removing items resizes the box and then the click area. Each graphics pass clamps the menu
 * inside the stage's title-safe rectangle, syncs the box, then lays out the items. Update calls
 * suicide on any frame where the menu lacks focus.
 */
using System;
using System.Collections.Generic;

using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using static TorvoTro.OFE.Graphics.OFE2D.Font;

namespace TorvoTro.OFE.GUI
{
	public class DropDownMenu : Widget
	{
		private Align alignment;
		private SkinBox box;

		/// <summary>
		/// Opens the menu, with no parent, at the current mouse position.
		/// </summary>
		public DropDownMenu(string graphicFile, params MenuItem[] menuItems)
			: this(graphicFile, Stage.Mouse.X, Stage.Mouse.Y, menuItems)
		{
		}

		public DropDownMenu(string graphicFile, float x, float y, params MenuItem[] menuItems)
			: this(null, graphicFile, x, y, menuItems)
		{
		}

		private List<MenuItem> menuItems = new List<MenuItem>(); // The list of the dropdown's menu items.
		public float Padding = 5f;
		public DropDownMenu(Widget parent, string graphicFile, float x, float y, params MenuItem[] menuItems)
		{
			Debug.Log("Creating a new drop-down menu in the GUI...");

			SetParent(parent);
			this.position = new Coord(x, y);
			this.Alignment = Align.Left;
			this.box = new SkinBox(Stage.GUI, graphicFile, 0f, 0f, this.z, this.X, this.Y);
			this.box.Origin = new Coord(0f, 0f);

			// Focus is set at once because Update calls suicide whenever the menu lacks focus.
			AddMenuItem(menuItems);
			if (this.menuItems.Count > 0)
				Focus = menuItems[0];
			else
				Focus = this;

			Debug.LogSuccess("Created a new drop-down menu in the GUI.");
		}

		public List<MenuItem> MenuItems
		{
			// Returns a copy, so changes to it skip the child, click and alignment wiring done by
			// AddMenuItem.
			get { return new List<MenuItem>(menuItems); }
		}

		public void AddMenuItem(params MenuItem[] items)
		{
			if (items == null) return;

			foreach (MenuItem item in items)
			{
				AddChild(item);
				menuItems.Add(item);
				item.OnClick += this.onClick;
				item.Alignment = this.Alignment;
				item.VerticalAlignment = VerticalAlign.Cap;
			}
			// setBox must run first, because setArea reads the box size it sets.
			setBox();
			setArea();
		}

		/// <summary>Takes the items off the menu and disposes them, as the menu's own Dispose does.</summary>
		public void RemoveMenuItem(params MenuItem[] items)
		{
			foreach (MenuItem item in items)
			{
				item.OnClick -= this.onClick;
				item.Dispose();
				menuItems.Remove(item);
			}

			setBox();
			setArea();
		}

		public float WidestMenuItem
		{
			get
			{
				float widestSoFar = 0f;
				foreach (MenuItem menuItem in menuItems)
					if (menuItem.Width > widestSoFar)
						widestSoFar = menuItem.Width;

				return widestSoFar;
			}
		}

		public float heightOfAllMenuItems
		{
			get
			{
				float total = 0f;

				foreach (MenuItem menuItem in menuItems)
					total += menuItem.Height;

				return total;
			}
		}

		private void arrangeItems()
		{
			switch (Alignment)
			{
				case Align.Left:
				case Align.Justify:
					// Left and Justify both start one padding in from the left edge. Center starts
					// at half the width, and Right one padding in from the right edge. With Width
					// 110, Padding 5 and Origin 0, the items start at x = 5, 55 and 105.
					Arrange(Direction.Down, -Origin.X + Padding, -Origin.Y + Padding, 0f, menuItems.ToArray());
					break;
				case Align.Center:
					Arrange(Direction.Down, -Origin.X + Width / 2f, -Origin.Y + Padding, 0f, menuItems.ToArray());
					break;
				case Align.Right:
					Arrange(Direction.Down, -Origin.X + Width - Padding, -Origin.Y + Padding, 0f, menuItems.ToArray());
					break;
			}
			setAbsolutePosition();
		}

		public Color BorderHue
		{
			get
			{
				if (box != null)
					return box.BorderHue;
				else
					return Color.Black;
			}
			set
			{
				if (box != null)
					box.BorderHue = value;
			}
		}

		public Color BackgroundHue
		{
			get
			{
				if (box != null)
					return box.BackgroundHue;
				else
					return Color.Black;
			}
			set
			{
				if (box != null)
					box.BackgroundHue = value;
			}
		}

		public Align Alignment
		{
			get { return alignment; }
			set
			{
				alignment = value;
				foreach (MenuItem m in menuItems)
					m.Alignment = this.alignment;
			}
		}

		private void setBox()
		{
			// With a widest item of 100, two 20-high items and Padding 5, the menu and box become
			// 110 by 50.
			Width = box.Width = WidestMenuItem + Padding * 2f;
			Height = box.Height = heightOfAllMenuItems + Padding * 2f;
		}

		private void setArea()
		{
			Area = new Rectangle(box.Width, box.Height);
			Area.Move(-Origin);
		}

		protected override void Update()
		{
			base.Update();
			if (!HasFocus)
				suicide();
		}

		protected override void setGraphics()
		{
			base.setGraphics();

			// The bottom check runs before the top check, so a menu taller than the safe area ends
			// up pinned to the top.
			if (Y - Origin.Y + heightOfAllMenuItems + Padding * 2f > Stage.TitleSafe.Bottom)
				Y = Stage.TitleSafe.Bottom - (heightOfAllMenuItems - Origin.Y) - Padding * 2f;
			if (Y - Origin.Y < Stage.TitleSafe.Top)
				Y = Stage.TitleSafe.Top + Origin.Y;

			// Width holds the padding on both sides already (setBox).
			if (X - Origin.X + Width > Stage.TitleSafe.Right)
				X = Stage.TitleSafe.Right - (Width - Origin.X);
			if (X - Origin.X < Stage.TitleSafe.Left)
				X = Stage.TitleSafe.Left + Origin.X;

			if (box != null)
			{
				box.Origin = Origin;
				box.Position = AbsolutePosition;
				box.Z = z;


				setBox();
				setArea();
			}
			arrangeItems();
		}

		public override void Dispose()
		{
			base.Dispose();
			// Items are disposed here because they are owned by the menu, after the base widget
			// has been disposed.
			foreach (MenuItem menuItem in menuItems)
				menuItem.Dispose();
			box.Dispose();
		}

		protected override void onClick(object sender, EventArgs e)
		{
			base.onClick(sender, e);
		}

	}

}
