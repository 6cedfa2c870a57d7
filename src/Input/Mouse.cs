using System;
using System.Collections.Generic;

namespace TorvoTro.OFE.Input
{
    /// <summary>Provides access to a (usually physical) resource - like Mouse or Keyboard - used to interact with the game.</summary>
    public class Mouse
    {
        /// <summary>
        /// The numbers follow OpenTK's MouseButton order, where Middle is 1 and Right is 2. Update
        /// casts each array index to that enum, so they must stay in step.
        /// </summary>
        public enum Button
        {
            /// <summary>The LEFT mouse button.</summary>
            Left   = 0,

            /// <summary>The RIGHT mouse button.</summary>
            Right  = 2,

            /// <summary>The MIDDLE mouse button.</summary>
            Middle = 1,
        }

        #region Static
            internal static List<Mouse> all;
            private bool[] buttonIsDown;
            private bool[] buttonWasDown;

            private static OpenTK.Input.MouseState glMouse;
        #endregion



        public static Mouse Default { get; private set; }



        #region Init
            internal static void Init()
            {
                Debug.Log("Initializing the mouse...");
                // Init must run before any Mouse is built, because the constructor adds itself to
                // this list.
                all = new List<Mouse>();
                glMouse = new OpenTK.Input.MouseState();

                // Built after the list exists; this also registers it with UpdateAll.
                Default = new Mouse(1);
                // The real pointer's cursor sprite may be shown (nothing in the window reports the
                // pointer entering or leaving it; IsOnScreen covers that).
                Default.ShouldBeVisible = true;

                Debug.LogSuccess("The mouse has been initialized!");
            }
        #endregion

        #region Mouse
            
            private int scrollWheelLastFrame = 0;

            /// <summary>Construct a virtual mouse to register input.</summary>
            /// <param name="index">The numeric designation for this mouse.</param>
            public Mouse(int index)
            {
                this.Index = index;
                all.Add(this);

                // Button indices run from 0 to 9. Higher ones read as not down; only the upper
                // bound is checked, so negatives are not allowed.
                this.NumberOfButtons = 10;
                this.buttonIsDown = new bool[NumberOfButtons];
                this.buttonWasDown = new bool[NumberOfButtons];
            }

            /// <summary>The numeric designation for the mouse.</summary>
            public int Index { get; private set; }

            /// <summary>Whether or not the mouse is enabled.</summary>
            public bool IsActive { get; set; }

            public int NumberOfButtons { get; private set; }

            /// <summary>Whether or not the button was pressed.</summary>
            public bool Pressed(int button)
            {
                if (button >= this.buttonIsDown.Length)
                    return false;

                // True only on the first Update in which the button is down.
                if (this.buttonIsDown[button] && !this.buttonWasDown[button])
                    return true;

                return false;
            }

            /// <summary>Whether or not the button was pressed.</summary>
            public bool Pressed(Button button) { return this.Pressed((int)button); }

            /// <summary>Whether or not the button is being held down.</summary>
            public bool Held(int button)
            {
                if (button >= this.buttonIsDown.Length)
                    return false;

                if (this.buttonIsDown[button])
                    return true;

                return false;
            }

            /// <summary>Whether or not the button is being held down.</summary>
            public bool Held(Button button) { return this.Held((int)button); }

            /// <summary>Whether or not the button was lifted.</summary>
            public bool Lifted(int button)
            {
                if (button >= this.buttonIsDown.Length)
                    return false;

                // True only on the first Update after the button is released.
                if (!this.buttonIsDown[button] && this.buttonWasDown[button])
                    return true;

                return false;
            }

            /// <summary>Whether or not the button was lifted.</summary>
            public bool Lifted(Button button) { return this.Lifted((int)button); }

            /// <summary>Whether or not the mouse left button was lifted.</summary>
            public bool LeftClick() { return this.Lifted(Button.Left); }

            /// <summary>Whether or not the mouse middle button was lifted.</summary>
            public bool MiddleClick() { return this.Lifted(Button.Middle); }

            /// <summary>Whether or not the mouse right button was lifted.</summary>
            public bool RightClick() { return this.Lifted(Button.Right); }

            /// <summary>
            /// Determines whether or not the mouse is onscreen.
            /// </summary>
            public bool IsOnScreen
            {
                get
                {
                    // The comparison is strict, so a pointer on row or column 0, or at exactly
                    // Width or Height, counts as off screen.
                    if (this.AbsolutePosition.X > 0 && this.AbsolutePosition.X < Core.glWindow.Width && this.AbsolutePosition.Y > 0 && this.AbsolutePosition.Y < Core.glWindow.Height)
                        return true;
                    else
                        return false;
                }
            }
            
            /// <summary>
            /// Allows access to the mouse's position relative to the top-left corner of the system window directly,
            /// without the game window stretching or translation consideration done in the X and Y fields.
            /// </summary>
            public Graphics.CoordInt AbsolutePosition { get; internal set; }

            /// <summary>The mouse x value.</summary>
            public float X
            {
                get
                {
                    // Game coordinates are the raw window position times the display scale, e.g.
                    // 300 at Scale.X 2 gives 600.
                    return AbsolutePosition.X * Graphics.Display.Scale.X;
                }
                set
                {
                    // This maps a game value back to window pixels, turns that into a screen point
                    // and moves the system cursor there, keeping its Y. Math.Round rounds halves to
                    // even, e.g. 101 at Scale.X 2 gives 50.5, which becomes 50.
                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point(Core.glWindow.PointToScreen(new System.Drawing.Point(Mather.Round(value / Graphics.Display.Scale.X), 0)).X, System.Windows.Forms.Cursor.Position.Y);
                }
            }

