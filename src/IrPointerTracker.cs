using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WiimoteLib;
using PointF = System.Drawing.PointF;

/// <summary>
/// The sketch pen's tracker: follows the IR pen's dot in the camera's view and maps it, through the
/// four-corner calibration of each screen, to a point on the screen the dot falls on.
/// </summary>
internal sealed class IrPointerTracker : ControllerRenderBase
{
	/// <summary>
	/// The calibration targets stand this far in from the screen's edges, as a fraction of its size.
	/// </summary>
	private static readonly SizeF TargetBorder = new SizeF(0.1f, 0.1f);

	private readonly object syncRoot = new object();
	private ScreenCalibrationMap mappings = new ScreenCalibrationMap();
	private float smoothing = 0.5f;
	private PointF deadZone = new PointF(0.01f, 0.01f);
	private bool clusterEnabled;
	private float clusterDistance = 0.1f;
	private int dropoutTimeout = 100;

	private bool dotVisible;
	private bool anchored;
	private PointF rawDot;
	private PointF smoothedDot;
	private DateTime lastSeen = DateTime.MinValue;
	private int selectedIndex = -1;
	private PointF smoothedPoint;

	private Queue<int> calibrationScreens;
	private int calibrationScreen;
	private PointF[] corners = new PointF[4];
	private int corner;
	private PointF cornerSum;
	private int cornerSamples;
	private TargetForm targetForm;

	internal IrPointerTracker()
	{
	}

	#region Settings
	internal void SetScreenMappings(ScreenCalibrationMap value)
	{
		lock (syncRoot)
		{
			mappings = new ScreenCalibrationMap(value);
			mappings.MakeScreens();
		}
	}

	internal ScreenCalibrationMap GetScreenMappingsSnapshot()
	{
		lock (syncRoot)
		{
			return new ScreenCalibrationMap(mappings);
		}
	}

	/// <summary>
	/// True when every selected real screen has a calibration.
	/// </summary>
	internal bool GetScreenMappingsValid()
	{
		lock (syncRoot)
		{
			return mappings.AllValid;
		}
	}

	internal int[] GetScreenIndexes()
	{
		lock (syncRoot)
		{
			return mappings.Keys.ToArray();
		}
	}

	/// <summary>
	/// Selects the screens the pen works on; screens kept keep their calibration.
	/// </summary>
	internal void SetScreenIndexes(int[] value)
	{
		lock (syncRoot)
		{
			mappings = mappings.ForScreens(value);
			mappings.MakeScreens();
		}
	}

	/// <summary>
	/// How long, in milliseconds, the pen stays tracked after its dot is lost.
	/// </summary>
	internal void SetDropoutTimeout(int value)
	{
		dropoutTimeout = value;
	}

	/// <summary>
	/// 0 follows the dot at once; towards 1 each state moves the point less of the way.
	/// </summary>
	internal float GetSmoothing()
	{
		return smoothing;
	}

	internal void SetSmoothing(float value)
	{
		smoothing = value;
	}

	/// <summary>
	/// Moves of the dot smaller than this on both axes are ignored.
	/// </summary>
	internal PointF GetDeadZone()
	{
		return deadZone;
	}

	internal void SetDeadZone(PointF value)
	{
		deadZone = value;
	}

	/// <summary>
	/// When enabled, a second dot within the cluster distance of the pen's dot is its second LED.
	/// </summary>
	internal bool GetClusterEnabled()
	{
		return clusterEnabled;
	}

	internal void SetClusterEnabled(bool value)
	{
		clusterEnabled = value;
	}

	internal float GetClusterDistance()
	{
		return clusterDistance;
	}

	internal void SetClusterDistance(float value)
	{
		clusterDistance = value;
	}
	#endregion

