/*
 * Maps one input control's reading onto one output destination: a joystick axis or button in a
 * ControllerDevice, a keyboard key, or the pointer. Analog readings go through ProcessAnalog,
 * which inverts, recenters, scales, applies dead zones and saturation, then rescales. Digital
 * readings go through ProcessDigital. ApplyAnalogInput and ApplyDigitalInput then route the result
 * by the destination's mapping kind. DrawMapping runs the same processing on the current source
 * reading to paint source, axis-scale and destination panels. A pressed key is tracked in HeldKey
 * so it can be released through KeyBindingRegistry, and settings persist through WriteToEncoder
 * and the versioned Read.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

/// <summary>
/// Holds the settings of one mapping plus the little runtime state it needs: the key it currently
/// holds and the last processed values.
/// </summary>
internal sealed class ControlBinding : IDisposable {
	#region Variables
	
	/// <summary>
	/// Set to -1 by ResetDefaults and by the key constructor when no target is chosen; it is
	/// otherwise only stored, copied and serialized here.
	/// </summary>
	protected int TargetIndex;
	protected PPJoyInterface.MappingDestinationTypeEnum DestinationType;
	/// <summary>
	/// Axis or button slot in the ControllerDevice. A negative value makes ApplyAnalogInput and
	/// ApplyDigitalInput return early unless the destination class is repeatable.
	/// </summary>
	protected int SubIndex;
	protected bool Inverted;
	/// <summary>
	/// Key whose ownership UpdateKeyState requests when the destination kind is VirtualKey.
	/// </summary>
	protected Keys VirtualKey;
	/// <summary>
	/// Saturation values trim the outer end of each half-range. A value of 0.1 makes readings
	/// beyond 0.9 count as full deflection.
	/// </summary>
	protected float NegativeSaturation;
	/// <summary>
	/// Subtracted from the reading, after inversion, before any other shaping.
	/// </summary>
	protected float Center;
	protected float PositiveSaturation;
	/// <summary>
	/// Dead zones are fractions of each half-range that map to zero. The live part is stretched so
	/// the output still reaches ±1.
	/// </summary>
	protected float NegativeDeadZone;
	protected float PositiveDeadZone;
	/// <summary>
	/// Key currently claimed through KeyBindingRegistry. Keys.None means nothing is held, and
	/// Dispose checks this field before releasing.
	/// </summary>
	protected Keys HeldKey;
	/// <summary>
	/// Holds the processed value, not the raw reading, because ApplyAnalogInput passes its argument
	/// to ProcessAnalog by ref.
	/// </summary>
	protected float LastAnalogValue;
	protected bool LastDigitalState;
	/// <summary>
	/// Passed to KeyBindingRegistry as the program-specific keys and to PointerController as
	/// modifiers. It stays null until it is set or read from a version 4+ stream.
	/// </summary>
	protected Keys[] ModifierKeys;
	/// <summary>
	/// A value of 1 skips the scaling step in ProcessAnalog. DrawAxisScale also skips drawing the
	/// dead-zone ranges when it is 0, to avoid dividing by zero.
	/// </summary>
	protected float Sensitivity = 1;
	/// <summary>
	/// Passed to PointerController.GetNormalizedPosition and ScreenGeometry.RemapPoint. The value
	/// -2 is both the default and the target offset used by RemapPoint in DrawPointPad.
	/// </summary>
	protected int ScreenOffset = -2;
	/// <summary>
	/// Only stored, copied and serialized in this class.
	/// </summary>
	protected float Tolerance = 0.1f;
	
	#endregion Variables

	#region Constructors

	/// <summary>
	/// Dead zones, saturations and Center stay at 0 and Sensitivity stays at its initializer value
	/// of 1. With these settings ProcessAnalog passes readings through unchanged apart from
	/// clamping.
	/// </summary>
	internal ControlBinding() {
		ResetDefaults();
	}

	/// <summary>
	/// VirtualKey is left as Keys.None, and ScreenOffset and Tolerance keep their field
	/// initializers.
	/// </summary>
	internal ControlBinding(int targetIndex, PPJoyInterface.MappingDestinationTypeEnum destinationType, int subIndex, bool inverted) {
		Inverted = inverted;
		TargetIndex = targetIndex;
		DestinationType = destinationType;
		SubIndex = subIndex;
	}

	/// <summary>
	/// SubIndex is 0 rather than -1, so the early-return checks in ApplyAnalogInput and
	/// ApplyDigitalInput do not drop this binding.
	/// </summary>
	internal ControlBinding(Keys key, bool inverted) {
		VirtualKey = key;
		Inverted = inverted;
		TargetIndex = -1;
		ScreenOffset = -2;
		Tolerance = 0.1f;
		DestinationType = PPJoyInterface.MappingDestinationTypeEnum.VirtualKey;
		SubIndex = 0;
	}

	/// <summary>
	/// Starts from the field initializers and then overwrites every setting from other; HeldKey and
	/// the last values start empty.
	/// </summary>
	internal ControlBinding(ControlBinding other) {
		CopyFrom(other);
	}

	/// <summary>
	/// Leaves dead zones, saturations, Center, Sensitivity and ModifierKeys untouched, so it resets
	/// identity and routing only.
	/// </summary>
	internal void ResetDefaults() {
		Inverted = false;
		TargetIndex = -1;
		SubIndex = -1;
		Tolerance = 0.1f;
		ScreenOffset = -2;
		DestinationType = PPJoyInterface.MappingDestinationTypeEnum.Unknown;
		VirtualKey = Keys.None;
	}

	/// <summary>
	/// Runs Dispose so a key still held when the object is collected gets released.
	/// </summary>
	~ControlBinding() {
		Dispose();
	}

	#endregion Constructors

	#region Protected methods

	/// <summary>
	/// Need to apply deadzones
	/// </summary>
	/// <returns>true if a parallel digital result was calculated.</returns>
	protected bool ProcessAnalog(ref float percent, out bool digitalPercent, out float analogDigitalPercent) {
		// Worked example with PositiveDeadZone 0.1, PositiveSaturation 0.1, Center 0 and
		// Sensitivity 1: an input of 0.5 passes the clamps, is shifted to 0.4, then divided by 0.8
		// to give 0.5. An input of 0.05 is raised to 0.1, shifted to 0 and stays 0. An input of
		// 0.95 is clamped to 0.9, shifted to 0.8 and divided to give 1.
		if (this.Inverted) {
			percent = -percent;
		}
		
		// deadzones
		
		percent = percent - Center;
		
		// Scaling may push the value past full range, so it is clamped back. For example, 0.6 × 2
		// = 1.2 becomes 1.
		if (Sensitivity != 1) {
			percent = percent * Sensitivity;
			if (percent > 1) {
				percent = 1;
			} else
			if (percent < -1) {
				percent = -1;
			}
		}
		
		// A reading inside a dead zone is moved out to the zone's edge, so the shift that follows
		// turns it into exactly 0. A reading of exactly 0 matches neither branch and stays 0.
		if (percent < 0) {
			if (percent > -NegativeDeadZone) {
				percent = -NegativeDeadZone;
			}
		} else
		if (percent > 0) {
			if (percent < PositiveDeadZone) {
				percent = PositiveDeadZone;
			}
		}
		
		// Saturation clamps come before the shift, so everything past the saturation point lands
		// on the same maximum.
		if (percent > 1 - PositiveSaturation) {
			percent = 1 - PositiveSaturation;
		}
		
		if (percent < -1 + NegativeSaturation) {
			percent = -1 + NegativeSaturation;
		}
		
		// Moves the dead-zone edge to 0, leaving each half in the range 0 to 1 − (deadzone +
		// saturation).
		if (percent > 0) {
			percent = percent - PositiveDeadZone;
		} else
		if (percent < 0) {
			percent = percent + NegativeDeadZone;
		}
		
		// Stretches the live band back to the full half-range. If dead zone plus saturation cover
		// the whole half, the output is forced to 0 instead of dividing by zero or by a negative
		// number.
		if (percent > 0) {
			float workingDeadZone = 1 - (PositiveDeadZone + PositiveSaturation);
			if (workingDeadZone <= 0) {
				percent = 0;
			} else {
				percent = percent / workingDeadZone;
			}
		} else
		if (percent < 0) {
			float workingDeadZone = 1 - (NegativeDeadZone + NegativeSaturation);
			if (workingDeadZone <= 0) {
				percent = 0;
			} else {
				percent = percent / workingDeadZone;
			}
		}
		
		// Guards against values just past ±1 after the division, for example when a dead zone is
		// negative.
		if (percent > 1) {
			percent = 1;
		}
		
		if (percent < -1) {
			percent = -1;
		}
	
		// Outputs start at 0 and false, so any destination type missing from the switch yields
		// nothing and a false return.
		analogDigitalPercent = 0;
		digitalPercent = false;
		bool doDigital = false;
		
		switch (this.DestinationType) {
			case PPJoyInterface.MappingDestinationTypeEnum.Analog:
				analogDigitalPercent = percent;
				break;
			// AnalogMin squeezes [-1,1] into [-1,0]: 1 gives 0, 0 gives -0.5, -1 gives -1.
			// AnalogMax mirrors this into [0,1].
			case PPJoyInterface.MappingDestinationTypeEnum.AnalogMin:
				analogDigitalPercent = (percent - 1) / 2;
				break;
			case PPJoyInterface.MappingDestinationTypeEnum.AnalogMax:
				analogDigitalPercent = (percent + 1) / 2;
				break;
			
			// Digital outputs fire past half deflection: either direction for the full variants,
			// and only above 0.5 or only below -0.5 for the half variants. For example, -0.6
			// presses Digital and HalfMin but not HalfMax.
			case PPJoyInterface.MappingDestinationTypeEnum.Digital:
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKey:
				digitalPercent = Math.Abs(percent) > 0.5;
				doDigital = true;
				break;
			case PPJoyInterface.MappingDestinationTypeEnum.DigitalHalfMax:
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKeyHalfMax:
				digitalPercent = percent > 0.5;
				doDigital = true;
				break;
			case PPJoyInterface.MappingDestinationTypeEnum.DigitalHalfMin:
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKeyHalfMin:
				digitalPercent = percent < -0.5;
				doDigital = true;
				break;

			// Pointer destinations receive the shaped value itself; digitalPercent stays false.
			case PPJoyInterface.MappingDestinationTypeEnum.MouseX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseY:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeXRight:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeXLeft:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeYUp:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeYDown:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelUp:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelDown:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelLeft:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelRight:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIRelX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIRelY:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIAbsX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIAbsY:
				analogDigitalPercent = percent;
				break;
		}
		
		// True only for the button and virtual-key families, which tells DrawMapping to show a
		// pressed or released indicator.
		return doDigital;
	}

	/// <summary>
	/// No analog transform needed for booleans
	/// </summary>
	/// <returns>true if a digital result was calculated.</returns>
	protected bool ProcessDigital(ref bool outValue, out bool digitalPercent, out float analogDigitalPercent) {
		// Inversion flips the state before mapping, and the flipped value is written back through
		// ref.
		if (Inverted) {
			outValue = !outValue;
		}

		digitalPercent = false;
		analogDigitalPercent = 0;
		bool analogDigital = false;
		
		switch (this.DestinationType) {
			case PPJoyInterface.MappingDestinationTypeEnum.Analog:
				// A plain analog axis swings across its full travel: 1 when pressed, -1 when
				// released.
				analogDigitalPercent = outValue ? 1 : -1;
				analogDigital = false;
				break;
			
			// The half-axis variants rest at 0 and go to one end when pressed.
			case PPJoyInterface.MappingDestinationTypeEnum.AnalogMax:
				analogDigitalPercent = outValue ? 1 : 0;
				analogDigital = false;
				break;
			case PPJoyInterface.MappingDestinationTypeEnum.AnalogMin:
				analogDigitalPercent = outValue ? -1 : 0;
				analogDigital = false;
				break;
			// Button, virtual-key and wheel destinations pass the state through and return true,
			// so DrawMapping shows them as on/off indicators.
			case PPJoyInterface.MappingDestinationTypeEnum.Digital:
			case PPJoyInterface.MappingDestinationTypeEnum.DigitalHalfMin:
			case PPJoyInterface.MappingDestinationTypeEnum.DigitalHalfMax:
				digitalPercent = outValue;
				analogDigital = true;
				break;
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKey:
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKeyHalfMin:
			case PPJoyInterface.MappingDestinationTypeEnum.VirtualKeyHalfMax:
				digitalPercent = outValue;
				analogDigital = true;
				break;

			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelUp:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelDown:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelLeft:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelRight:
				digitalPercent = outValue;
				analogDigital = true;
				break;
			// Pointer-motion destinations get both forms: 1 or 0 as the magnitude and the state
			// itself, which SendMouseEvent uses as its automatic-mode flag.
			case PPJoyInterface.MappingDestinationTypeEnum.MouseX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseY:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeXRight:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeXLeft:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeYUp:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseRelativeYDown:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIRelX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIRelY:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIAbsX:
			case PPJoyInterface.MappingDestinationTypeEnum.MouseDIAbsY:
				analogDigitalPercent = outValue ? 1 : 0;
				digitalPercent = outValue;
				analogDigital = false;
				break;
		}
		
		return analogDigital;
	}
	
	/// <summary>
	/// Draws a square or circle of side size, centred in r. The colour is a gradient from half to
	/// quarter brightness when released, and from full to half brightness when pressed.
	/// </summary>
	protected void DrawIndicator(Graphics g, Rectangle r, Color backColour, bool down, float size, bool sqr) {
		RectangleF rf = new RectangleF(r.Left + (r.Width / 2) - (size / 2), r.Top + (r.Height / 2) - (size / 2), size, size);
		// Quarter- and half-brightness shades of the same colour with alpha kept. For example, R =
		// 200 gives 50 and 100.
		Color backColour2 = Color.FromArgb(backColour.A, backColour.R / 4, backColour.G / 4, backColour.B / 4);
		Color backColour3 = Color.FromArgb(backColour.A, backColour.R / 2, backColour.G / 2, backColour.B / 2);

		if (sqr) {
			
			if (!down) {
				using (Brush b = (new LinearGradientBrush(rf.Location, new Point((int)rf.Right, (int)rf.Bottom), backColour3, backColour2))) {
					g.FillRectangle(b, rf);
				}
				using (Pen p = new Pen(backColour3, 2.0f)) {
					g.DrawRectangle(p, (rf.Left), (rf.Top), (rf.Width), (rf.Height));
				}
			} else {
				using (Brush b = (new LinearGradientBrush(rf.Location, new Point((int)rf.Right, (int)rf.Bottom), backColour, backColour3))) {
					g.FillRectangle(b, rf);
				}
				using (Pen p = new Pen(backColour, 2.0f)) {
					g.DrawRectangle(p, (rf.Left), (rf.Top), (rf.Width), (rf.Height));
				}
			}
		} else {
		
			if (!down) {
				using (Brush b = (new LinearGradientBrush(rf.Location, new Point((int)rf.Right, (int)rf.Bottom), backColour3, backColour2))) {
					g.FillEllipse(b, rf);
				}
				using (new Pen(backColour3, 2.0f)) {
					g.DrawEllipse(new Pen(backColour3, 2.0f), rf);
				}
			} else {
				using (Brush b = (new LinearGradientBrush(rf.Location, new Point((int)rf.Right, (int)rf.Bottom), backColour, backColour3))) {
					g.FillEllipse(b, rf);
				}
				using (new Pen(backColour, 2.0f)) {
					g.DrawEllipse(new Pen(backColour, 2.0f), rf);
				}
			}
		}

	}
	
	/// <summary>
	/// Reserves two caption lines at the top of r and centres the indicator in the space below.
	/// </summary>
	protected void DrawDigitalState(Graphics g, Font font, Rectangle r, Color backColour, bool down, string label, bool sqr) {
		{
			float literalFontHeight = font.GetHeight();
			// Example: r is 100 × 120 and the font height is 10. The space below the captions is
			// 100 × 100, so the indicator side is min(100, 100) / 2 = 50.
			float size = Math.Min(r.Width, r.Height - literalFontHeight * 2) / 2;
			DrawIndicator(g, new Rectangle(r.Left, r.Top + (int)(literalFontHeight * 2), r.Width, r.Height - (int)(literalFontHeight * 2)), backColour, down, size, sqr);
			
			// Draw caption:
			using (StringFormat format = new StringFormat()) {
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Near;
				using (Brush fBrush = new SolidBrush(Color.White)) {
					// The caption is anchored at the same top edge as the indicator area and
					// centred horizontally.
					g.DrawString(label, font, fBrush, new PointF(0.5f * r.Width + r.Left, r.Top + literalFontHeight * 2), format);
				}
			}
		
		}
	}

	/// <summary>
	/// The caption band is 1.25 font heights. The half-height of the remaining area is passed to
	/// DrawAxisBar as its center argument, which sets the bar thickness there.
	/// </summary>
	protected void DrawAnalogState(Graphics g, Font font, Rectangle r, Color backColour, float percent, string label) {
		float fontHeight = font.GetHeight() * 1.25f;
		float remainRectHeight = (r.Height - fontHeight) / 2;
		DrawAxisBar(g, font, new Rectangle(r.Left, r.Top + (int)fontHeight, r.Width, r.Height - (int)fontHeight), backColour, percent, remainRectHeight);
		
		// Draw caption:
		using (StringFormat format = new StringFormat()) {
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Near;
			using (Brush fBrush = new SolidBrush(Color.White)) {
				g.DrawString(label, font, fBrush, new PointF(r.Left + r.Width / 2f, r.Top + fontHeight), format);
			}
		}

	}

	/// <summary>
	/// Insets the pad by one caption band on the left, right and bottom, and by two on top. The
	/// caption sits half a band below r.Top.
	/// </summary>
	protected void DrawPointState(Graphics g, Font font, Rectangle r, Color backColour, string label, PointF value) {
		float fontHeight = font.GetHeight() * 1.25f;
		
		DrawPointPad(g, font, new Rectangle(r.Left + (int)fontHeight, r.Top + (int)fontHeight * 2, r.Width - (int)fontHeight * 2, r.Height - (int)fontHeight * 3), backColour, value);
		
		// Draw caption:
		using (StringFormat format = new StringFormat()) {
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Near;
			using (Brush fBrush = new SolidBrush(Color.White)) {
				g.DrawString(label, font, fBrush, new PointF(r.Left + r.Width / 2f, r.Top + fontHeight / 2), format);
			}
		}

	}
			
	/// <summary>
	/// The value is converted to unit coordinates and each axis is clamped to 0..1, so an off-pad
	/// value is drawn on the nearest edge.
	/// </summary>
	protected void DrawPointPad(Graphics g, Font font, Rectangle r, Color backColour, PointF value) {
		value = PointerController.ToUnitPoint(value);
        
		if (value.X < 0) {
			value.X = 0;
		}
		if (value.X > 1) {
			value.X = 1;
		}
		if (value.Y < 0) {
			value.Y = 0;
		}
		if (value.Y > 1) {
			value.Y = 1;
		}
		Color backColour2 = Color.FromArgb(backColour.A, backColour.R / 4, backColour.G / 4, backColour.B / 4);
		Color backColour3 = Color.FromArgb(backColour.A, backColour.R / 2, backColour.G / 2, backColour.B / 2);
		using (Brush b = new SolidBrush(backColour2)) {
			g.FillRectangle(b, r);
		}
		using (Pen p = new Pen(backColour3, 2.0f)) {
			g.DrawRectangle(p, r);
		}
		
		ScreenGeometry.DrawScreenNumbers(g, font, r, Color.White);

		// Remaps the point from this binding's screen offset to the -2 layout drawn by
		// DrawScreenNumbers, so the marker lines up with those numbers.
		value = ScreenGeometry.RemapPoint(GetScreenOffset(), value, -2);
		
		// Draw the value
		{
			// Unit coordinates are scaled to pixels inside r. The marker is a 4-pixel dot with a
			// 10-pixel cross.
			Point valPt = new Point(r.Left + (int)(value.X * r.Width), r.Top + (int)(value.Y * r.Height));
			using (Brush b = new SolidBrush(backColour)) {
				g.FillEllipse(b, new Rectangle(valPt.X - 2, valPt.Y - 2, 4, 4));
			}
			using (Pen p = new Pen(backColour)) {
				g.DrawLine(p, new Point(valPt.X - 5, valPt.Y), new Point(valPt.X + 5, valPt.Y));
				g.DrawLine(p, new Point(valPt.X, valPt.Y - 5), new Point(valPt.X, valPt.Y + 5));
			}
		}
		
	}
	
	/// <summary>
	/// center is a half-height. The bar is center − 1.5 font heights thick, inset by that amount on
	/// both sides, and vertically centred. Example: center 40 and font height 10 give a bar 25
	/// pixels thick, inset 25 pixels on each side.
	/// </summary>
	protected void DrawAxisBar(Graphics g, Font font, Rectangle r, Color backColour, float value, float center) {
		float fontHeight = font.GetHeight() * 1.5f;
		float tinyRectHeight = center - fontHeight;
        Rectangle r1 = new Rectangle((int)(r.Left + tinyRectHeight), (int)(r.Top + r.Height / 2 - tinyRectHeight / 2), (int)(r.Width - tinyRectHeight * 2), (int)tinyRectHeight);
		Color baseShade = Color.FromArgb(backColour.A, backColour.R / 4, backColour.G / 4, backColour.B / 4);
		Color accentShade = Color.FromArgb(backColour.A, backColour.R / 2, backColour.G / 2, backColour.B / 2);
		using (Brush b = (new LinearGradientBrush(r1.Location, new Point(r1.Right, r1.Bottom), accentShade, baseShade))) {
			g.FillRectangle(b, r1);
		}
		// The fill covers (value + 1) / 2 of the width: -1 gives nothing, 0 gives half, 1 gives
		// full. Values below -1 and NaN skip the fill.
		if (value >= -1) {
			using (Brush b = (new LinearGradientBrush(r1.Location, new Point(r1.Right, r1.Bottom), backColour, accentShade))) {
				g.FillRectangle(b, new RectangleF(r1.Left, r1.Top, r1.Width * ((value+ 1) / 2), r1.Height));
			}
		}
		using (Pen p = new Pen(backColour, 2.0f)) {
			g.DrawRectangle(p, r1);
		}
			// The white line marks zero, under the centred "0.0" label.
			g.DrawLine(Pens.White, r1.Left + r1.Width / 2, r1.Top, r1.Left + r1.Width / 2, r1.Bottom);
		using (StringFormat sf = new StringFormat()) {
			sf.LineAlignment = StringAlignment.Near;
			sf.Alignment = StringAlignment.Near;
			g.DrawString("-1.0", font, Brushes.White, r1.Left, r1.Bottom + 5, sf);
			sf.Alignment = StringAlignment.Far;
			g.DrawString("1.0", font, Brushes.White, r1.Right, r1.Bottom + 5, sf);
			sf.Alignment = StringAlignment.Center;
			g.DrawString("0.0", font, Brushes.White, r1.Left + r1.Width / 2, r1.Bottom + 5, sf);
		}
	}

	/// <summary>
	/// Argument order must match PointerController.SubmitAction. The destination's direction,
	/// relative, wheel, horizontal and DirectInput traits are all derived from the current
	/// destination type.
	/// </summary>
	protected void SendMouseEvent(ControlBase s, bool autoMode, float analogState, bool fromDigital) {
		PointerController.SubmitAction(this, s, autoMode, analogState, fromDigital, GetModifierKeys(), DestinationHelper.IsPositive(GetDestinationType()), DestinationHelper.IsRelative(GetDestinationType()), DestinationHelper.IsWheel(GetDestinationType()), DestinationHelper.IsHorizontal(GetDestinationType()), DestinationHelper.IsDirectInput(GetDestinationType()));
	}

	/// <summary>
	/// Draws the raw-input scale: an axis with -1, 0 and 1 marks, then the usable ranges in input
	/// units below it, then a tick for the current raw value. The area is inset by two caption
	/// bands on each side.
	/// </summary>
	protected void DrawAxisScale(Graphics g, Font font, Rectangle r, float value) {
		float fontHeight = font.GetHeight() * 1.25f;
		r.Inflate((int)(-fontHeight) * 2, (int)(-fontHeight) * 2);
		Pen axisPen = Pens.LightBlue;
		Color rangeColour = Color.LightGreen;
		using (Pen rangePen = new Pen(Color.FromArgb(rangeColour.R / 2, rangeColour.G / 2, rangeColour.B / 2))) {
			using (Brush axisBrush = (Brush)Brushes.LightBlue.Clone()) {
				using (Brush rangeBrush = (Brush)Brushes.LightGreen.Clone()) {
					using (StringFormat sf = new StringFormat()) {
						sf.LineAlignment = StringAlignment.Far;
						int centreX = r.Left + r.Width / 2;
						sf.Alignment = StringAlignment.Center;
						// The title gets an extra suffix when the value is NaN, and the value tick
						// is then omitted.
						g.DrawString(StringDecoder.Decode(-1375315163) + (float.IsNaN(value) ? StringDecoder.Decode(-1375315145) : string.Empty), font, Brushes.White, r.Left + r.Width / 2, r.Top - fontHeight * 2 / 3, sf);
						int axisY = r.Top + r.Height / 2;
						g.DrawLine(axisPen, r.Left, axisY, r.Right, axisY);
						g.DrawLine(axisPen, r.Left, axisY - 5, r.Left, axisY + 5);
						g.DrawLine(axisPen, r.Right, axisY - 5, r.Right, axisY + 5);
						g.DrawLine(axisPen, r.Left + r.Width / 2, axisY - 2, r.Left + r.Width / 2, axisY + 2);
						sf.Alignment = StringAlignment.Near;
						g.DrawString("-1.0", font, axisBrush, r.Left, axisY - 7, sf);
						sf.Alignment = StringAlignment.Center;
						g.DrawString("0.0", font, axisBrush, r.Left + r.Width / 2, axisY - 7, sf);
						sf.Alignment = StringAlignment.Far;
						g.DrawString("1.0", font, axisBrush, r.Right, axisY - 7, sf);
						// Projects ProcessAnalog's thresholds back into raw input units by
						// dividing by Sensitivity and adding Center. Inversion swaps and negates
						// the sides. Example, not inverted: NegativeDeadZone 0.1, Sensitivity 2
						// and Center 0.2 give negDead = -0.05 + 0.2 = 0.15.
						if (Sensitivity != 0) {
							axisY += 15;
							float negDead, posDead, negSat, posSat;
							if (Inverted) {
								posDead = NegativeDeadZone / Sensitivity - Center;
								negDead = -PositiveDeadZone / Sensitivity - Center;
								posSat = -(-1 + NegativeSaturation) / Sensitivity - Center;
								negSat = -(1 - PositiveSaturation) / Sensitivity - Center;
							} else {
								negDead = -NegativeDeadZone / Sensitivity + Center;
								posDead = PositiveDeadZone / Sensitivity + Center;
								negSat = (-1 + NegativeSaturation) / Sensitivity + Center;
								posSat = (1 - PositiveSaturation) / Sensitivity + Center;
							}
							rangePen.Width = 5;
							int startX, endX;
							// When both dead-zone edges coincide, one continuous bar runs from
							// negSat to posSat, with a middle label at the dead-zone point.
							if (negDead == posDead) {
								// Ends are clipped to ±1. An arrow cap shows that the range
								// extends past the drawn axis.
								rangePen.StartCap = negSat < -1 ? LineCap.ArrowAnchor : LineCap.SquareAnchor;
								rangePen.EndCap = posSat > 1 ? LineCap.ArrowAnchor : LineCap.SquareAnchor;
								startX = centreX + (int)((negSat < -1 ? -1 : negSat) * r.Width / 2);
								endX = centreX + (int)((posSat > 1 ? 1 : posSat) * r.Width / 2);
								int middleX = centreX + (int)(negDead * r.Width / 2);
								g.DrawLine(rangePen, startX, axisY, endX, axisY);
								sf.LineAlignment = StringAlignment.Near;
								sf.Alignment = StringAlignment.Near;
								g.DrawString(Inverted ? StringDecoder.Decode(-1375307545) : StringDecoder.Decode(-1375307067), font, rangeBrush, startX, axisY + 7, sf);
								sf.Alignment = StringAlignment.Center;
								g.DrawString(StringDecoder.Decode(-1375337843), font, rangeBrush, middleX, axisY + 7, sf);
								sf.Alignment = StringAlignment.Far;
								g.DrawString(Inverted ? StringDecoder.Decode(-1375307067) : StringDecoder.Decode(-1375307545), font, rangeBrush, endX, axisY + 7, sf);
							} else {
								// With a real dead zone, each side's bar is drawn only when its
								// range is non-empty, so a dead zone that swallows saturation
								// hides that side.
								if (negDead >= negSat) {
									rangePen.StartCap = negSat < -1 ? LineCap.ArrowAnchor : LineCap.SquareAnchor;
									rangePen.EndCap = LineCap.SquareAnchor;
									startX = centreX + (int)((negSat < -1 ? -1 : negSat) * r.Width / 2);
									endX = centreX + (int)((negDead < -1 ? -1 : negDead) * r.Width / 2);
									g.DrawLine(rangePen, startX, axisY, endX, axisY);
									sf.LineAlignment = StringAlignment.Near;
									sf.Alignment = StringAlignment.Near;
									g.DrawString(Inverted ? StringDecoder.Decode(-1375307545) : StringDecoder.Decode(-1375307067), font, rangeBrush, startX, axisY + 7, sf);
									sf.Alignment = StringAlignment.Far;
									g.DrawString(StringDecoder.Decode(-1375337843), font, rangeBrush, endX, axisY + 7, sf);
								}
								if (posDead <= posSat) {
									rangePen.EndCap = posSat > 1 ? LineCap.ArrowAnchor : LineCap.SquareAnchor;
									rangePen.StartCap = LineCap.SquareAnchor;
									startX = centreX + (int)((posDead > 1 ? 1 : posDead) * r.Width / 2);
									endX = centreX + (int)((posSat > 1 ? 1 : posSat) * r.Width / 2);
									g.DrawLine(rangePen, startX, axisY, endX, axisY);
									sf.LineAlignment = StringAlignment.Near;
									sf.Alignment = StringAlignment.Near;
									g.DrawString(StringDecoder.Decode(-1375337843), font, rangeBrush, startX, axisY + 7, sf);
									sf.Alignment = StringAlignment.Far;
									g.DrawString(Inverted ? StringDecoder.Decode(-1375307067) : StringDecoder.Decode(-1375307545), font, rangeBrush, endX, axisY + 7, sf);
								}
							}
						}
						// The cyan value tick goes back up 15 pixels to sit on the axis line
						// rather than on the range bars.
						rangePen.Color = Color.Cyan;
						rangePen.Width = 3;
						rangePen.EndCap = LineCap.SquareAnchor;
						rangePen.StartCap = LineCap.SquareAnchor;
						if (!float.IsNaN(value)) {
							int valueX = centreX + (int)(value * r.Width / 2);
							axisY -= 15;
							g.DrawLine(rangePen, valueX, axisY - 5, valueX, axisY + 5);
						}
					}
				}
			}
		}
	}
	
	protected void DrawAnalogValue(Graphics g, Font font, Rectangle r1, float value) {
		// Destination indicators use light green; the source panels in DrawInputValue use light
		// blue.
		DrawAnalogState(g, font, r1, Color.LightGreen, value, "D-Pad");
	}
	
	protected void DrawDigitalValue(Graphics g, Font font, Rectangle r1, bool value) {
		// Repeatable destination classes are drawn as squares and others as circles.
		DrawDigitalState(g, font, r1, Color.LightGreen, value, "D-Pad", IsRepeatable());
	}

	protected void DrawPointValue(Graphics g, Font font, Rectangle r1) {
		// Shows only this binding's axis of the pointer: horizontal destinations keep X and zero
		// Y, and the others keep Y and zero X.
		PointF pt = PointerController.GetNormalizedPosition(ScreenOffset);
		if (DestinationHelper.IsHorizontal(GetDestinationType())) {
			pt.Y = 0;
		} else {
			pt.X = 0;
		}
		DrawPointState(g, font, r1, Color.LightGreen, "WiiMouse", pt);
	}
	
	/// <summary>
	/// Digital sources show their held state and all others show the raw level, both before any
	/// processing by this binding.
	/// </summary>
	protected void DrawInputValue(Graphics g, Font font, Rectangle r1, ControlBase s) {
		if (s.GetKind() == ControlBase.ControlKind.Digital) {
			DrawDigitalState(g, font, r1, Color.LightBlue, s.IsHeld(), "Auxiliary Mouse", false);
			return;
		}
		DrawAnalogState(g, font, r1, Color.LightBlue, s.GetRawLevel(), "Auxiliary Mouse");
	}

	#endregion Protected methods

	#region Public methods

	/// <summary>
	/// Only mouse-class destinations register as the pointer's active source; other classes make
	/// both of these methods no-ops.
	/// </summary>
	internal void ClaimMouse() {
		if (GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Mouse) {
			PointerController.SetActiveSource(this);
		}
	}
	
	internal void ReleaseMouse() {
		if (GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Mouse) {
			// Clears the active source outright, whichever binding currently holds it.
			PointerController.SetActiveSource(null);
		}
	}
	
	/// <summary>
	/// Runs release before press. Example: with HeldKey None, a call with (true, A) claims the key;
	/// a repeat of (true, A) does nothing; (false, A) releases it. HeldKey changes only when the
	/// registry call returns true, so a refused release or claim is retried on the next call.
	/// </summary>
	internal void UpdateKeyState(bool pressed, Keys key, Keys[] programSpecificKeys) {
		if (HeldKey != Keys.None) {
			if (!pressed || HeldKey != key) {
				if (KeyBindingRegistry.SetKeyOwnership(this, HeldKey, false, programSpecificKeys, false)) {
					HeldKey = Keys.None;
				}
			}
		}

		if (pressed && (key != HeldKey)) {
			// Ownership is requested for VirtualKey, while HeldKey records the key argument. Every
			// caller in this file passes VirtualKey or HeldKey.
			if (KeyBindingRegistry.SetKeyOwnership(this, VirtualKey, true, programSpecificKeys, false)) {
				HeldKey = key;
			}
		}
	}

	#endregion Public methods

	#region Internal methods

	/// <summary>
	/// Copies settings only; HeldKey and the last values are left as they are. ModifierKeys is an
	/// array, so both bindings share the same instance afterwards.
	/// </summary>
	internal void CopyFrom(ControlBinding d) {
		VirtualKey = d.VirtualKey;
		Inverted = d.Inverted;
		TargetIndex = d.GetIndex();
		DestinationType = d.DestinationType;
		SubIndex = d.SubIndex;
		NegativeSaturation = d.NegativeSaturation;
		Center = d.Center;
		PositiveSaturation = d.PositiveSaturation;
		Sensitivity = d.Sensitivity;
		NegativeDeadZone = d.NegativeDeadZone;
		PositiveDeadZone = d.PositiveDeadZone;
		ModifierKeys = d.ModifierKeys;
		ScreenOffset = d.ScreenOffset;
		Tolerance = d.Tolerance;
	}
	
	/// <summary>
	/// NaN readings are ignored. The reading is shaped by ProcessAnalog and then delivered by
	/// mapping kind. Axes are added to and buttons ORed into what the stream already holds, so
	/// several bindings on one slot combine. Only the upper bound of SubIndex is checked here.
	/// </summary>
	internal void ApplyAnalogInput(ControlBase s, ControllerDevice encoderStream, float analogState) {
		if (float.IsNaN(analogState) || (SubIndex < 0 && !IsRepeatable())) {
			return;
		}
		
		bool digitalPercent;
		float analogPercent;
		
		ProcessAnalog(ref analogState, out digitalPercent, out analogPercent);
		
		switch (DestinationHelper.GetMappingAttribute(this.DestinationType).GetKind()) {
			case MappingAttribute.InputKind.TypeAnalog:
				if (this.SubIndex < encoderStream.GetAxisCount()) {
					encoderStream.GetAxes()[this.SubIndex] += analogPercent;
				}
				break;
			case MappingAttribute.InputKind.TypeDigital:
				if (this.SubIndex < encoderStream.GetButtonCount()) {
					encoderStream.GetButtons()[this.SubIndex] |= digitalPercent;
				}
				break;
			case MappingAttribute.InputKind.VirtualKey:
				UpdateKeyState(digitalPercent, VirtualKey, ModifierKeys);
				break;
		
			case MappingAttribute.InputKind.Mouse:
				// The digital result doubles as SubmitAction's automatic-mode flag.
				SendMouseEvent(s, digitalPercent, analogPercent, false);
				break;
		}
		
		LastAnalogValue = analogState;
	}

	/// <summary>
	/// Same routing as ApplyAnalogInput, for on/off readings. fromDigital is passed as true to the
	/// pointer.
	/// </summary>
	internal void ApplyDigitalInput(ControlBase s, ControllerDevice encoderStream, bool digitalState) {
		if (SubIndex < 0 && !IsRepeatable()) {
			return;
		}
		
		bool digitalPercent;
		float analogPercent;
		
		ProcessDigital(ref digitalState, out digitalPercent, out analogPercent);

		// The state has already been inverted. Released states stop here unless the destination
		// class is repeatable, so for other classes no switch case, including UpdateKeyState, sees
		// the release, and LastDigitalState keeps its old value.
		if (!digitalState && !IsRepeatable()) {
			return;
		}
		
		switch (DestinationHelper.GetMappingAttribute(this.DestinationType).GetKind()) {
			case MappingAttribute.InputKind.TypeAnalog:
				if (this.SubIndex < encoderStream.GetAxisCount()) {
					encoderStream.GetAxes()[this.SubIndex] += analogPercent;
				}
				break;
			case MappingAttribute.InputKind.TypeDigital:
				if (this.SubIndex < encoderStream.GetButtonCount()) {
					encoderStream.GetButtons()[this.SubIndex] |= digitalPercent;
				}
				break;
			case MappingAttribute.InputKind.VirtualKey:
				UpdateKeyState(digitalPercent, VirtualKey, ModifierKeys);
				break;
			case MappingAttribute.InputKind.Mouse:
				SendMouseEvent(s, digitalPercent, analogPercent, true);
				break;
		}
		
		LastDigitalState = digitalState;
	}
	
	/// <summary>
	/// Layout: an analog source splits r into thirds for raw source, axis scale and destination. A
	/// digital source splits r into halves for source and destination. Without a source, the
	/// destination gets all of r. Indicator values come from running ProcessDigital or
	/// ProcessAnalog on local copies, so outputs and stored state are untouched.
	/// </summary>
	internal void DrawMapping(Graphics g, Font font, Rectangle r, ControlBase s, bool pastOnly) {
		try {

			bool indicatorIsDown = false;
			float indicatorValue = 0;
			bool bBothIndicatorValues = false;
			bool hasSource = (s != null);
			bool sourceIsAnalog = false;
			bool lIndicatorD = false;
			float lIndicatorA = 0;

			Rectangle r1, r2, r3;
			
			if (hasSource) {
				sourceIsAnalog = (s.GetKind() == ControlBase.ControlKind.Analog);
				if (sourceIsAnalog) {
					r1 = new Rectangle(r.Left, r.Top, r.Width, r.Height / 3);
					r2 = new Rectangle(r.Left, r.Top + (r.Height / 3), r.Width, r.Height / 3);
					r3 = new Rectangle(r.Left, r.Top + (r.Height * 2 / 3), r.Width, r.Height / 3);
				} else {
					r2 = default(Rectangle);
					r1 = new Rectangle(r.Left, r.Top, r.Width, r.Height / 2);
					r3 = new Rectangle(r.Left, r.Top + (r.Height / 2), r.Width, r.Height / 2);
				}
				
				if (s.GetKind() == ControlBase.ControlKind.Digital) {
						lIndicatorD = s.IsHeld();
						bBothIndicatorValues = 	ProcessDigital(ref lIndicatorD, out indicatorIsDown, out indicatorValue);
				} else {
						lIndicatorA = s.GetRawLevel();
						bBothIndicatorValues =
						    ProcessAnalog(ref lIndicatorA, out indicatorIsDown, out indicatorValue);
				}
			} else {
				sourceIsAnalog = false;
				r1 = default(Rectangle);
				r2 = default(Rectangle);
				r3 = r;
			}

			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			g.SmoothingMode = SmoothingMode.AntiAlias;				

			if (sourceIsAnalog) {
				// analog raw indicator for analog-analog mapping
				DrawAxisScale(g, font, r2, s.GetRawLevel());
				g.DrawLine(new Pen(Color.FromArgb(255, 32,32,32)), r2.Left, r2.Bottom, r2.Right, r2.Bottom);
			}
			if (hasSource) {
				// source value indicator.
				DrawInputValue(g, font, r1, s);
				g.DrawLine(new Pen(Color.FromArgb(255, 32,32,32)), r1.Left, r1.Bottom, r1.Right, r1.Bottom);
			}

			// While the pointer is batching and pastOnly is false, the current reading is
			// re-applied with a null stream so mouse destinations keep receiving input during
			// drawing.
			if (!pastOnly && (GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Mouse)) {
				if (PointerController.IsBatching()) {
					// make sure we always get mouse destinations active.
					if (s.GetKind() == ControlBase.ControlKind.Digital) {
						this.ApplyDigitalInput(s, null, s.IsHeld());
					} else {
						this.ApplyAnalogInput(s, null, s.GetRawLevel());
					}
				}
				DrawPointValue(g, font, r3);
			} else if (bBothIndicatorValues) {
				// boolean destination
				this.DrawDigitalValue(g, font, r3, indicatorIsDown);
			} else {
				// analog state only
				this.DrawAnalogValue(g, font, r3, indicatorValue);
			}
			
		} catch {
		}
	}
	
	public void WriteToEncoder(BinaryEncoder w)
	{
		// The leading 6 is the format version. Read consumes a block of fields for each version up
		// to it, so fields must be written in exactly Read's order, and new ones appended after a
		// version bump.
		w.Write(6);
		w.Write(this.TargetIndex);
		w.WriteEnum<Keys>(this.VirtualKey);
		w.Write(this.SubIndex);
		w.Write(this.Inverted);
		w.WriteEnum<PPJoyInterface.MappingDestinationTypeEnum>(this.DestinationType);
		
		w.Write(this.NegativeSaturation);
		w.Write(this.PositiveSaturation);
		w.Write(this.NegativeDeadZone);
		w.Write(this.Sensitivity);
		w.Write(this.PositiveDeadZone);
		w.Write(this.ModifierKeys);
		w.Write(this.ScreenOffset);
		w.Write(this.Tolerance);
		w.Write(this.Center);
	}

	internal static ControlBinding Read(HexStreamReader r)
	{
		// Starts from ResetDefaults values, so any field absent from an older stream keeps its
		// default.
		ControlBinding outVal = new ControlBinding();

		// A version of 0 or less returns the defaults after reading only this number.
		int i = r.ReadInt();
		
		if (i >= 1) {
			outVal.TargetIndex = r.ReadInt();
			outVal.VirtualKey = r.ReadEnum<Keys>();
			outVal.SubIndex = r.ReadInt();
			outVal.Inverted = r.ReadBool();
			outVal.DestinationType = r.ReadEnum<PPJoyInterface.MappingDestinationTypeEnum>();
		}
		
		if (i >= 2) {
			outVal.NegativeSaturation = r.ReadFloat();
			outVal.PositiveSaturation = r.ReadFloat();
			outVal.NegativeDeadZone = r.ReadFloat();
			// Version 2 streams hold one dead zone, so it is mirrored to the positive side until
			// version 3 supplies its own. Example: a version 2 stream leaves ModifierKeys null,
			// ScreenOffset at -2, Tolerance at 0.1 and Center at 0.
			outVal.PositiveDeadZone = outVal.NegativeDeadZone;
			outVal.Sensitivity = r.ReadFloat();
		}
		
		if (i >= 3) {
			outVal.PositiveDeadZone = r.ReadFloat();
		}
		
		if (i >= 4) {
			outVal.ModifierKeys = r.ReadKeysArray();
		}
		
		if (i >= 5) {
			outVal.ScreenOffset = r.ReadInt();
			outVal.Tolerance = r.ReadFloat();
		}
		
		if (i >= 6) {
			outVal.Center = r.ReadFloat();
		}
		
		return outVal;
	}
	
	/// <summary>
	/// Each of these four predicates returns the DestinationHelper test shown in its body for the
	/// current destination type, and reads no other state.
	/// </summary>
	internal bool IsDigitalCapable() {
		return DestinationHelper.IsPositive(GetDestinationType());
	}

	internal bool IsPositiveOnly() {
		return DestinationHelper.IsWheel(GetDestinationType());
	}

	internal bool IsVertical() {
		return DestinationHelper.IsHorizontal(GetDestinationType());
	}

	internal bool IsHorizontal() {
		return DestinationHelper.IsRelative(GetDestinationType());
	}

	/// <summary>
	/// Returns Unknown when the destination type has no mapping attribute. All the class-based
	/// checks below depend on this.
	/// </summary>
	internal PPJoyInterface.MappingDestinationClassEnum GetDestinationClass() {
		MappingAttribute result = DestinationHelper.GetMappingAttribute(DestinationType);
		if (result != null) {
			return DestinationHelper.GetMappingAttribute(DestinationType).GetDestination();
		} else {
			return PPJoyInterface.MappingDestinationClassEnum.Unknown;
		}
	}
	#endregion

	#region Value access functions
	
	/// <summary>
	/// Plain accessors with no validation. Changes take effect on the next Process, Apply or Draw
	/// call.
	/// </summary>
	internal int GetIndex() { return TargetIndex; }
	internal void SetIndex(int value) { TargetIndex = value; }
	internal float GetTolerance() { return Tolerance; }
	internal void SetTolerance(float value) { Tolerance = value; }
	internal int GetScreenOffset() { return ScreenOffset; }
	internal void SetScreenOffset(int value) { ScreenOffset = value; }
	internal Keys[] GetModifierKeys() { return ModifierKeys; }
	internal void SetModifierKeys(Keys[] value) { ModifierKeys = value; }
	/// <summary>
	/// False when the destination class has no device descriptor. Repeatability lets a binding with
	/// a negative SubIndex, and released digital states, pass the early returns in the Apply
	/// methods.
	/// </summary>
	internal bool IsRepeatable() {
		DeviceDescriptor info = MappingDestinationExtensions.GetInfo(GetDestinationClass());
		return info != null && info.IsRepeatable();
	}
	internal float GetCenter() { return Center; }
	internal void SetCenter(float value) { Center = value; }
	internal float GetNegativeSaturation() { return NegativeSaturation; }
	internal void SetNegativeSaturation(float value) { NegativeSaturation = value; }
	internal float GetNegativeDeadZone() { return NegativeDeadZone; }
	internal void SetNegativeDeadZone(float value) { NegativeDeadZone = value; }
	internal float GetPositiveDeadZone() { return PositiveDeadZone; }
	internal void SetPositiveDeadZone(float value) { PositiveDeadZone = value; }
	internal float GetPositiveSaturation() { return PositiveSaturation; }
	internal void SetPositiveSaturation(float value) { PositiveSaturation = value; }
	internal float GetSensitivity() { return Sensitivity; }
	internal void SetSensitivity(float value) { Sensitivity = value; }
	internal Keys GetVirtualKey() { return VirtualKey; }
	internal void SetVirtualKey(Keys value) { VirtualKey = value; }
	internal int GetSubIndex() { return SubIndex; }
	internal void SetSubIndex(int value) { SubIndex = value; }
	internal bool GetInverted() { return Inverted; }
	internal void SetInverted(bool value) { Inverted = value; }
	internal PPJoyInterface.MappingDestinationTypeEnum GetDestinationType() { return DestinationType; }
	internal void SetDestinationType(PPJoyInterface.MappingDestinationTypeEnum value) { DestinationType = value; }
	/// <summary>
	/// False when the destination class has no device descriptor.
	/// </summary>
	internal bool IsToggleable() {
		DeviceDescriptor info = MappingDestinationExtensions.GetInfo(GetDestinationClass());
		return info != null && info.IsToggleable();
	}
	internal bool IsKeyClass() {
		return GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Key;
	}
	internal bool IsMouseClass() {
		return GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Mouse;
	}
	
	#endregion Value access functions

	#region IDisposable Members

	public void Dispose()
	{
		// Releases through UpdateKeyState with pressed false, so only its release step runs. If
		// the registry refuses, HeldKey stays set.
		if (HeldKey != Keys.None) {
			UpdateKeyState(false, HeldKey, null);
		}
	}

	#endregion
}
