    /// <summary>
    /// Keeps an ordered list of canvas elements and routes input, hover tracking, mouse capture,
    /// hit testing and painting through it. Paint records the target Graphics and pixel bounds, and
    /// the bounds stay set afterwards for the ToClient and ToNormalized conversions, which map
    /// between those pixels and a space where the bounds span 0 to 1. Dispatch updates the hover
    /// element from each move event, then offers the event either to the capture holder alone or,
    /// without capture, to elements in list order until one reports it handled. A hover change
    /// moves the new hover element to index 0, so FindAt and Dispatch try it first. Hover and
    /// capture share state: while an element holds capture, hovering is frozen.
    /// </summary>
    internal sealed class ElementList : System.Collections.Generic.List<CanvasElement> {
        /// <summary>
        /// Carries one input notification; each constructor derives Flags from its arguments, and
        /// any field a constructor does not set keeps its default (false, null, None or the
        /// origin).
        /// </summary>
        internal sealed class InputEvent {

            internal InputEventFlags Flags;

            internal bool Entered;

            internal bool Exited;

            internal System.Windows.Forms.MouseButtons Buttons;

            internal bool Handled;

            internal string Name;

            /// <summary>
            /// Set only by the custom-event constructor; it stays null for mouse events.
            /// </summary>
            internal CanvasElement Target;

            /// <summary>
            /// Custom and over-change-only events leave this at (0, 0).
            /// </summary>
            internal System.Drawing.PointF Location = default(System.Drawing.PointF);
            internal InputEvent(string name, CanvasElement target) {
                // Custom events carry only CustomEvent (8), with no mouse bits.
                Flags = InputEventFlags.CustomEvent;
                Target = target;
                Name = name;
            }

            internal InputEvent(System.Drawing.PointF location, bool entered, bool exited, System.Windows.Forms.MouseButtons buttons, bool handled) {
                // Example: entered true with buttons Left gives MouseMove | MouseOverChange |
                // MouseButtonChange = 1 + 2 + 4 = 7, while no enter, no exit and no buttons gives
                // just MouseMove = 1.
                Flags = InputEventFlags.MouseMove | (entered || exited ? InputEventFlags.MouseOverChange : InputEventFlags.None) | (buttons != System.Windows.Forms.MouseButtons.None ? InputEventFlags.MouseButtonChange : InputEventFlags.None);
                Handled = handled;
                Location = location;
                Entered = entered;
                Exited = exited;
                Buttons = buttons;
            }

            internal InputEvent(System.Drawing.PointF location, System.Windows.Forms.MouseButtons buttons, bool handled) {
                Flags = InputEventFlags.MouseMove | (buttons != System.Windows.Forms.MouseButtons.None ? InputEventFlags.MouseButtonChange : InputEventFlags.None);
                Handled = handled;
                Location = location;
                Buttons = buttons;
            }

            internal InputEvent(System.Drawing.PointF location, bool entered, bool exited) {
                Flags = InputEventFlags.MouseMove | (entered || exited ? InputEventFlags.MouseOverChange : InputEventFlags.None);
                Location = location;
                Entered = entered;
                Exited = exited;
            }

            /// <summary>
            /// SetCapture and HoverAt build this form to notify one element directly; when it is
            /// passed to Dispatch instead, an Entered value of true makes Dispatch call HoverAt at
            /// (-1, -1).
            /// </summary>
            internal InputEvent(bool entered, bool exited) {
                Flags = InputEventFlags.MouseOverChange;
                Entered = entered;
                Exited = exited;
            }
        }
        /// <summary>
        /// Non-null only while Paint runs, because the finally block clears it; GetGraphics returns
        /// null at any other time.
        /// </summary>
        protected System.Drawing.Graphics Canvas;
        /// <summary>
        /// Pixel rectangle from the last Paint. Normalizing divides by its Width and Height, so
        /// before the first Paint, when the rectangle is empty, the results are Infinity or NaN
        /// rather than an exception.
        /// </summary>
        protected System.Drawing.Rectangle Bounds;
        protected CanvasElement HoverItem;
        /// <summary>
        /// When non-null, Dispatch sends mouse events only to this element and ignores its return
        /// value.
        /// </summary>
        protected CanvasElement CaptureItem;
        /// <summary>
        /// Starts true so that NeedsRepaint reports true before the first Paint; Invalidate sets it
        /// and a completed Paint clears it.
        /// </summary>
        protected bool NeedsRedraw = true;

        internal ElementList() {
            return;
        }
        internal void Dispatch(InputEvent inputEvent) {
            // Custom events first go to elements in list order and stop at the first whose
            // HandleInput returns true; an unhandled one continues into the steps below.
            if ((inputEvent.Flags & InputEventFlags.CustomEvent) == InputEventFlags.CustomEvent) {
                for (int i = 0; i < this.Count; ++i) {
                    CanvasElement value = this[i];
                    if (value.HandleInput(inputEvent)) {
                        return;
                    }
                }
            }
            if ((inputEvent.Flags & InputEventFlags.MouseMove) == InputEventFlags.MouseMove) {
                // Hover is recomputed before the event is offered to any element, so the hover
                // change, including any reordering of the list, has already happened when the
                // elements below see the event.
                this.HoverAt(inputEvent.Location);
            }
            else if (((inputEvent.Flags | InputEventFlags.MouseOverChange) != 0) && inputEvent.Entered){
                this.HoverAt(new System.Drawing.Point(-1, -1));
            }
            if (((inputEvent.Flags | InputEventFlags.MouseMove | InputEventFlags.MouseButtonChange)) != 0) {
                // Without capture, elements are tried from index 0, which is the hover element
                // after a hover change, until one returns true.
                if (this.CaptureItem == null) {
                    for (int i = 0; i < this.Count; ++i) {
                        CanvasElement value = this[i];
                        if (value.HandleInput(inputEvent)) {
                            return;
                        }
                    }
                }
                else {
                    // With capture set, only the capture holder sees the event, whatever its
                    // position or hit state.
                    this.CaptureItem.HandleInput(inputEvent);
                }
            }
            return;
        }
        /// <summary>
        /// Linear search that returns the first element whose GetSource equals key, or null when
        /// none matches.
        /// </summary>
        internal CanvasElement FindByKey(InputSimulator.VirtualKey2 key) {
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value = this[i];
                if (value.GetSource() == key) {
                    return value;
                }
            }
            return null;
        }
        /// <summary>
        /// Works in normalized space: every element receives the same ref best value and ref snap
        /// point in turn, so whatever one element writes is what the next one compares against.
        /// </summary>
        internal bool HitTest(System.Drawing.Point point, out System.Drawing.Point snapped) {
            System.Drawing.PointF value = this.ToNormalizedPoint(point);
            System.Drawing.PointF acb;
            acb = default(System.Drawing.PointF);
            float num = float.MaxValue;
            CanvasElement item = null;
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value2 = this[i];
                if (value2.TryGetSnapPoint(value, ref num, ref acb)) {
                    // The last element whose TryGetSnapPoint returns true is recorded, but only
                    // the returned bool depends on which element that was.
                    item = value2;
                }
            }
            // If no element succeeded, acb is still (0, 0) and converts to the top-left corner of
            // the bounds; for example, bounds (10, 20, 200, 100) give snapped (10, 20) and a false
            // result.
            value = this.ToClientPoint(acb);
            // The casts truncate toward zero, so 50.9 becomes 50 and -0.5 becomes 0.
            snapped = new System.Drawing.Point((int) value.X, (int) value.Y);
            return item != null;
        }
        /// <summary>
        /// Calls OnDeactivate on each element in list order; RefreshAll is the matching OnActivate
        /// pass.
        /// </summary>
        internal void ResetItems() {
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value = this[i];
                value.OnDeactivate();
            }
            return;
        }
        /// <summary>
        /// The first element in list order that accepts the point wins overlaps, and because
        /// HoverAt moves the hover element to index 0, that element wins afterwards.
        /// </summary>
        internal CanvasElement FindAt(System.Drawing.PointF point) {
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value = this[i];
                if (value.HitTest(point, false)) {
                    return value;
                }
            }
            return null;
        }
        /// <summary>
        /// Inverse of ToNormalizedRect. For example, bounds (10, 20, 200, 100) map normalized (0.5,
        /// 0.5, 0.25, 0.1) to (110, 70, 50, 10).
        /// </summary>
        internal System.Drawing.RectangleF ToClientRect(System.Drawing.RectangleF rect) {
            return new System.Drawing.RectangleF(rect.Left * this.Bounds.Width + this.Bounds.Left, rect.Top * this.Bounds.Height + this.Bounds.Top, rect.Width * this.Bounds.Width, rect.Height * this.Bounds.Height);
        }
        internal System.Drawing.RectangleF ToNormalizedRect(System.Drawing.RectangleF rect) {
            return new System.Drawing.RectangleF((rect.Left - this.Bounds.Left) / this.Bounds.Width, (rect.Top - this.Bounds.Top) / this.Bounds.Height, rect.Width / this.Bounds.Width, rect.Height / this.Bounds.Height);
        }
        /// <summary>
        /// The divisors are cast to float so this is not integer division: with a width of 200, an
        /// offset of 100 gives 0.5 rather than 0.
        /// </summary>
        internal System.Drawing.RectangleF ToNormalizedRect(System.Drawing.Rectangle rect) {
            return new System.Drawing.RectangleF((rect.Left - this.Bounds.Left) / (float) this.Bounds.Width, (rect.Top - this.Bounds.Top) / (float) this.Bounds.Height, rect.Width / (float) this.Bounds.Width, rect.Height / (float) this.Bounds.Height);
        }
        internal System.Drawing.PointF ToClientPoint(System.Drawing.PointF point) {
            return new System.Drawing.PointF(point.X * this.Bounds.Width + this.Bounds.Left, point.Y * this.Bounds.Height + this.Bounds.Top);
        }
        /// <summary>
        /// Example: bounds (10, 20, 200, 100) turn client point (110, 70) into (0.5, 0.5), and
        /// ToClientPoint turns that back into (110, 70).
        /// </summary>
        internal System.Drawing.PointF ToNormalizedPoint(System.Drawing.PointF point) {
            return new System.Drawing.PointF((point.X - this.Bounds.Left) / this.Bounds.Width, (point.Y - this.Bounds.Top) / this.Bounds.Height);
        }
        internal System.Drawing.PointF ToNormalizedPoint(System.Drawing.Point point) {
            return new System.Drawing.PointF((point.X - this.Bounds.Left) / (float) this.Bounds.Width, (point.Y - this.Bounds.Top) / (float) this.Bounds.Height);
        }
        internal void RefreshAll() {
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value = this[i];
                value.OnActivate();
            }
            return;
        }
        internal void Invalidate() {
            this.NeedsRedraw = true;
            return;
        }
        /// <summary>
        /// Visits elements from the last index down to 0, so index 0 is handled last. NeedsRedraw
        /// is cleared only if every element finishes without throwing.
        /// </summary>
        internal void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds) {
            this.Canvas = graphics;
            this.Bounds = bounds;
            try {
                for (int i = this.Count - 1; i >= 0; --i) {
                    CanvasElement value = this[i];
                    value.Deselect();
                }
                this.NeedsRedraw = false;
            }
            finally {
                // Graphics is released even when an element throws, while Bounds stays set so
                // conversions keep working between paints.
                this.Canvas = null;
            }
            return;
        }
        /// <summary>
        /// flag records whether hover and capture differed before the change, and only then are the
        /// old hover and the new element notified, with (true, false) and (false, true)
        /// respectively. Passing null releases capture and also clears the hover.
        /// </summary>
        protected void SetCapture(CanvasElement element) {
            if (element != this.CaptureItem) {
                bool flag = this.HoverItem != this.CaptureItem;
                if (this.HoverItem != null) {
                    if (flag) {
                        this.HoverItem.HandleInput(new InputEvent(true, false));
                    }
                }
                this.CaptureItem = element;
                this.HoverItem = element;
                if (this.HoverItem != null) {
                    if (flag) {
                        this.HoverItem.HandleInput(new InputEvent(false, true));
                    }
                }
                // Makes NeedsRepaint report true on its next check.
                this.Invalidate();
            }
            return;
        }
        /// <summary>
        /// Does nothing while capture is held. On a change, the old hover receives InputEvent(true,
        /// false), and the new one is moved to index 0 before it receives InputEvent(false, true).
        /// </summary>
        protected void HoverAt(System.Drawing.PointF point) {
            if (this.CaptureItem == null) {
                CanvasElement value = this.FindAt(point);
                if (value != this.HoverItem) {
                    if (this.HoverItem != null) {
                        this.HoverItem.HandleInput(new InputEvent(true, false));
                    }
                    this.HoverItem = value;
                    if (this.HoverItem != null) {
                        // Remove followed by Insert keeps the element in the list exactly once
                        // while making it first for FindAt and Dispatch.
                        this.Remove(this.HoverItem);
                        this.Insert(0, this.HoverItem);
                        this.HoverItem.HandleInput(new InputEvent(false, true));
                    }
                }
            }
            return;
        }
        internal CanvasElement GetCapture() {
            return this.CaptureItem;
        }
        /// <summary>
        /// The equality check is repeated inside SetCapture, so passing the current capture element
        /// causes no notification or invalidation.
        /// </summary>
        internal void Capture(CanvasElement element) {
            if (element != this.CaptureItem) {
                this.SetCapture(element);
            }
            return;
        }
        internal CanvasElement GetHover() {
            return this.HoverItem;
        }
        internal System.Drawing.Rectangle GetBounds() {
            return this.Bounds;
        }
        internal System.Drawing.Graphics GetGraphics() {
            return this.Canvas;
        }
        /// <summary>
        /// Reports true while invalidated or while any element reports IsSelected, so a selected
        /// element keeps this true even after Paint clears the flag.
        /// </summary>
        internal bool NeedsRepaint() {
            if (this.NeedsRedraw) {
                return true;
            }
            for (int i = 0; i < this.Count; ++i) {
                CanvasElement value = this[i];
                if (value.IsSelected()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The values are distinct powers of two, so the constructors can OR them together and
        /// Dispatch can test each one with a mask.
        /// </summary>
        internal enum InputEventFlags {

            None = 0,

            MouseMove = 1,

            MouseOverChange = 2,

            MouseButtonChange = 4,

            CustomEvent = 8
        }
    }
