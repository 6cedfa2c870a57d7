using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// A typeface at one size, measured and drawn through DrawCycle. Its glyphs (Latin-1) are drawn
	/// once with System.Drawing into one <see cref="Texture"/>; other characters are drawn as '?'.
	/// </summary>
	public class Font {
		/// <summary>Where a line sits about the x it is drawn at.</summary>
		public enum Align {
			Left,
			Center,
			Right,
			Justify
		}
		/// <summary>Which height of the lines sits at the y they are drawn at.</summary>
		public enum VerticalAlign {
			Cap,
			Center,
			Baseline,
			Descent
		}

		/// <summary>The colour of a one-pixel ring drawn about the glyphs, or <see cref="Color.None"/> for none.</summary>
		public Color Outline;
		/// <summary>The colour of a copy drawn down and to the right under the glyphs, or <see cref="Color.None"/> for none.</summary>
		public Color Shadow;
		/// <summary>The horizontal shear of the glyphs: each point moves right by Skew times its height above the baseline.</summary>
		public float Skew;
		/// <summary>Multiplies the size of the drawn glyphs (not of <see cref="Width"/>).</summary>
		public Coord Scale = new Coord(1, 1);

		Texture texture;
		float[] advances = new float[256];
		int cellWidth, cellHeight, pad;
		float height, cap, baseline, descent;

		/// <summary>
		/// Makes a font of a family present on the machine (such as "DejaVu Sans"), its size in pixels.
		/// The engine must be started, since the glyphs go into a texture.
		/// </summary>
		public Font(string family, float size) {
			using (var font = new System.Drawing.Font(family, size, FontStyle.Regular, GraphicsUnit.Pixel))
			using (var format = (StringFormat)StringFormat.GenericTypographic.Clone()) {
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				float lineSpacing, widest = 0;
				using (var probe = new Bitmap(1, 1))
				using (var g = System.Drawing.Graphics.FromImage(probe)) {
					for (int c = 0; c < 256; c++) {
						if (isDrawn((char)c)) { this.advances[c] = g.MeasureString(((char)c).ToString(), font, PointF.Empty, format).Width; }
						widest = Math.Max(widest, this.advances[c]);
					}
					lineSpacing = font.GetHeight(g);
				}
				// Each glyph gets a cell with room about it for overhangs; the cells are laid out
				// 16 by 16, indexed by character code.
				this.pad = (int)Math.Ceiling(size / 3);
				this.cellWidth = (int)Math.Ceiling(widest) + this.pad * 2;
				this.cellHeight = (int)Math.Ceiling(lineSpacing) + this.pad * 2;
				using (var bitmap = new Bitmap(this.cellWidth * 16, this.cellHeight * 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
					using (var g = System.Drawing.Graphics.FromImage(bitmap)) {
						g.Clear(System.Drawing.Color.Black);
						g.TextRenderingHint = TextRenderingHint.AntiAlias;
						for (int c = 0; c < 256; c++) {
							if (isDrawn((char)c)) { g.DrawString(((char)c).ToString(), font, Brushes.White, c % 16 * this.cellWidth + this.pad, c / 16 * this.cellHeight + this.pad, format); }
						}
					}
					var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					var pixels = new int[bitmap.Width * bitmap.Height];
					Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
					// The heights are read from the glyphs as drawn: the top and foot of 'H' give
					// the cap line and the baseline, the foot of 'g' the descent.
					int capTop = this.inkRow(pixels, 'H', true), capFoot = this.inkRow(pixels, 'H', false), gFoot = this.inkRow(pixels, 'g', false);
					this.cap = capTop;
					this.baseline = capFoot + 1;
					this.descent = gFoot + 1;
					this.height = Math.Max(lineSpacing, this.descent);
					// White glyphs on black become white glyphs whose alpha is their brightness, so
					// the vertex colour tints them.
					for (int i = 0; i < pixels.Length; i++) { pixels[i] = ((pixels[i] >> 16) & 0xFF) << 24 | 0xFFFFFF; }
					Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
					bitmap.UnlockBits(data);
					this.texture = new Texture(bitmap);
				}
			}
		}

		// Printable Latin-1 characters have glyphs; control characters draw nothing.
		static bool isDrawn(char c) { return (c >= 32 && c < 127) || (c >= 160 && c < 256); }

		// The first (top) or last (foot) row of a glyph's cell holding ink, counted from the top of the line.
		int inkRow(int[] pixels, char c, bool top) {
			int stride = this.cellWidth * 16, found = 0;
			for (int y = 0; y < this.cellHeight; y++) {
				for (int x = 0; x < this.cellWidth; x++) {
					if (((pixels[(c / 16 * this.cellHeight + y) * stride + c % 16 * this.cellWidth + x] >> 16) & 0xFF) > 127) {
						if (top) { return y - this.pad; }
						found = y - this.pad;
						break;
					}
				}
			}
			return found;
		}

		/// <summary>The distance from one line to the next.</summary>
		public float Height { get { return this.height; } }
		/// <summary>The distance from the top of a line to the top of its capitals.</summary>
		public float Cap { get { return this.cap; } }
		/// <summary>The distance from the top of a line to its baseline.</summary>
		public float Baseline { get { return this.baseline; } }
		/// <summary>The distance from the top of a line to the foot of its descenders.</summary>
		public float Descent { get { return this.descent; } }

		float advance(char c) {
			if (c == '\t') { return this.advances[' '] * 4; }
			if (c > 255) { c = '?'; }
			return this.advances[c];
		}

		/// <summary>
		/// The width of the widest line of a string, unscaled; a tab is four spaces wide.
		/// </summary>
		public float Width(string text) {
			float widest = 0, width = 0;
			if (text == null) { return 0; }
			foreach (char c in text) {
				if (c == '\n') { width = 0; } else { width += this.advance(c); }
				widest = Math.Max(widest, width);
			}
			return widest;
		}

		/// <summary>
		/// Draws lines, one under the next a <see cref="Height"/> apart, with the fill colour (and the
		/// <see cref="Outline"/> and <see cref="Shadow"/>), <see cref="Skew"/> and <see cref="Scale"/>,
		/// showing no more than <paramref name="scroll"/> characters (<see cref="Text.NoScroll"/>: all).
		/// Each line sits about x as align says; valign says which height of the lines is at y
		/// (Cap: the top of the first line).
		/// </summary>
		public void Out(string[] lines, int scroll, Align align, VerticalAlign verticalAlign, Color fill, float x, float y, float z) {
			this.Out(lines, scroll, align, verticalAlign, fill, x, y, z, 0, this.Height * this.Scale.Y, false);
		}

		/// <summary>
		/// Draws lines a lineHeight apart; in box mode (box true) each line is aligned within
		/// boxWidth from x, as Left, Center or Right say (Justify: as Left).
		/// </summary>
		public void Out(string[] lines, int scroll, Align align, VerticalAlign verticalAlign, Color fill, float x, float y, float z, float boxWidth, float lineHeight, bool box) {
			if (lines == null) { return; }
			if (scroll == Text.NoScroll) { scroll = int.MaxValue; }
			switch (verticalAlign) {
				case VerticalAlign.Center:
					y -= lines.Length * lineHeight / 2;
					break;
				case VerticalAlign.Baseline:
					y -= this.Baseline * this.Scale.Y;
					break;
				case VerticalAlign.Descent:
					y -= (lines.Length - 1) * lineHeight + this.Descent * this.Scale.Y;
					break;
			}
			if (box && align == Align.Center) { x += boxWidth / 2; } else if (box && align == Align.Right) { x += boxWidth; }
			DrawCycle.World = Matrix.Identity;
			DrawCycle.SetTexture(this.texture);
			// The shadow, then the outline, then the fill: each drawn over the one before.
			if (this.Shadow != Color.None) {
				float drop = Math.Max(1, (float)Math.Round(this.Height / 16));
				this.draw(lines, scroll, align, this.Shadow, x + drop, y + drop, z, lineHeight);
			}
			if (this.Outline != Color.None) {
				for (int i = 0; i < 9; i++) {
					if (i != 4) { this.draw(lines, scroll, align, this.Outline, x + i % 3 - 1, y + i / 3 - 1, z, lineHeight); }
				}
			}
			this.draw(lines, scroll, align, fill, x, y, z, lineHeight);
		}

		Vertex[] verts = { new Vertex(), new Vertex(), new Vertex(), new Vertex() };

		void draw(string[] lines, int scroll, Align align, Color color, float x, float y, float z, float lineHeight) {
			for (int l = 0; l < lines.Length; l++) {
				string line = lines[l] ?? string.Empty;
				float width = this.Width(line) * this.Scale.X;
				float penX = align == Align.Center ? x - width / 2 : align == Align.Right ? x - width : x;
				float top = (float)Math.Round(y + l * lineHeight);
				float foot = top + this.Baseline * this.Scale.Y;
				foreach (char ch in line) {
					if (scroll-- <= 0) { return; }
					char c = ch > 255 ? '?' : ch;
					if (isDrawn(c)) {
						float left = (float)Math.Round(penX) - this.pad * this.Scale.X, right = left + this.cellWidth * this.Scale.X;
						float upper = top - this.pad * this.Scale.Y, lower = upper + this.cellHeight * this.Scale.Y;
						float upperShift = this.Skew * (foot - upper), lowerShift = this.Skew * (foot - lower);
						float u = c % 16 * this.cellWidth / (float)this.texture.Width, v = c / 16 * this.cellHeight / (float)this.texture.Height;
						float u2 = u + this.cellWidth / (float)this.texture.Width, v2 = v + this.cellHeight / (float)this.texture.Height;
						this.verts[0].Set(left + upperShift, upper, z, color, u, v);
						this.verts[1].Set(right + upperShift, upper, z, color, u2, v);
						this.verts[2].Set(right + lowerShift, lower, z, color, u2, v2);
						this.verts[3].Set(left + lowerShift, lower, z, color, u, v2);
						new Quad(0, 1, 2, 3).Out(this.verts);
					}
					penX += this.advance(ch) * this.Scale.X;
				}
			}
		}
	}
}
