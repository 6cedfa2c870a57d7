/*
 * Checks Text laid out with a Font: drawing, line breaks and wrapping, tags, alignment, scrolling
 * paused by a beat, and the queries from a character index to a line or a position. xunit makes a
 * new instance for each test, so the constructor gives each test a fresh Stage that Dispose
 * removes, while the Font is made once into a static field. Line makes a one-line text at 20,100,
 * Span finds a colour along a row of the 320-pixel window, and Length measures a line and disposes
 * it.
 */
using System;
using TorvoTro.OFE;
using TorvoTro.OFE.Graphics;
using TorvoTro.OFE.Graphics.OFE2D;
using Xunit;

namespace OFE.Tests
{
	[Collection("Engine")]
	public class TextTests : IDisposable
	{
		static Font font;
		readonly Stage stage;

		public TextTests()
		{
			if (font == null)
				font = new Font("DejaVu Sans", 20);
			stage = new Stage(1f);
			Display.BackgroundColor = Color.Black;
		}

		public void Dispose() { stage.Dispose(); }

		Text Line(string content, Color fill) { return new Text(stage, content, font, Font.Align.Left, Font.VerticalAlign.Cap, fill, 0, 20, 100); }

		// The first and last x of row y whose pixel is near c, or -1s.
		static int[] Span(int y, Color c)
		{
			int first = -1, last = -1;
			for (int x = 0; x < 320; x++)
				if (Frame.Near(Frame.Pixel(x, y), c)) { if (first < 0) first = x; last = x; }
			return new[] { first, last };
		}

		float Length(string content)
		{
			Text text = Line(content, Color.White);
			float length = text.LengthOfLine(0);
			text.Dispose();
			return length;
		}

		/// <summary>
		/// The row halfway between the font's Cap and Baseline offsets below top.
		/// </summary>
		int MidRow(float top) { return (int)(top + (font.Cap + font.Baseline) / 2); }

		[Fact]
		public void DrawsALineOfText()
		{
			Line("HHHH", Color.Red);
			Frame.Draw();
			int[] span = Span(MidRow(100), Color.Red);
			Assert.InRange(span[0], 20, 24);
			// Ink may start up to 4 pixels after 20 and end up to 4 before 20 plus the width; two
			// rows past the line's height there is no red.
			Assert.InRange(span[1], 20 + font.Width("HHHH") - 4, 20 + font.Width("HHHH"));
			Assert.Equal(new[] { -1, -1 }, Span(100 + (int)font.Height + 2, Color.Red));
		}

		[Fact]
		public void SplitsAtLineBreaksAndWrapsBoxesAtWordEnds()
		{
			Text box = new Text(stage, "aaa bbb ccc\nd", font, Font.Align.Left, Text.NoScroll, Color.White, 0, 0, 0, font.Width("aaa bbb") + 1);
			Assert.Equal(3, box.Lines);
			Assert.Equal(8, box.FirstIndexOfLine(1));
			Assert.Equal(font.Width("ccc"), box.LengthOfLine(1));
			// Without a width a line is not wrapped; the [linebreak] tag breaks it like \n.
			Assert.Equal(1, Line("aaa bbb ccc", Color.White).Lines);
			Assert.Equal(2, Line("a[linebreak]b", Color.White).Lines);
		}