            /// <summary>The mouse y value.</summary>
            public float Y
            {
                get
                {
                    return AbsolutePosition.Y * Graphics.Display.Scale.Y;
                }
                set
                {
                    System.Windows.Forms.Cursor.Position = new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X, Core.glWindow.PointToScreen(new System.Drawing.Point(0, Mather.Round(value / Graphics.Display.Scale.Y))).Y);
                }
            }

            /// <summary>Returns the scroll wheel's change in value.</summary>
            public int Scroll { get; private set; }

            /// <summary>Whether or not the mouse scrolled the scroll wheel up.</summary>
            public bool ScrolledUp 
            {
                get { if (Scroll > 0) return true; else return false; } 
            }

            /// <summary>Whether or not the mouse scrolled the scroll wheel down.</summary>
            public bool ScrolledDown
            {
                get { if (Scroll < 0) return true; else return false; }
            }
        #endregion

        internal static void UpdateAll()
        {
            foreach (Mouse m in all)
            {
                m.Update();
            }
        }

        /// <summary>
        /// Does nothing while IsActive is false, so the button, scroll and cursor state stay
        /// frozen.
        /// </summary>
        internal void Update()
        {
            if (IsActive)
            {
                // This always reads device 0 through OpenTK (the pointer), whatever this mouse's
                // Index is. The result goes into a static shared by every instance.
                glMouse = OpenTK.Input.Mouse.GetState(0);

                if (Cursor != null)
                {
                    Cursor.X = Cursor.Stage.Mouse.X;
                    Cursor.Y = Cursor.Stage.Mouse.Y;
                }

                // Clone rather than assign so the two arrays stay separate. This has to run before
                // the loop below refreshes buttonIsDown, or Pressed and Lifted could never see a
                // change between frames.
                buttonWasDown = (bool[])buttonIsDown.Clone();

                for (int i = 0; i < buttonIsDown.Length; i++)
                {
                    // The index is cast straight to OpenTK's MouseButton, so array slot i is that
                    // enum's value i.
                    if (glMouse.IsButtonDown((OpenTK.Input.MouseButton)i))
                        buttonIsDown[i] = true;
                    else
                        buttonIsDown[i] = false;
                }

                if (IsOnScreen)
                {
                    // Scroll is the wheel change since the last Update, e.g. totals 7 then 9 give
                    // 2. While off screen it is 0.
                    Scroll = Core.glWindow.Mouse.Wheel - scrollWheelLastFrame;
                }
                else
                    Scroll = 0;

                // The stored total moves forward even while the pointer is off screen. Wheel turns
                // made off screen are therefore never reported once the pointer returns.
                scrollWheelLastFrame = Core.glWindow.Mouse.Wheel;

                // In full screen the pointer is pushed back to between 0 and Width - 1 (or Height
                // - 1), e.g. X 1920 on a 1920-wide display becomes 1919. This goes through the X
                // and Y setters, so the system cursor is moved.
                if (Graphics.Display.IsFullScreen)
                {
                    if (this.X < 0)
                        this.X = 0;

                    if (this.X >= Graphics.Display.Width)
                        this.X = Graphics.Display.Width - 1;

                    if (this.Y < 0)
                        this.Y = 0;

                    if (this.Y >= Graphics.Display.Height)
                        this.Y = Graphics.Display.Height - 1;
                }

                if (Cursor != null)
                {
                    // The sprite is only shown when it is not hidden and ShouldBeVisible is set.
                    // In a window it also has to be on screen; in full screen it always shows
                    // because the pointer is clamped above.
                    if (!Hiding && ShouldBeVisible)
                    {
                        if (!Graphics.Display.IsFullScreen)
                        {
                            if (IsOnScreen)
                                Cursor.IsActive = true;
                            else
                                Cursor.IsActive = false;
                        }
                        else if (Graphics.Display.IsFullScreen)
                        {
                            Cursor.IsActive = true;
                        }
                    }
                    else
                    {
                        Cursor.IsActive = false;
                    }
                }
            }
        }

        #region Cursor
            public Graphics.OFE2D.Sprite Cursor { get; set; }

            public bool Hiding { get; private set; }

            public bool ShouldBeVisible { get; internal set; }

            public void Show(Graphics.OFE2D.Sprite cursor)
            {
                IsActive = true;

                // The old sprite is disposed before it is replaced. Hiding is left as it is, so
                // after Hide the new sprite stays inactive until Show() or Show(string) is called.
                if (Cursor != null)
                    Cursor.Dispose();

                Cursor = cursor;
                
                // Calling Update here also moves the button state forward as if a frame had
                // passed.
                Update();
            }

            public void Show(string cursorImageFileName)
            {
                IsActive = true;
                Hiding = false;
                // The first call creates the sprite on Stage.System; later calls reload the image
                // into the same sprite.
                if (Cursor == null)
                    Cursor = new Graphics.OFE2D.Sprite(Graphics.OFE2D.Stage.System, cursorImageFileName, 0.1f);
                else
                {
                    Cursor.Load(cursorImageFileName);
                    Cursor.IsActive = true;
                }
                Update();
            }

            public void Show()
            {
                IsActive = true;
                Hiding = false;
                if (Cursor != null)
                    Cursor.IsActive = true;
                Update();
            }

            public void Disable()
            {
                // Hiding is left unchanged, so a later Show() decides visibility again.
                IsActive = false;
                if (Cursor != null)
                    Cursor.IsActive = false;
            }

            public void Hide()
            {
                // With no sprite set, Hide changes nothing, including Hiding.
                if(Cursor != null)
                {
                    Cursor.IsActive = false;
                    Hiding = true;
                }
            }
        #endregion
    }
}
