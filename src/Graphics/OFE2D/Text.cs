namespace TorvoTro.OFE.Graphics.OFE2D {
    /// <summary>
    /// A Graphic that displays text on screen as specified by a block of string data and a <see cref="Font"/>.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ Content } ({X}, {Y})")]
    public class Text : Graphic {
        #region Constants
        /// <summary>
        /// The value of <see cref="Width"/> that indicates the text's width should not affect its alignment.
        /// </summary>
        public const float NoWidth = float.MaxValue;

        /// <summary>
        /// The value of <see cref="ScrollSpeed"/> set by default to indicate the text should not scroll.
        /// </summary>
        public const int NoScroll = int.MinValue;

        /// <summary>
        /// Indicates the type of Text, either a string of Text being shown in one straight line (<see cref="Kind"/> = <see cref="Type.Line"/>) or a block of Text with automatically generated line breaks (<see cref="Kind"/> = <see cref="Type.Box"/>).
        /// </summary>
        public enum Type
        {
            /// <remarks>Box mode.</remarks>
            /// <seealso cref="Kind"/>
            Box,
            /// <remarks>Line mode.</remarks>
            /// <seealso cref="Kind"/>
            Line
        }
        #endregion

        #region Fields
        /// <summary>
        /// Specifies a color to be overlaid on the original Text, `tinting` the outcome.
        /// </summary>
        /// <seealso cref="Outline"/>
        /// <seealso cref="Shadow"/>
        public Color Fill;

        /// <summary>
        /// Specifies a color to be overlaid on the original Text`s outlines, `tinting` the influenced segments of Text.
        /// </summary>
        /// <seealso cref="Fill"/>
        /// <seealso cref="Shadow"/>
        public Color Outline;

        /// <summary>
        /// Specifies a color to be overlaid on the original Text`s shadows, `tinting` the influenced segments of Text.
        /// </summary>
        /// <seealso cref="Fill"/>
        /// <seealso cref="Outline"/>
        public Color Shadow;
        #endregion

        #region Initialization
        /// <summary>
        /// Draws a new, centered Text object to be displayed on the supplied <see cref="Stage"/>, using the supplied <see cref="Font"/>, with the specified contents and <see cref="Kind"/>.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
            public Text(Stage stage, string content, Font typeface) : this(stage, content, typeface, Font.Align.Center, Color.White, 0) { }
        /// <summary>
        /// Draws a new <see cref="Text"/> object to be displayed on the supplied <see cref="Stage"/>, using the supplied <see cref="Font"/>, with the specified contents, alignment, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind"/>.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, Color fill, float z) : this(stage, content, typeface, alignment, fill, z, 0, 0) { }
        /// <summary>
        /// Draws a new <see cref="Text" /> object to be displayed on the supplied <see cref="Stage" />, using the supplied <see cref="Font" />, with the specified contents, horizontal and vertical alignments, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind" />.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="verticalAlignment">The point, on <see cref="Height"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, Font.VerticalAlign verticalAlignment, Color fill, float z) : this(stage, content, typeface, alignment, verticalAlignment, fill, z, 0, 0) { }
        /// <summary>
        /// Draws a new <see cref="Text" /> object to be displayed on the supplied <see cref="Stage" />, using the supplied <see cref="Font" />, with the specified contents, alignment, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind" />.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
        /// <param name="x">The X coordinate where the graphic will be drawn.</param>
        /// <param name="y">The Y coordinate where the graphic will be drawn.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, Color fill, float z, float x, float y) : this(stage, content, typeface, alignment, Font.VerticalAlign.Center, NoScroll, fill, z, x, y, NoWidth) { }
        /// <summary>
        /// Draws a new <see cref="Text" /> object to be displayed on the supplied <see cref="Stage" />, using the supplied <see cref="Font" />, with the specified contents, horizontal and vertical alignments, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind" />.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="verticalAlignment">The point, on <see cref="Height"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
        /// <param name="x">The X coordinate where the graphic will be drawn.</param>
        /// <param name="y">The Y coordinate where the graphic will be drawn.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, Font.VerticalAlign verticalAlignment, Color fill, float z, float x, float y) : this(stage, content, typeface, alignment, verticalAlignment, NoScroll, fill, z, x, y, NoWidth) { }
        /// <summary>
        /// Draws a new <see cref="Text" /> object to be displayed on the supplied <see cref="Stage" />, using the supplied <see cref="Font" />, with the specified contents, horizontal alignment, beats per second, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind" />.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="scrollSpeed">The amount of characters to progress per second when building the object`s <see cref="Content" /> one character at a time.</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
        /// <param name="x">The X coordinate where the graphic will be drawn.</param>
        /// <param name="y">The Y coordinate where the graphic will be drawn.</param>
        /// <param name="width">The <see cref="BoxWidth"/> of the object.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, int scrollSpeed, Color fill, float z, float x, float y, float width) : this(stage, content, typeface, alignment, Font.VerticalAlign.Cap, scrollSpeed, fill, z, x, y, width) { }
        /// <summary>
        /// Draws a new <see cref="Text" /> object to be displayed on the supplied <see cref="Stage" />, using the supplied <see cref="Font" />, with the specified contents, horizontal alignment, beats per second, color, depth (<see cref="Graphic.Z">Z</see>), and <see cref="Kind" />.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="content">The Contents the object will display.</param>
        /// <param name="typeface">The Font the object will be drawn with.</param>
        /// <param name="alignment">The point on <see cref="Width"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="verticalAlignment">The point, on <see cref="Height"/> that will originate from (<see cref="Graphic.Position">Position</see>).</param>
        /// <param name="scrollSpeed">The amount of characters to progress per second when building the object`s <see cref="Content" /> one character at a time.</param>
        /// <param name="fill">The color tinting the object.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
        /// <param name="x">The X coordinate where the graphic will be drawn.</param>
        /// <param name="y">The Y coordinate where the graphic will be drawn.</param>
        /// <param name="width">The <see cref="BoxWidth"/> of the object.</param>
            public Text(Stage stage, string content, Font typeface, Font.Align alignment, Font.VerticalAlign verticalAlignment, int scrollSpeed, Color fill, float z, float x, float y, float width) {
            #region Initialization
            // Exactly NoWidth selects single-line mode; any other width makes a wrapped box whose
            // origin sits at its horizontal middle.
            if (width == NoWidth) {
                this.Kind = Type.Line;
            } else {
                this.Kind = Type.Box;
                this.Origin = new Coord(width / 2, 0);
            }

            this.lineSplitter = new LineSplitter();
            this.chunks = new System.Collections.Generic.List<TextChunk>();

            this.VerticalAlignment = verticalAlignment;
            this.Typeface = typeface;
            this.Fill = fill;
            this.Alignment = alignment;
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.boxWidth = width;

            // The stage is set before Set so the text is attached before its content is split into
            // chunks.
            this.SetStage(stage);
            // Set runs while ScrollSpeed is still the NoScroll default, so the scroll length is
            // worked out again when ScrollSpeed is assigned just below.
            this.Set(content);
            // Assigning ScrollSpeed recomputes the scroll length, and checkScroll then puts the
            // reveal position where it should start.
            this.ScrollSpeed = scrollSpeed;
            this.checkScroll();
            #endregion
        }
        #endregion
        #region Methods
        protected override void dispose(bool dispose) {
            if (dispose) {
                if (chunks != null) { chunks.Clear(); }
            }

            base.dispose(dispose);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Indicates the type of Text, either a string of Text being shown in one straight line (<see cref="Kind"/> = <see cref="Type.Line"/>) or a block of Text with automatically generated line breaks (<see cref="Kind"/> = <see cref="Type.Box"/>).
        /// </summary>
            public Text.Type Kind = Text.Type.Line;
        
        private string content = null;

        /// <summary>
        /// Returns the Text that will be displayed by the object.
        /// </summary>
        /// <seealso cref="Set(string)"/>
            public string Content { get { return this.content; } }

        /// <summary>
        /// Sets the Text to be displayed by the object to the specified <see cref="string"/>.
        /// </summary>
        /// <param name="text">The String to be displayed by the object.</param>
        /// <seealso cref="Content"/>
        public void Set(string text) {
            // Null is stored as an empty string, so Content is never null after a call to Set.
            if (text == null) { text = string.Empty; }
            // An unchanged string is ignored, so the layout and the reveal progress are only reset
            // when the content really changes.
            if (text != this.Content) {
                this.content = text;
                // A change of content means splitting into lines and aligning again, then
                // recounting the scroll length and restarting the reveal, in that order, since
                // each step works on the result of the one before.
                this.chunks = this.lineSplitter.Split(this.Content, this.Typeface, this.BoxWidth, this.LineHeight);
                this.lineSplitter.Align(this.chunks, this.Typeface, this.Alignment);
                this.getScrollLength();
                this.checkScroll();
            }
        }

        private Font.Align alignment = Font.Align.Center;

        /// <summary>
        /// Horizontal Alignment of the Text about <see cref="Graphic.Origin" />.
        /// </summary>
        public Font.Align Alignment { get { return this.alignment; } set { this.alignment = value; this.lineSplitter.Align(this.chunks, this.Typeface, this.Alignment); } }

        private Font.VerticalAlign verticalAlignment = Font.VerticalAlign.Baseline;

        /// <summary>
        /// Vertical Alignment of the Text about <see cref="Graphic.Origin" />.
        /// </summary>
        public Font.VerticalAlign VerticalAlignment { get { return this.verticalAlignment; } set { this.verticalAlignment = value; this.lineSplitter.Align(this.chunks, this.Typeface, this.Alignment); } }

        /// <summary>
        /// Determines whether tags within the Text are evaluated and processed or included as written.
        /// </summary>
            public bool EnableTags { get { return this.lineSplitter.EnableTags; } set { var text = this.content; this.lineSplitter.EnableTags = value; this.content = null; this.Set(text); } }

        private Font typeface;

        public Font Typeface { get { return this.typeface; } set { this.typeface = value; } }

        private float boxWidth;

        /// <summary>
        /// If the value of <see cref="Kind"/> is <see cref="Type.Box"/>, this <see cref="float">value</see> determines the maximum <see cref="Graphic.Width"/> before Text line breaks are automatically inserted.  For <see cref="Type.Line"/> text of infinite width, see <see cref="Text.NoWidth"/>.
        /// </summary>
        public float BoxWidth { get { return this.boxWidth; } set { if (!Mather.Approx(this.BoxWidth, value)) { this.boxWidth = value; if (this.boxWidth == NoWidth) { this.Kind = Type.Line; } else { this.Kind = Type.Box; } this.chunks = this.lineSplitter.Split(this.Content, this.Typeface, this.BoxWidth, this.LineHeight); this.lineSplitter.Align(this.chunks, this.Typeface, this.Alignment); } }}

        /// <summary>
        /// Zero means unset, so LineHeight falls back to the typeface height whenever one is
        /// assigned.
        /// </summary>
        private float lineHeight = 0;

        /// <summary>
        /// The vertical <see cref="float">value</see> of each line of the object, defaulting to the height of its <see cref="Typeface"/> when unset.
        /// </summary>
        public float LineHeight { get { if (this.lineHeight == 0 && this.Typeface != null) { return this.Typeface.Height; } else { return this.lineHeight; } } set { this.lineHeight = value; } }

        /// <summary>
        /// Returns the width of the Text, limited to <see cref="BoxWidth"/> in <see cref="Type.Box"/> mode.
        /// </summary>
        public override float Width { get { var width = this.Typeface.Width(this.content); if (width > this.BoxWidth && this.Kind == Type.Box) { return this.BoxWidth; } else { return width; } } }
        
        /// <summary>
        /// The number of lines the Text has, taking into account <see cref="Kind"/> and <see cref="BoxWidth"/> in the case of <see cref="Type.Box"/> mode.
        /// </summary>
        public int Lines { get { if (this.chunks.Count > 0) { return this.chunks[this.chunks.Count - 1].Line + 1; } else { return 0; } } }
        
        /// <summary>
        /// The vertical height of a <see cref="Text"/> drawn in <see cref="Kind"/> = <see cref="Type.Box"/>.
        /// </summary>
        public override float Height { get { return this.Lines * this.LineHeight; } }

        /// <summary>
        /// Sets the object`s <see cref="Graphic.Origin">Origin</see> to its geometric center.
        /// </summary>
        public override void CenterOrigin() {
            if (this.Kind == Type.Box) {
                this.Origin = new Coord(this.BoxWidth / 2, this.Height / 2);
            } else {
                base.CenterOrigin();
            }
        }

        private int scrollSpeed = NoScroll;

        /// <summary>
        /// Sets the speed, in characters per second, of the object`s scroll from its default state (drawing no text, initially, sequentially to the end).
        /// </summary>
        /// <seealso cref="IsScrolling"/>
        /// <seealso cref="FinishScroll"/>
        /// <seealso cref="SetSpeed"/>
        public int ScrollSpeed { get { return this.scrollSpeed; } set { this.scrollSpeed = value; this.getScrollLength(); } }

        private int scrolledTo = 0;
        private int scrollLength = 0;

        /// <summary>
        /// Returns an indication of whether the object has not yet entirely scrolled into view.
        /// </summary>
        /// <seealso cref="IsScrolling"/>
        /// <seealso cref="FinishScroll"/>
        /// <seealso cref="SetSpeed"/>
        public bool IsScrolling { get { if (this.scrolledTo < this.scrollLength) { return true; } else { return false; }}}

        /// <summary>
        /// Each chunk adds its character count plus a pause of Beat times the loop rate times
        /// ScrollSpeed ticks; for example, with a Beat of 0.5, a rate of 60 and a speed of 2, a
        /// five-character chunk adds 5 + 60 = 65 to the total.
        /// </summary>
        private void getScrollLength() { this.scrollLength = 0; if (this.chunks != null) { foreach (TextChunk chunk in this.chunks) { this.scrollLength += chunk.Content.Length + Mather.Round(chunk.Beat * Core.SetLPS * this.ScrollSpeed); } } }
        
        /// <summary>
        /// Causes the object to completely scroll into view instead of progressing normally.
        /// </summary>
        /// <seealso cref="IsScrolling"/>
        /// <seealso cref="FinishScroll"/>
        /// <seealso cref="SetSpeed"/>
        public void FinishScroll() { this.scrolledTo = this.scrollLength; }

        /// <summary>
        /// Sets the object`s <see cref="ScrollSpeed" />.
        /// </summary>
        /// <seealso cref="IsScrolling"/>
        /// <seealso cref="FinishScroll"/>
        /// <seealso cref="SetSpeed"/>
        public void SetSpeed(int newSpeed) { this.ScrollSpeed = newSpeed; this.checkScroll(); }

        /// <summary>
        /// Scrolling starts one step in, at ScrollSpeed characters, and is capped at the total
        /// length; with NoScroll it starts fully revealed.
        /// </summary>
        private void checkScroll() {
            if (this.ScrollSpeed == NoScroll) {
                scrolledTo = scrollLength;
            } else {
                scrolledTo = ScrollSpeed;
                if (this.scrolledTo > this.scrollLength) { this.scrolledTo = this.scrollLength; }
            }
        }
        #endregion

        private LineSplitter lineSplitter;

        private System.Collections.Generic.List<TextChunk> chunks;

        #region Methods

        /// <summary>
        /// Draws the object.
        /// </summary>
        public override void Draw() {
            if (!this.IsActive) { return; }

            DrawCycle.SetShader(this.Shader);

            if (this.Typeface == null) { return; }

            float yOffset = 0;
            // Baseline and Descent both lift the whole block by its full height, Center by half,
            // and Cap leaves it where it is.
            switch (this.VerticalAlignment) {
                case Font.VerticalAlign.Baseline:
                case Font.VerticalAlign.Descent:
                    yOffset = this.Height;
                    break;
                case Font.VerticalAlign.Center:
                    yOffset = this.Height / 2;
                    break;
                case Font.VerticalAlign.Cap:
                    yOffset = 0;
                    break;
            }

            Color fill = this.Fill;
            // Colours are multiplied by the object's Opacity so fading the Graphic also fades its
            // fill, outline and shadow.
            fill.A *= this.Opacity;
            Color outline;
            // The typeface is shared, so its outline and shadow are set for every draw, and
            // cleared when unused, so settings left by another Text do not carry over.
            if (this.Outline != Color.None) {
                outline = this.Outline;
                outline.A *= this.Opacity;
                this.Typeface.Outline = outline;
            } else {
                this.Typeface.Outline = Color.None;
            }
            Color shadow;
            if (this.Shadow != Color.None) {
                shadow = this.Shadow;
                shadow.A *= this.Opacity;
                this.Typeface.Shadow = shadow;
            } else {
                this.Typeface.Shadow = Color.None;
            }
            // The reveal budget is a running count of characters and beat pauses still allowed to
            // show, taken once and handed on from chunk to chunk.
            int scroll = this.scrolledTo;
            float boxMod;
            switch (this.Kind) {
                case Type.Line:
                    foreach (TextChunk chunk in this.chunks) {
                        // Without scrolling, every chunk is given NoScroll so it draws in full,
                        // however much an earlier subtraction would have lowered the budget.
                        if (this.ScrollSpeed == NoScroll) { scroll = NoScroll; }
                        // A chunk with its own colour overrides Fill; the colour is taken again
                        // for each chunk, so opacity is applied only once to each.
                        if (chunk.Color == Color.None) { fill = this.Fill; } else { fill = chunk.Color; }
                        fill.A *= this.Opacity;
                        this.Typeface.Skew = chunk.Skew;
                        this.Typeface.Scale = chunk.Scale * new Coord(this.ScaleWidth, this.ScaleHeight);
                        this.Typeface.Out(new string[] { chunk.Content }, scroll, Font.Align.Left, Font.VerticalAlign.Cap, fill, this.X - this.Origin.X + chunk.X, this.Y - this.Origin.Y + chunk.Y - yOffset, this.Z);
                        // The scroll budget shrinks by exactly the amount getScrollLength counted
                        // for this chunk, so later chunks see only what is left; the two formulas
                        // must stay identical or the reveal will stop early or overrun.
                        scroll -= chunk.Content.Length + Mather.Round(chunk.Beat * Core.SetLPS * this.ScrollSpeed);
                    }
                    break;
                case Type.Box:
                    // In box mode the horizontal anchor moves by half or all of BoxWidth for
                    // centre or right alignment, while each chunk is drawn left-aligned from its
                    // own X.
                    boxMod = this.X - this.Origin.X;
                    switch (this.Alignment) {
                        case Font.Align.Center:
                            boxMod += this.BoxWidth / 2;
                            break;
                        case Font.Align.Right:
                            boxMod += this.BoxWidth;
                            break;
                    }
                    foreach (TextChunk chunk in this.chunks) {
                        if (this.ScrollSpeed == NoScroll) { scroll = NoScroll; }
                        if (chunk.Color == Color.None) { fill = this.Fill; } else { fill = chunk.Color; }
                        fill.A *= this.Opacity;
                        this.Typeface.Skew = chunk.Skew;
                        this.Typeface.Scale = chunk.Scale * new Coord(this.ScaleWidth, this.ScaleHeight);
                        this.Typeface.Out(new string[] { chunk.Content }, scroll, Font.Align.Left, Font.VerticalAlign.Cap, fill, boxMod + chunk.X, this.Y - this.Origin.Y + chunk.Y - yOffset, this.Z, this.BoxWidth, this.LineHeight, true);
                        scroll -= chunk.Content.Length + Mather.Round(chunk.Beat * Core.SetLPS * this.ScrollSpeed);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reserved.  Automatically invoked.
        /// </summary>
        public override void Update() {
            // Each update advances the reveal by ScrollSpeed units and then clamps it, so
            // IsScrolling turns false once the total length is reached.
            if (this.ScrollSpeed != NoScroll) {
                this.scrolledTo += this.ScrollSpeed;
            } else {
                this.scrolledTo = this.scrollLength;
            }
            if (this.scrolledTo > this.scrollLength) { this.scrolledTo = this.scrollLength; }
        }
        #endregion
        #region OtherFunctions

        /// <summary>
        /// Returns an estimate of the designated line's length.
        /// </summary>
        /// <param name="lineNumber">The specified line in the object's text.</param>
        public float LengthOfLine(int lineNumber) {
            float result = 0;
            foreach (TextChunk chunk in this.chunks) {
                if (chunk.Line == lineNumber) {
                    result += (this.Typeface.Width(chunk.Content) * chunk.Scale.X);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a Text-relative coordinate of a character as specified by its index in text string's combined totality.
        /// </summary>
        /// <param name="index">The position of the character within the String of Text`s combined text.</param>
        public Coord GetCharacterPosition(int index) {
            // An index equal to Content.Length is allowed and means the position just after the
            // last character.
            if (index >= 0 && index <= this.Content.Length) {
                var x = 0F;
                var y = 0F;
                TextChunk chunk = null;
                if (this.chunks.Count > 0) {
                    if (index != this.Content.Length) {
                        foreach (var achunk in this.chunks) {
                            // Walking the chunks, an index equal to a chunk's length is the next
                            // chunk's first character.
                            if (index >= achunk.Length) {
                                index -= achunk.Length;
                            } else {
                                chunk = achunk;
                                break;
                            }
                        }
                    } else {
                        chunk = this.chunks[this.chunks.Count - 1];
                        index = chunk.Length;
                    }
                    if (chunk != null) {
                        y = chunk.Y;
                        // The index counts tags; only the characters shown before it are measured.
                        index = chunk.ends.FindAll(end => end <= index).Count;
                        if (index == 0) {
                            x = chunk.X;
                        } else {
                            x = chunk.X + (this.Typeface.Width(chunk.Content.Substring(0, index)) * chunk.Scale.X);
                        }
                    }
                }

                // The alignment offsets are those Draw adds: in a box, the line's anchor within
                // BoxWidth; the block lifted by its height, half of it, or not at all (Cap).
                switch (this.Alignment) {
                    case Font.Align.Center:
                        if (this.Kind == Type.Box) { x += this.BoxWidth / 2; }
                        break;
                    case Font.Align.Right:
                        if (this.Kind == Type.Box) { x += this.BoxWidth; }
                        break;
                }
                switch (this.VerticalAlignment) {
                    case Font.VerticalAlign.Center:
                        y -= this.Height / 2;
                        break;
                    case Font.VerticalAlign.Baseline:
                    case Font.VerticalAlign.Descent:
                        y -= this.Height;
                        break;
                }

                return new Coord(x, y) - this.Origin;

            } else {
                throw new System.IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns an indication of which line will contain the character at the supplied index.
        /// </summary>
        /// <param name="index">The position of the character within the String of Text`s combined text.</param>
        public int GetLine(int index) {
            if (index >= 0 && index <= this.Content.Length) {
                if (index != this.Content.Length) {
                    foreach (TextChunk chunk in this.chunks) {
                        if (index >= chunk.Length) {
                            index -= chunk.Length;
                        } else {
                            return chunk.Line;
                        }
                    }
                } else {
                    // At the end of the text the last chunk's line is given, or 0 when there are
                    // no chunks.
                    if (this.chunks.Count > 0) { return this.chunks[this.chunks.Count - 1].Line; } else { return 0; }
                }
                return this.chunks[this.chunks.Count - 1].Line;
            } else {
                throw new System.IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns the first character representing the beginning of the line supplied.
        /// </summary>
        /// <param name="line">The specified line in the object's text.</param>
        public int FirstIndexOfLine(int line) {
            if (line < 0) {
                return 0;
            } else if (line < this.Lines) {
                var ix = 0;
                for (var i = 0; this.chunks[i].Line < line; i++) {
                    ix += this.chunks[i].Length;
                }
                return ix;
            } else {
                // A line past the end, or any line of an empty text, returns the last index, or 0
                // when the text is empty.
                if (this.Content.Length > 0) {
                    return this.Content.Length - 1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns the last character representing the end of the line supplied.
        /// </summary>
        /// <param name="line">The specified line in the object's text.</param>
        public int LastIndexOfLine(int line) {
            if (line < 0) {
                return 0;
            } else if (line < this.Lines) {
                var ix = 0;
                for (var i = 0; i < this.chunks.Count && this.chunks[i].Line <= line; i++) {
                    ix += this.chunks[i].Length;
                }
                // One less than the running total gives the final index of the line; for lines of
                // lengths 4 and 6 and line 1, 4 + 6 - 1 = 9.
                return ix - 1;
            } else {
                if (this.Content.Length > 0) {
                    return this.Content.Length - 1;
                } else {
                    return 0;
                }
            }
        }
        #endregion
    }
    internal class TextTag {
        #region Fields
        /// <summary>
        /// Identifier for a tag's function.
        /// </summary>
    public enum Keyword {
        None, Invalid, Unrecognized, Beat, Bold, Color, Italics, Link, LineBreak, Literal, Strikethrough, Subscript, Superscript, Tab, Underline
    }
        
        /// <summary>
        /// The tag's denotative function.
        /// </summary>
        public TextTag.Keyword Key;

        /// <summary>
        /// The human-readable identifier of the tag.
        /// </summary>
        public string KeywordText;

        /// <summary>
        /// The value of the tag used by its function.
        /// </summary>
        public string Value;

        /// <summary>
        /// Indicates whether the tag closes a previously opened tag.
        /// </summary>
        public bool IsClosing;

        /// <summary>
        /// Indicates whether the tag closes itself.
        /// </summary>
        public bool IsSelfClosing;
        #endregion

    /// <summary>
    /// Creates a new <see cref="TextTag"/> object with no definition.
    /// </summary>
        public TextTag() : this(Keyword.None) { }

        /// <summary>
        /// Gets an <see cref="int"/> Value contained in the tag or 0 if no Value is present.
        /// </summary>
        public int IntValue {
            get {
                try {
                    // Any value that cannot be parsed, including an empty one, gives 0.
                    return int.Parse(this.Value);
                } catch {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="float"/> Value contained in the tag or 0 if no Value is present.
        /// </summary>
        public float FloatValue {
            get {
                // An empty or blank value gives 0, while a value that will not parse gives NaN, so
                // callers can tell the two apart.
                if (string.IsNullOrWhiteSpace(this.Value)) {
                    return 0;
                } else {
                    try {
                        return float.Parse(this.Value);
                    } catch {
                        return float.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new <see cref="TextTag"/> with the supplied <see cref="TextTag.Keyword"/>.
        /// </summary>
        /// <param name="key">The tag keyword identifier for the object to be created.</param>
        public TextTag(TextTag.Keyword key) {
            this.KeywordText = string.Empty;
            this.Value = string.Empty;
            this.Key = key;
        }

        /// <summary>
        /// Returns a value indicating whether the <see cref="TextTag"/> has been recognized as invalid syntax or unrecognized as a function by the OFE Text Parser.
        /// </summary>
        public bool IsInvalidOrUnrecognized {
            get {
                if (this.Key == Keyword.Invalid || this.Key == Keyword.Unrecognized) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// Returns the contents of the tag's Value field as a parsed color, if it can be predicted.
        /// </summary>
        public Color GetColor() {
            var result = Color.None;
            // A value starting with '#' gives Color.None, and only the names red and blue, in any
            // case, are recognised.
            if (this.Value.Length > 0 && this.Value[0] == '#') { } else {
                switch (this.Value.ToLowerInvariant()) {
                    case "red": return Color.Red;
                    case "blue": return Color.Blue;
                    default: return Color.None;
                }
            }
            return result;
        }
    }
}
namespace TorvoTro.OFE.Graphics.OFE2D {
    public class TileMap : Graphic {
        #region Fields
        /// <summary>
        /// The grid of tiles making up the map, indexed by column and row.
        /// </summary>
        public TileMapTile[,] Layout;

        private Color hue;

        private Coord tileSize;

        private Texture texture;

        private Coord sourceSize;

        private int rise;

        private int gutter;
        #endregion

        #region Initialization
        /// <summary>
        /// Creates a new <see cref="TileMap" /> with the specified tile set <see cref="Texture" />, tile sizes, dimensions and rise.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="texture">The <see cref="TileMap.Texture">Texture</see> the object`s tile set will be drawn from.</param>
        /// <param name="tileSize">The size in pixels of each tile in the object`s tile set, to be used when building the <see cref="TileMap" />.</param>
        /// <param name="sourceSize">The size in pixels to cut the texture in at <see cref="TileMap.Gutter" /> to separate the tile set into distinct tiles.</param>
        /// <param name="width">The number of columns of the object.</param>
        /// <param name="height">The number of rows of the object.</param>
        /// <param name="rise">The number of pixels upwards each actual logical row on the tile set represents in the bounds of each distinctly separated <see cref="TileMapTile"/>.</param>
        public TileMap(Stage stage, Texture texture, Coord tileSize, Coord sourceSize, int width, int height, int rise) : this(stage, texture, tileSize, sourceSize, width, height, rise, 1F) { }
        /// <summary>
        /// Creates a new <see cref="TileMap"/> with the specified tile set <see cref="Texture" />, tile sizes, dimensions, rise and depth.
        /// </summary>
        /// <param name="stage">The stage to display the object on.</param>
        /// <param name="texture">The <see cref="TileMap.Texture">Texture</see> the object`s tile set will be drawn from.</param>
        /// <param name="tileSize">The size in pixels of each tile in the object`s tile set, to be used when building the <see cref="TileMap" />.</param>
        /// <param name="sourceSize">The size in pixels to cut the texture in at <see cref="TileMap.Gutter" /> to separate the tile set into distinct tiles.</param>
        /// <param name="width">The number of columns of the object.</param>
        /// <param name="height">The number of rows of the object.</param>
        /// <param name="rise">The number of pixels upwards each actual logical row on the tile set represents in the bounds of each distinctly separated <see cref="TileMapTile"/>.</param>
        /// <param name="z">The object`s <see cref="Graphic.Z">Z depth value</see> when drawn.</param>
        public TileMap(Stage stage, Texture texture, Coord tileSize, Coord sourceSize, int width, int height, int rise, float z) {
            this.Texture = texture;
            // Layout is indexed as column then row, which is why Columns reads dimension 0 and
            // Rows dimension 1.
            this.Layout = new TileMapTile[width, height];
            this.TileSize = tileSize;
            this.SourceSize = sourceSize;
            this.Rise = rise;
            // The origin starts at the map's centre in unscaled pixels and the map is placed at
            // the stage centre, so by default it is centred on screen.
            this.Origin = new Coord(tileSize.X * width / 2F, tileSize.Y * height / 2F);
            this.Position = stage.Center;
            this.Z = z;
            this.Hue = Color.White;

            // Every cell gets its own tile object so that the indexer and the per-tile Flip never
            // find a null.
            for (var y = 0; y < height; ++y) {
                for (var x = 0; x < width; ++x) {
                    this.Layout[x, y] = new TileMapTile();
                }
            }

            this.SetStage(stage);
        }
        #endregion

        /// <summary>
        /// The color tinting every tile of the map.
        /// </summary>
        public Color Hue { get => hue; set => hue = value; }

        #region Methods
        /// <summary>
        /// Draws the tiles of the <see cref="TileMap" /> that lie within its <see cref="Stage" />.
        /// </summary>
        public override void Draw() {
            if (!this.IsActive || !this.IsVisible) { return; }
            DrawCycle.SetShader(this.Shader);
            DrawCycle.SetTexture(this.Texture);

            Color hue = this.Hue;
            hue.A *= this.Opacity;
            var quad = new Quad(0, 1, 3, 2);

            var verts = new Vertex[] { new Vertex(), new Vertex(), new Vertex(), new Vertex() };

            Coord scale = new Coord(this.ScaleWidth, this.ScaleHeight);
            Coord origin = this.Origin;
            // Flipping the whole map negates both the scale and the origin on that axis, so the
            // mirrored map keeps its on-screen position.
            if (this.Flip == Flip.Horizontal || this.Flip == Flip.Both) { scale.X = scale.X * -1; origin.X = origin.X * -1; }
            if (this.Flip == Flip.Vertical || this.Flip == Flip.Both) { scale.Y = scale.Y * -1; origin.Y = origin.Y * -1; }

            // Tile vertices are given in unscaled map space; scale, then rotation, then
            // translation to the origin-adjusted position are applied by this world matrix.
            DrawCycle.World = (Matrix.CreateScale(scale.X, scale.Y, 1) * Matrix.Create2dRotation(this.Rotation) * Matrix.CreateTranslation(this.X - origin.X, this.Y - origin.Y, this.Z));
            var firstTiles = this.First;
            // Last is inclusive, so one is added to get the exclusive end used by the loops.
            var lastTiles = this.Last + CoordInt.One;
            var topLefts = new Coord[this.Layout.GetLength(0), this.Layout.GetLength(1)];
            var bottomRights = new Coord[this.Layout.GetLength(0), this.Layout.GetLength(1)];
            var atlasTopLefts = new Coord[this.Layout.GetLength(0), this.Layout.GetLength(1)];
            var atlasBottomRights = new Coord[this.Layout.GetLength(0), this.Layout.GetLength(1)];


            for (var y = firstTiles.Y; y < lastTiles.Y; ++y) {
                for (var x = firstTiles.X; x < lastTiles.X; ++x) {
                    topLefts[x, y] = new Coord(x * this.TileSize.X, y * this.TileSize.Y - this.Rise * this.TileSize.Y / this.SourceSize.Y);
                    bottomRights[x, y] = new Coord((x + 1) * this.TileSize.X, (y + 1) * this.TileSize.Y);
                    // Each cell on the atlas is SourceSize plus a gutter on both sides, and Rise
                    // is added vertically; for example, SourceSize 16, Gutter 1 and Rise 8 make a
                    // row pitch of 16 + 8 + 2 = 26 pixels, so tile row 2 starts at 2 * 26 + 1 = 53
                    // before being divided by the texture height.
                    atlasTopLefts[x, y] = new Coord((this[x, y].X * (this.SourceSize.X + this.Gutter * 2) + this.Gutter) / this.Texture.Width, (this[x, y].Y * (this.SourceSize.Y + this.Rise + this.Gutter * 2) + this.Gutter) / this.Texture.Height);
                    // The far edge is pulled in by a tenth of a pixel so sampling does not spill
                    // into the neighbouring gutter or tile.
                    atlasBottomRights[x, y] = new Coord(((this[x, y].X + 1) * (this.SourceSize.X + this.Gutter * 2) - this.Gutter - 0.1F) / this.Texture.Width, ((this[x, y].Y + 1) * (this.SourceSize.Y + this.Rise + this.Gutter * 2) - this.Gutter - 0.1F) / this.Texture.Height);
                    // A flipped tile swaps its texture coordinates, leaving its position on screen
                    // unchanged.
                    if (this.Layout[x, y].Flip == Flip.Horizontal || this.Layout[x, y].Flip == Flip.Both) { Mather.Swap(ref atlasTopLefts[x, y].X, ref atlasBottomRights[x, y].X); }
                    if (this.Layout[x, y].Flip == Flip.Vertical || this.Layout[x, y].Flip == Flip.Both) { Mather.Swap(ref atlasTopLefts[x, y].Y, ref atlasBottomRights[x, y].Y); }
                }
            }

            for (var y = firstTiles.Y; y < lastTiles.Y; ++y) {
                for (var x = firstTiles.X; x < lastTiles.X; ++x) {
                    // A tile with a negative atlas coordinate on either axis counts as empty and
                    // is not drawn.
                    if (this[x, y].X >= 0 && this[x, y].Y >= 0) {
                        verts[0].Set(topLefts[x, y].X, topLefts[x, y].Y, 0, hue, atlasTopLefts[x, y].X, atlasTopLefts[x, y].Y);
                        verts[1].Set(bottomRights[x, y].X, topLefts[x, y].Y, 0, hue, atlasBottomRights[x, y].X, atlasTopLefts[x, y].Y);
                        verts[2].Set(topLefts[x, y].X, bottomRights[x, y].Y, 0, hue, atlasTopLefts[x, y].X, atlasBottomRights[x, y].Y);
                        verts[3].Set(bottomRights[x, y].X, bottomRights[x, y].Y, 0, hue, atlasBottomRights[x, y].X, atlasBottomRights[x, y].Y);
                        // The vertex array is reused for every tile, so each quad must be sent out
                        // before the next tile overwrites it.
                        quad.Out(verts);
                    }
                }
            }
        }
        #endregion

        #region OtherFunctions
        /// <summary>
        /// Gets the on-screen height of the <see cref="TileMap" />, or scales the map to the given height.
        /// </summary>
        public override float Height { get { return Rows * TileSize.Y * ScaleHeight; } set { ScaleHeight = (value / (Rows * TileSize.Y)); } }
 
        /// <summary>
        /// Gets the on-screen width of the <see cref="TileMap" />, or scales the map to the given width.
        /// </summary>
        public override float Width { get { return Columns * TileSize.X * ScaleWidth; } set { ScaleWidth = (value / (Columns * TileSize.X)); } }

        /// <summary>
        /// The on-screen Y relative to the player`s view coordinate of the top border of the tilemap.
        /// </summary>
        public float Top { get { return Y - Origin.Y; } }

        /// <summary>
        /// The on-screen Y relative to the player`s view coordinate of the bottom border of the tilemap.
        /// </summary>
        public float Bottom { get { return this.Top + this.Height; } }

        /// <summary>
        /// The on-screen X relative to the player`s view coordinate of the left border of the tilemap.
        /// </summary>
        public float Left { get { return X - Origin.X; } }

        /// <summary>
        /// The on-screen X relative to the player`s view coordinate of the right border of the tilemap.
        /// </summary>
        public float Right { get { return this.Left + this.Width; } }

        /// <summary>
        /// Returns the <see cref="CoordInt">coordinates</see> of the <see cref="TileMapTile"/> at the X and Y specified.
        /// </summary>
        /// <param name="x">The X of the <see cref="TileMapTile"/> to get or return.</param>
        /// <param name="y">The Y of the <see cref="TileMapTile"/> to get or return.</param>
        public CoordInt this[int x, int y] { get { return this.Layout[x, y].Tile; } set { this.Layout[x, y].Tile = value; } }

        /// <summary>
        /// Returns the detected available number of fully-formed columns from the <see cref="TileMap" />`s <see cref="Layout" />.
        /// </summary>
        public int Columns { get { return this.Layout.GetLength(0); } }
        /// <summary>
        /// Returns the detected available number of fully-formed rows from the <see cref="TileMap" />`s <see cref="Layout" />.
        /// </summary>
        public int Rows { get { return this.Layout.GetLength(1); } }

        /// <summary>
        /// The size in pixels of each tile as drawn on screen.
        /// </summary>
        public Coord TileSize { get => tileSize; set => tileSize = value; }

        /// <summary>
        /// Shifts the <see cref="TileMap">map`s</see> layout by an X and Y value.
        /// </summary>
        /// <param name="x">The targetted horizontal movement.</param>
        /// <param name="y">They targeted vertical movement.</param>
        public void Shift(int x, int y) {
            if (x == 0 && y == 0) { return; }
            var shiftedLayout = new TileMapTile[this.Columns, this.Rows];
            for (var tx = 0; tx < this.Columns; tx++) {
                for (var ty = 0; ty < this.Rows; ty++) {
                    // Shifting wraps around, so tiles moved past one edge come back in at the
                    // other; for example, on 10 columns column 9 shifted by 2 lands in column 1.
                    shiftedLayout[Mather.Modulo(tx + x, this.Columns), Mather.Modulo(ty + y, this.Rows)] = this.Layout[tx, ty];
                }
            }
            this.Layout = shiftedLayout;
        }

        /// <summary>
        /// The texture atlas holding the map`s tile set.
        /// </summary>
        public Texture Texture { get => texture; set => texture = value; }

        /// <summary>
        /// The size in pixels of each tile on the texture atlas.
        /// </summary>
        public Coord SourceSize { get => sourceSize; set => sourceSize = value; }

        /// <summary>
        /// The number of extra pixels upwards each tile on the texture atlas occupies.
        /// </summary>
        public int Rise { get => rise; set => rise = value; }

        /// <summary>
        /// The number of pixels of padding around each tile on the texture atlas.
        /// </summary>
        public int Gutter { get => gutter; set => gutter = value; }

        /// <summary>
        /// Returns the grid coordinates of the first tile within the <see cref="Stage" />.
        /// </summary>
        public CoordInt First {
            get {
                // When the map is flipped, culling is not worked out and drawing starts from the
                // first tile.
                if (this.Flip != Flip.None) { return CoordInt.Zero; }
                // The first visible tile comes from how far the stage's top-left lies past the
                // map's edge, measured in tiles and clamped at zero.
                var first = new CoordInt(Mather.Floor((this.Stage.Left - this.Left) / (this.TileSize.X * this.ScaleWidth)), Mather.Floor((this.Stage.Top - this.Top) / (this.TileSize.Y * this.ScaleHeight)));
                if (first.X < 0) { first.X = 0; }
                if (first.Y < 0) { first.Y = 0; }
                return first;
            }
        }

        /// <summary>
        /// Returns the grid coordinates of the last tile within the <see cref="Stage" />.
        /// </summary>
        public CoordInt Last {
            get {
                // A flipped map is not culled, so it is drawn to its last column and row.
                if (this.Flip != Flip.None) { return new CoordInt(this.Columns - 1, this.Rows - 1); }
                var first = this.First;
                // The span adds one extra tile, and extra rows to cover Rise, so partly visible
                // and raised tiles at the edge are still drawn; the result is clamped to the last
                // column and row.
                var last = new CoordInt(first.X + Mather.Ceiling(this.Stage.Width / (this.TileSize.X * this.ScaleWidth)) + 1, first.Y + Mather.Ceiling(this.Stage.Height / (this.TileSize.Y * this.ScaleHeight) + this.Rise / this.SourceSize.Y) + 1);
                if (last.X >= this.Columns) { last.X = this.Columns - 1; }
                if (last.Y >= this.Rows) { last.Y = this.Rows - 1; }
                return last;
            }
        }

        /// <summary>
        /// Returns true if the supplied grid coordinates of a tile are within the bounds of the map's layout.
        /// </summary>
        /// <param name="coords">The x and y coordinates of the TileMap's layout to query.</param>
        public bool IsInBounds(CoordInt coords) {
            if (coords.X < 0 || coords.X >= this.Columns || coords.Y < 0 || coords.Y >= this.Rows) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Returns the grid coordinates of the tile the mouse is hovering over.
        /// </summary>
        public CoordInt TileMouseIsOver {
            get {
                if (Input.Mouse.Default.IsActive && this.Stage != null) {
                    // The mouse is measured from the map's unscaled top-left, so scale and
                    // rotation are not taken into account, and the result may lie outside the
                    // layout; use IsInBounds before indexing.
                    var x = Mather.Floor((this.Stage.Mouse.X - (this.X - this.Origin.X)) / this.TileSize.X);
                    var y = Mather.Floor((this.Stage.Mouse.Y - (this.Y - this.Origin.Y)) / this.TileSize.Y);
                    return new CoordInt(x, y);
                } else {
                    // With no active mouse or no stage the result is tile 0,0, which cannot be
                    // told apart from a real hover over that tile.
                    return new CoordInt(0);
                }
            }
        }

        /// <summary>
        /// Returns a rectangle large enough to contain the supplied tile on screen.
        /// </summary>
        /// <param name="x">The X coordinate of the tile to get a boundary rectangle for.</param>
        /// <param name="y">The Y coordinate of the tile to get a boundary rectangle for.</param>
        public Rectangle TileSpace(int x, int y) {
            Rectangle result = default(Rectangle);
            // The rectangle uses the unscaled tile size and position, the same as TileMouseIsOver.
            result.Top = this.Y - this.Origin.Y + y * this.TileSize.Y;
            result.Left = this.X - this.Origin.X + x * this.TileSize.X;
            result.Bottom = result.Top + this.TileSize.Y;
            result.Right = result.Left + this.TileSize.X;
            return result;
        }

        /// <summary>
        /// Returns a rectangle large enough to contain the supplied tile on screen.
        /// </summary>
        /// <param name="coords">The X and Y coordinates of the tile to get a boundary rectangle for.</param>
        public Rectangle TileSpace(CoordInt coords) { return TileSpace(coords.X, coords.Y); }
        #endregion
    }
    /// <summary>
    /// Represents a single, changeable unit of the <see cref="TileMap" />.
    /// </summary>
    public class TileMapTile {
        #region Fields
        /// <summary>
        /// The <see cref="CoordInt" /> that represents this tile`s location on the TileMap`s texture atlas.
        /// </summary>
        public CoordInt Tile;
        /// <summary>
        /// Determines whether this tile`s appearence on screen is flipped horizontally, vertically, in a combination, or normal.
        /// </summary>
        public Flip Flip;
        /// <summary>
        /// This tile`s depth as drawn on screen.
        /// </summary>
        public float Z;
        #endregion

    }
}
namespace TorvoTro.OFE.Graphics.OFE3D {
    public class Camera3D : Entity {
        public Camera3D(Scene scene) {
            this.Scene = scene;
            // The camera adds itself to the scene on construction, so the scene passed in must not
            // be null.
            scene.Add(this);
        }
public Entity Target = new Entity();

public bool Orthographic = false;

public float FieldOfView = 45;

public float Near = 1F;

public float Far = 10000f;
        internal override void Update() {
            base.Update();
            // Turning to face the Target after the base update makes the camera aim at where the
            // target is during this update.
            this.Face(this.Target);
        }
        public Matrix GetProjectionMatrix() {
            // Orthographic is not read here; this always builds a perspective projection from
            // FieldOfView, the display aspect ratio, Near and Far.
            return Matrix.CreatePerspectiveFOV(this.FieldOfView, Display.AspectRatio, this.Near, this.Far);
        }
        public Vector Unproject(Coord coordinate, float depth) {
            // The depth factor is scaled by the Far minus Near span, so a depth of 0.5 with Near 1
            // and Far 10000 places the point 4999.5 units along the view direction, with Near
            // never added back.
            depth *= this.Far - this.Near;
            // The horizontal offset runs from -1 at the left edge through 0 at screen centre to 1
            // at the right edge, multiplied by the aspect ratio and the tangent of half the field
            // of view; for example, on an 800-wide display a coordinate X of 200 gives 200/400 - 1
            // = -0.5. FieldOfView is in degrees and Mather.Tan takes revolutions.
            var width = Mather.Tan(Mather.DegreesToRevolutions(this.FieldOfView * 0.5F)) * (((coordinate.X / (Display.Width / 2)) - 1F) * Display.AspectRatio);
            // The vertical offset follows the same rule against half the display height, giving 1
            // at the top edge and -1 at the bottom.
            var height = Mather.Tan(Mather.DegreesToRevolutions(this.FieldOfView * 0.5F)) * (1F - (coordinate.Y / (Display.Height / 2)));
            // The point is built in view space, where the camera looks down negative Z, so the
            // depth is negated.
            var center = new Vector(width * depth, height * depth, depth * -1);
            Matrix view = Matrix.CreateLookAt(this.Position, this.Target.Position, Vector.Up);
            // Inverting the look-at matrix turns a view-space point back into world space; the
            // look-at is rebuilt here from the current Position and Target, not from any cached
            // view.
            view = Matrix.Invert(view);
            return Vector.Transform(center, view);
        }
    }
}