	#region Tracking
	internal override void ProcessState(WiimoteHandle wiimote, WiimoteState state)
	{
		List<TrackedPoint> dots = GetVisibleSensors(state);
		lock (syncRoot)
		{
			dotVisible = dots.Count > 0;
			anchored = false;
			if (!dotVisible)
			{
				return;
			}
			rawDot = dots[0].GetPosition();
			for (int i = 1; i < dots.Count && clusterEnabled; i++)
			{
				anchored |= MathUtil.Distance(dots[i].GetPosition(), rawDot) <= clusterDistance;
			}
			// A dot seen again after the drop-out time starts a new stroke where it is.
			if (!IsPointerTracked())
			{
				smoothedDot = rawDot;
			}
			else if (Math.Abs(rawDot.X - smoothedDot.X) > deadZone.X || Math.Abs(rawDot.Y - smoothedDot.Y) > deadZone.Y)
			{
				smoothedDot.X += (rawDot.X - smoothedDot.X) * (1f - smoothing);
				smoothedDot.Y += (rawDot.Y - smoothedDot.Y) * (1f - smoothing);
			}
			lastSeen = DateTime.Now;
			MapToScreen();
		}
	}

	/// <summary>
	/// Picks the calibrated screen whose quadrilateral holds the dot; a dot outside all of them
	/// goes to the edge of the screen it was last on.
	/// </summary>
	private void MapToScreen()
	{
		int fallback = -1;
		foreach (KeyValuePair<int, QuadrilateralMapper> entry in mappings)
		{
			if (!entry.Value.Valid)
			{
				continue;
			}
			PointF? point = entry.Value.MapToNormalised(smoothedDot, MappingBehavior.Disallow);
			if (point.HasValue)
			{
				smoothedPoint = point.Value;
				selectedIndex = entry.Key;
				return;
			}
			if (fallback < 0 || entry.Key == selectedIndex)
			{
				fallback = entry.Key;
			}
		}
		if (fallback >= 0)
		{
			smoothedPoint = mappings[fallback].MapToNormalised(smoothedDot, MappingBehavior.Truncate).Value;
		}
		selectedIndex = fallback;
	}

	/// <summary>
	/// True while the dot, seen within the drop-out time, maps to a calibrated screen.
	/// </summary>
	internal bool IsPointerTracked()
	{
		return selectedIndex >= 0 && (DateTime.Now - lastSeen).TotalMilliseconds <= dropoutTimeout;
	}

	/// <summary>
	/// True when the pen's second LED is lit next to its first.
	/// </summary>
	internal bool IsAnchored()
	{
		return anchored;
	}

	internal int GetSelectedIndex()
	{
		return selectedIndex;
	}

	/// <summary>
	/// The pen's point, 0..1 on each axis of the selected screen.
	/// </summary>
	internal PointF GetSmoothedPoint()
	{
		return smoothedPoint;
	}

	internal override bool IsOffScreen()
	{
		return !IsPointerTracked();
	}
	#endregion

	#region Calibration
	/// <summary>
	/// Starts calibrating every selected screen, or with full false only those not calibrated
	/// yet. Returns false when there is no screen to calibrate.
	/// </summary>
	internal bool StartCalibration(bool full)
	{
		lock (syncRoot)
		{
			ScreenInfo[] screens = ScreenManager.AllScreens;
			List<int> indexes = mappings.GetScreenIndexes(!full).Where(index => index < screens.Length && screens[index].Real).ToList();
			if (indexes.Count == 0)
			{
				return false;
			}
			calibrationScreens = new Queue<int>(indexes);
			NextCalibrationScreen();
			return true;
		}
	}

	internal bool IsCalibrating()
	{
		return calibrationScreens != null;
	}

	/// <summary>
	/// True once a screen has a calibration, so the pen can drive the pointer.
	/// </summary>
	internal bool IsReadyToCalibrate()
	{
		lock (syncRoot)
		{
			return mappings.Values.Any(mapper => mapper.Valid);
		}
	}

