using System;
using System.Collections.Generic;

namespace TorvoTro.OFE.Graphics.OFE2D {
	/// <summary>
	/// Splits a text's content into chunks by line and tag, and places them.
	/// </summary>
	/// <remarks>
	/// Tags are written <c>[keyword]</c>, <c>[keyword=value]</c> and <c>[/keyword]</c>, the keyword
	/// being a <see cref="TextTag.Keyword"/> name in any case: color (red or blue), italics,
	/// subscript, superscript and literal enclose text; beat (seconds), linebreak and tab (a
	/// count) stand alone; bold, underline, strikethrough and link are taken out, having no effect.
	/// </remarks>
	internal class LineSplitter {
		/// <summary>When false, every tag is shown as written.</summary>
		public bool EnableTags = true;

		// One character as shown, in its style, with the count of content characters it stands for
		// (itself and any tags before it), or a pause of Beat seconds.
		class Piece {
			public char C;
			public bool IsBeat;
			public float Beat;
			public int Raw;
			public Color Color;
			public bool Italics;
			public int Script; // -1 superscript, 1 subscript
		}

		/// <summary>
		/// Turns content into chunks: a new line at each line break and, when boxWidth is not
		/// <see cref="Text.NoWidth"/>, before a word that would end past boxWidth; a new chunk at each
		/// change of style or after a beat. The lengths of the chunks add up to the content's.
		/// </summary>
		public List<TextChunk> Split(string content, Font font, float boxWidth, float lineHeight) {
			var chunks = new List<TextChunk>();
			if (string.IsNullOrEmpty(content)) { return chunks; }
			var pieces = this.parse(content);

			// Lines: a word goes onto a new line when the line already holds a word and the word
			// would end past the box; spaces stay at the end of the line they follow.
			var lines = new List<List<Piece>> { new List<Piece>() };
			float width = 0;
			bool hasWord = false;
			for (int k = 0; k < pieces.Count;) {
				var p = pieces[k];
				if (!p.IsBeat && (p.C == '\n' || p.C == ' ' || p.C == '\t')) {
					lines[lines.Count - 1].Add(p);
					width += measure(font, p);
					if (p.C == '\n') { lines.Add(new List<Piece>()); width = 0; hasWord = false; }
					k++;
					continue;
				}
				int end = k;
				float wordWidth = 0;
				while (end < pieces.Count && (pieces[end].IsBeat || (pieces[end].C != '\n' && pieces[end].C != ' ' && pieces[end].C != '\t'))) { wordWidth += measure(font, pieces[end++]); }
				if (boxWidth != Text.NoWidth && hasWord && width + wordWidth > boxWidth) { lines.Add(new List<Piece>()); width = 0; }
				lines[lines.Count - 1].AddRange(pieces.GetRange(k, end - k));
				width += wordWidth;
				hasWord = true;
				k = end;
			}

			for (int line = 0; line < lines.Count; line++) {
				TextChunk chunk = null;
				Piece style = null;
				foreach (var p in lines[line]) {
					if (chunk == null || (!p.IsBeat && (p.Color != style.Color || p.Italics != style.Italics || p.Script != style.Script))) {
						style = p;
						chunk = this.newChunk(chunks, p, font, line, lineHeight);
					}
					chunk.raw += p.Raw;
					if (p.IsBeat) {
						chunk.Beat += p.Beat;
						chunk = null;
					} else {
						chunk.Content += p.C;
						chunk.ends.Add(chunk.raw);
					}
				}
				// An empty line still has a chunk, so it counts as a line.
				if (lines[line].Count == 0) { this.newChunk(chunks, new Piece(), font, line, lineHeight); }
			}
			return chunks;
		}