		[Fact]
		public void TagsWithAnEffectChangeTheirText()
		{
			// [tab] is as wide as four spaces, [literal] shows the tags inside it as text, and
			// [bold] leaves the width of x unchanged.
			Assert.Equal(font.Width("    x"), Length("[tab]x"));
			Assert.Equal(font.Width("[color=red]"), Length("[literal][color=red][/literal]"));
			Assert.Equal(font.Width("x"), Length("[bold]x[/bold]"));

			Text sub = Line("a[subscript]bb[/subscript]", Color.White), sup = Line("a[superscript]bb[/superscript]", Color.White);
			Assert.True(sub.LengthOfLine(0) < font.Width("abb"));
			// Y grows downward: subscript characters sit lower than the first one, superscript
			// ones higher.
			Assert.True(sub.GetCharacterPosition(2).Y > sub.GetCharacterPosition(0).Y);
			Assert.True(sup.GetCharacterPosition(2).Y < sup.GetCharacterPosition(0).Y);
			sub.Dispose();
			sup.Dispose();

			// A coloured word is drawn in its colour, the rest in the fill.
			Text colored = Line("[color=blue]HH[/color]HH", Color.White);
			Frame.Draw();
			int[] blue = Span(MidRow(100), Color.Blue), white = Span(MidRow(100), Color.White);
			Assert.InRange(blue[0], 20, 24);
			Assert.True(white[0] > blue[1]);
			colored.Dispose();

			// Italics lean: the upright stroke of an I starts further right at its top than at its foot.
			Text italic = Line("[italics]I[/italics]", Color.White);
			italic.ScaleWidth = italic.ScaleHeight = 2;
			Frame.Draw();
			// At double scale, rows 2 pixels below the scaled cap and 3 above the scaled baseline
			// give the stroke's left edge near its top and its foot.
			int top = Span(100 + (int)(font.Cap * 2) + 2, Color.White)[0], foot = Span(100 + (int)(font.Baseline * 2) - 3, Color.White)[0];
			Assert.True(top - foot >= 3, top + " " + foot);
			italic.Dispose();
		}

		[Fact]
		public void BrokenAndDisabledTagsAreShownAsWritten()
		{
			// An unclosed bracket, an unknown tag, a hex colour, a closing tag never opened and a
			// beat that is not a number all keep the width of their written text.
			foreach (string written in new[] { "[color=red", "[foo]x", "[color=#ff0000]x", "x[/italics]", "[beat=soon]x" })
				Assert.Equal(font.Width(written), Length(written));
			Text off = Line("[color=red]x[/color]", Color.White);
			off.EnableTags = false;
			Assert.Equal(font.Width("[color=red]x[/color]"), off.LengthOfLine(0));
		}

		[Fact]
		public void AlignmentPlacesEachLineAboutItsAnchor()
		{
			Text line = new Text(stage, "HHH", font, Font.Align.Left, Color.White, 0, 160, 100);
			// This constructor gives no vertical alignment; the row is found as for a text whose
			// top is half a line above y 100.
			int row = MidRow(100 - font.Height / 2);
			Frame.Draw();
			Assert.InRange(Span(row, Color.White)[0], 160, 164);
			line.Alignment = Font.Align.Right;
			Frame.Draw();
			Assert.InRange(Span(row, Color.White)[1], 155, 160);
			line.Alignment = Font.Align.Center;
			Frame.Draw();
			int[] span = Span(row, Color.White);
			Assert.InRange((span[0] + span[1]) / 2f, 158, 162);
			line.Dispose();

			// Justify is laid out as Left: a wrapped line is not spread over the box (from 60 to 260).
			Text box = new Text(stage, "[color=blue]H[/color] H HHHHHHHHHHHH", font, Font.Align.Justify, Text.NoScroll, Color.White, 0, 160, 100, 200);
			Assert.Equal(2, box.Lines);
			Frame.Draw();
			Assert.InRange(Span(MidRow(100), Color.Blue)[0], 60, 64);
			Assert.InRange(Span(MidRow(100), Color.White)[1], 60 + font.Width("H H") - 4, 60 + font.Width("H H"));
		}

		[Fact]
		public void ScrollLengthCountsABeat()
		{
			Text text = new Text(stage, "Hi[beat=0.5]there", font, Font.Align.Left, 2, Color.White, 0, 20, 100, Text.NoWidth);
			// 7 characters and a pause of half a second at 2 a tick; it starts 2 in.
			int length = 7 + (int)Math.Round(0.5 * Core.SetLPS * 2), updates = (length - 2 + 1) / 2;
			// If Core.SetLPS were 60, length would be 7 + 60 = 67 and updates (67 - 2 + 1) / 2 =
			// 33: still scrolling after 32, done after 33.
			Frame.Update(updates - 1);
			Assert.True(text.IsScrolling);
			Frame.Update(1);
			Assert.False(text.IsScrolling);
		}