	/// <summary>
	/// Called for each state while calibrating: the pen held on the target is averaged, and
	/// lifting it takes that corner and shows the next target.
	/// </summary>
	internal void AdvanceCalibrationPoint()
	{
		lock (syncRoot)
		{
			if (!IsCalibrating())
			{
				return;
			}
			if (dotVisible)
			{
				cornerSum = new PointF(cornerSum.X + rawDot.X, cornerSum.Y + rawDot.Y);
				cornerSamples++;
				return;
			}
			if (cornerSamples == 0)
			{
				return;
			}
			corners[corner] = new PointF(cornerSum.X / cornerSamples, cornerSum.Y / cornerSamples);
			corner++;
			cornerSum = PointF.Empty;
			cornerSamples = 0;
			if (corner < 4)
			{
				ShowTarget();
				return;
			}
			mappings[calibrationScreen] = new QuadrilateralMapper(corners[0], corners[1], corners[2], corners[3], TargetBorder);
			NextCalibrationScreen();
		}
	}

	internal void CancelActiveCalibration()
	{
		lock (syncRoot)
		{
			calibrationScreens = null;
			CloseTarget();
		}
	}

	private void NextCalibrationScreen()
	{
		corner = 0;
		cornerSum = PointF.Empty;
		cornerSamples = 0;
		if (calibrationScreens.Count == 0)
		{
			calibrationScreens = null;
			CloseTarget();
			return;
		}
		calibrationScreen = calibrationScreens.Dequeue();
		ShowTarget();
	}

	/// <summary>
	/// Shows the target of the current corner (top left, top right, bottom right, bottom left) on
	/// the screen being calibrated.
	/// </summary>
	private void ShowTarget()
	{
		if (targetForm == null || targetForm.IsDisposed)
		{
			targetForm = new TargetForm(this);
		}
		targetForm.Bounds = ScreenGeometry.GetScreenBounds(calibrationScreen);
		targetForm.Target = new PointF(corner == 1 || corner == 2 ? 1f - TargetBorder.Width : TargetBorder.Width,
			corner >= 2 ? 1f - TargetBorder.Height : TargetBorder.Height);
		targetForm.Show();
		targetForm.Invalidate();
	}

	private void CloseTarget()
	{
		if (targetForm != null)
		{
			targetForm.Close();
			targetForm = null;
		}
	}

	/// <summary>
	/// A full-screen window with the calibration target; Escape cancels the calibration.
	/// </summary>
	private sealed class TargetForm : Form
	{
		internal PointF Target;
		private readonly IrPointerTracker tracker;

		internal TargetForm(IrPointerTracker tracker)
		{
			this.tracker = tracker;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.Black;
			ShowInTaskbar = false;
			TopMost = true;
			DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			float x = Target.X * ClientSize.Width, y = Target.Y * ClientSize.Height;
			using (Pen pen = new Pen(Color.White, 2f))
			{
				e.Graphics.DrawLine(pen, x - 20, y, x + 20, y);
				e.Graphics.DrawLine(pen, x, y - 20, x, y + 20);
				e.Graphics.DrawEllipse(pen, x - 10, y - 10, 20, 20);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				tracker.CancelActiveCalibration();
			}
			base.OnKeyDown(e);
		}
	}
	#endregion

	/// <summary>
	/// Draws the calibrated screens and the pen's dot as the camera sees them.
	/// </summary>
	internal override void DrawStatusText(Graphics g, int width, int height, WiimoteState state, WiimoteHandle wiimote, bool axesButtonPressed)
	{
		RectangleF view = new RectangleF(0, 0, width, height);
		lock (syncRoot)
		{
			foreach (QuadrilateralMapper mapper in mappings.Values.Where(mapper => mapper.Valid))
			{
				g.DrawPolygon(Pens.Gray, mapper.QuadrilateralPoints(view));
			}
			if (dotVisible)
			{
				g.FillEllipse(anchored ? Brushes.Red : Brushes.Green, rawDot.X * width - 4, rawDot.Y * height - 4, 8, 8);
			}
		}
		base.DrawStatusText(g, width, height, state, wiimote, axesButtonPressed);
	}
}