		TextChunk newChunk(List<TextChunk> chunks, Piece p, Font font, int line, float lineHeight) {
			var chunk = new TextChunk { Line = line, Y = line * lineHeight, Color = p.Color };
			if (p.Italics) { chunk.Skew = 0.2f; }
			if (p.Script != 0) {
				chunk.Scale = new Coord(0.6f, 0.6f);
				// The small glyphs' baseline goes above the line's (superscript) or below it.
				if (font != null) { chunk.Y += 0.4f * font.Baseline + (p.Script < 0 ? -0.35f : 0.15f) * font.Height; }
			}
			chunks.Add(chunk);
			return chunk;
		}

		static float measure(Font font, Piece p) {
			if (font == null || p.IsBeat) { return 0; }
			return font.Width(p.C.ToString()) * (p.Script != 0 ? 0.6f : 1);
		}

		// Reads the content into pieces, applying the tags it can and keeping the rest as written.
		List<Piece> parse(string content) {
			var pieces = new List<Piece>();
			var colors = new Stack<Color>();
			int italics = 0, subscript = 0, superscript = 0, pending = 0;
			Action<char, int> add = (c, raw) => {
				pieces.Add(new Piece { C = c, Raw = raw + pending, Color = colors.Count > 0 ? colors.Peek() : Color.None, Italics = italics > 0, Script = superscript > 0 ? -1 : subscript > 0 ? 1 : 0 });
				pending = 0;
			};
			for (int i = 0; i < content.Length;) {
				int end = i + 1;
				TextTag tag = this.EnableTags && content[i] == '[' ? readTag(content, i, out end) : new TextTag(TextTag.Keyword.Invalid);
				bool applied = false;
				if (!tag.IsInvalidOrUnrecognized) {
					int count = tag.Value.Length == 0 ? 1 : tag.IntValue;
					applied = true;
					switch (tag.Key) {
						case TextTag.Keyword.Color:
							if (tag.IsClosing && colors.Count > 0) { colors.Pop(); } else if (!tag.IsClosing && tag.GetColor() != Color.None) { colors.Push(tag.GetColor()); } else { applied = false; }
							break;
						case TextTag.Keyword.Italics:
							applied = step(ref italics, tag.IsClosing);
							break;
						case TextTag.Keyword.Subscript:
							applied = step(ref subscript, tag.IsClosing);
							break;
						case TextTag.Keyword.Superscript:
							applied = step(ref superscript, tag.IsClosing);
							break;
						case TextTag.Keyword.Beat:
							applied = !tag.IsClosing && tag.FloatValue > 0;
							if (applied) { pieces.Add(new Piece { IsBeat = true, Beat = tag.FloatValue }); }
							break;
						case TextTag.Keyword.LineBreak:
						case TextTag.Keyword.Tab:
							applied = !tag.IsClosing && count > 0;
							for (int n = 0; applied && n < count; n++) { add(tag.Key == TextTag.Keyword.Tab ? '\t' : '\n', n == 0 ? end - i : 0); }
							break;
						case TextTag.Keyword.Literal:
							applied = !tag.IsClosing;
							if (applied) {
								// Everything up to [/literal] (or the end) is shown as written.
								int close = content.IndexOf("[/literal]", end, StringComparison.OrdinalIgnoreCase);
								if (close < 0) { close = content.Length; }
								pending += end - i;
								for (int n = end; n < close; n++) { add(content[n], 1); }
								pending += Math.Min(content.Length, close + 10) - close;
								end = Math.Min(content.Length, close + 10);
							}
							break;
					}
					// Bold, Underline, Strikethrough and Link fall through applied: a chunk cannot
					// carry them, so they are only taken out.
					if (applied && tag.Key != TextTag.Keyword.LineBreak && tag.Key != TextTag.Keyword.Tab && tag.Key != TextTag.Keyword.Literal) { pending += end - i; }
				}
				if (applied) {
					i = end;
				} else {
					add(content[i], 1);
					i++;
				}
			}
			// Tags at the very end count as a pause of no length after the last character, so an
			// index inside them stands past it.
			if (pending > 0) { pieces.Add(new Piece { IsBeat = true, Raw = pending }); }
			return pieces;
		}