		[Fact]
		public void IndexQueriesAnswerForATwoLineBox()
		{
			Text box = new Text(stage, "Hello world", font, Font.Align.Left, Text.NoScroll, Color.White, 0, 0, 0, 80);
			Assert.Equal(2, box.Lines);
			Assert.Equal(0, box.GetLine(3));
			Assert.Equal(1, box.GetLine(7));
			Assert.Equal(6, box.FirstIndexOfLine(1));
			Assert.Equal(5, box.LastIndexOfLine(0));
			Assert.Equal(10, box.LastIndexOfLine(1));
			Assert.Equal(font.Width("world"), box.LengthOfLine(1));
			// Index 7 is the o after w: one w in from the left edge, one line down.
			Assert.Equal(new Coord(font.Width("w") - 40, font.Height), box.GetCharacterPosition(7));
		}

		[Fact]
		public void TheFirstCharacterOfAWrappedLineIsOnThatLine()
		{
			Text box = new Text(stage, "Hello world", font, Font.Align.Left, Text.NoScroll, Color.White, 0, 0, 0, 80);
			Assert.Equal(1, box.GetLine(6));
			Assert.Equal(new Coord(-40, font.Height), box.GetCharacterPosition(6));
		}

		[Fact]
		public void EveryIndexOfTaggedTextHasAPosition()
		{
			Text text = Line("[color=red]ab[/color][color=blue]cd[/color]", Color.White);
			for (int i = 0; i <= text.Content.Length; i++)
				text.GetCharacterPosition(i);
			// An index inside a tag gives the next character shown: 'a', then 'c', then the end.
			Assert.Equal(0, text.GetCharacterPosition(5).X);
			// "[color=red]" fills 0..10, "ab" 11..12, "[/color]" 13..20 and "[color=blue]" 21..32,
			// so 15 answers for the c at 33; 38 is inside the last "[/color]", past d.
			Assert.Equal(font.Width("ab"), text.GetCharacterPosition(15).X);
			Assert.Equal(text.GetCharacterPosition(text.Content.Length).X, text.GetCharacterPosition(38).X);
		}

		[Fact]
		public void CharacterPositionsAreWhereTheCharactersAreDrawn()
		{
			Text line = new Text(stage, "HHH", font, Font.Align.Center, Color.White, 0, 160, 100);
			Text box = new Text(stage, "HHH", font, Font.Align.Right, Font.VerticalAlign.Baseline, Text.NoScroll, Color.Red, 0, 160, 180, 100);
			Frame.Draw();
			Coord first = line.GetCharacterPosition(0), end = box.GetCharacterPosition(3);
			// Each drawn edge must lie within 4 pixels inside the position reported for it, for a
			// centred line and for a right-aligned box on its baseline.
			Assert.InRange(Span(MidRow(100 + first.Y), Color.White)[0] - (160 + first.X), 0, 4);
			Assert.InRange(160 + end.X - Span(MidRow(180 + end.Y), Color.Red)[1], 0, 4);
		}

		[Fact]
		public void LineIndexesCountEveryChunkOfALine()
		{
			Text box = new Text(stage, "[color=red]Hello[/color] world", font, Font.Align.Left, Text.NoScroll, Color.White, 0, 0, 0, 80);
			// Tag characters count: "[color=red]" is 0..10, Hello 11..15, "[/color]" 16..23, the
			// space 24 and world 25..29.
			Assert.Equal(25, box.FirstIndexOfLine(1));
			Assert.Equal(24, box.LastIndexOfLine(0));
			Assert.Equal(29, box.LastIndexOfLine(1));
		}
	}
}