		// Opens or closes an enclosing tag; closing one that is not open is broken.
		static bool step(ref int depth, bool closing) {
			if (closing && depth == 0) { return false; }
			depth += closing ? -1 : 1;
			return true;
		}

		// Reads [keyword], [keyword=value] or [/keyword] at start; end is just past its ']'.
		static TextTag readTag(string content, int start, out int end) {
			end = start + 1;
			int close = content.IndexOfAny(new[] { ']', '[', '\n' }, start + 1);
			if (close < 0 || content[close] != ']') { return new TextTag(TextTag.Keyword.Invalid); }
			end = close + 1;
			string inner = content.Substring(start + 1, close - start - 1);
			var tag = new TextTag(TextTag.Keyword.Unrecognized);
			tag.IsClosing = inner.StartsWith("/");
			if (tag.IsClosing) { inner = inner.Substring(1); }
			int equals = inner.IndexOf('=');
			tag.KeywordText = equals < 0 ? inner : inner.Substring(0, equals);
			if (equals >= 0) { tag.Value = inner.Substring(equals + 1); }
			TextTag.Keyword key;
			if (tag.KeywordText.Length > 0 && System.Linq.Enumerable.All(tag.KeywordText, char.IsLetter) && Enum.TryParse(tag.KeywordText, true, out key) && key > TextTag.Keyword.Unrecognized) { tag.Key = key; }
			tag.IsSelfClosing = tag.Key == TextTag.Keyword.Beat || tag.Key == TextTag.Keyword.LineBreak || tag.Key == TextTag.Keyword.Tab;
			return tag;
		}

		/// <summary>
		/// Sets each chunk's X from the anchor of its line: the left edge (Left, Justify), the middle
		/// (Center) or the right edge (Right) of the line's width, less its trailing spaces.
		/// </summary>
		public void Align(List<TextChunk> chunks, Font font, Font.Align align) {
			if (chunks == null) { return; }
			for (int first = 0; first < chunks.Count;) {
				int last = first;
				while (last + 1 < chunks.Count && chunks[last + 1].Line == chunks[first].Line) { last++; }
				var widths = new float[last - first + 1];
				float lineWidth = 0, trailing = 0;
				for (int i = first; i <= last; i++) { widths[i - first] = width(font, chunks[i], chunks[i].Content); lineWidth += widths[i - first]; }
				for (int i = last; i >= first; i--) {
					string trimmed = chunks[i].Content.TrimEnd();
					trailing += widths[i - first] - width(font, chunks[i], trimmed);
					if (trimmed.Length > 0) { break; }
				}
				lineWidth -= trailing;
				float x = align == Font.Align.Center ? -lineWidth / 2 : align == Font.Align.Right ? -lineWidth : 0;
				for (int i = first; i <= last; i++) {
					chunks[i].X = x;
					x += widths[i - first];
				}
				first = last + 1;
			}
		}

		static float width(Font font, TextChunk chunk, string text) {
			return font == null ? 0 : font.Width(text) * chunk.Scale.X;
		}
	}

	/// <summary>
	/// A run of text drawn in one style on one line.
	/// </summary>
	internal class TextChunk {
		/// <summary>The characters shown.</summary>
		public string Content = string.Empty;
		internal int raw;
		/// <summary>The number of characters of the text's content the chunk stands for, its tags included.</summary>
		public int Length { get { return this.raw; } }
		/// <summary>For each character shown, the count of the chunk's content characters up to and including it.</summary>
		internal List<int> ends = new List<int>();
		public int Line;
		public float X;
		public float Y;
		public Color Color = Color.None;
		public float Skew;
		public Coord Scale = new Coord(1, 1);
		/// <summary>The pause, in seconds, after the chunk is revealed.</summary>
		public float Beat;
	}
}
