using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WiimoteLib;
using PointF = System.Drawing.PointF;
using WiiMouseUtils.Processing;
using static WiimoteInterop;

/// <summary>
/// This base class is extended by all of the WiiMote manipulator classes.
/// </summary>
abstract internal class ControllerRenderBase
{
	#region Protected Members
	#region Protected Fields
	/// <summary>
	/// Font for body text.
	/// </summary>
	protected System.Drawing.Font BodyFont = new System.Drawing.Font(StringDecoder.Decode(-1375322665), 10.0f);

	/// <summary>
	/// Font for header text.
	/// </summary>
	protected System.Drawing.Font HeaderFont = new System.Drawing.Font(StringDecoder.Decode(-1375322665), 12.0f);

	/// <summary>
	/// Font for caption text.
	/// </summary>
	protected System.Drawing.Font CaptionFont = new System.Drawing.Font(StringDecoder.Decode(-1375322665), 8.0f);
	#endregion

	/// <summary>
	/// Default constructor.
	/// </summary>
	protected ControllerRenderBase()
	{
	}

	#region Abstract Methods
	/// <summary>
	/// Returns true if the pointer is considered off screen.
	/// </summary>
	/// <returns>Returns true if off screen, otherwise false.</returns>
	internal abstract bool IsOffScreen();

	/// <summary>
	/// Process a new state received from the Wii Remote.
	/// </summary>
	/// <param name="wiimote">The Wii Remote that sent the state.</param>
	/// <param name="state">WiiMote state data.</param>
	internal abstract void ProcessState(WiimoteHandle wiimote, WiimoteState state);
	#endregion

	#region Protected Methods
	/// <summary>
	/// Delegate for comparing points.
	/// </summary>
	/// <param name="a">A TrackedPoint</param>
	/// <param name="b">A TrackedPoint</param>
	/// <returns>Returns the difference of the group ids of b and a.</returns>
	protected int CompareBySize(TrackedPoint a, TrackedPoint b) { return b.GetGroupId() - a.GetGroupId(); }

	/// <summary>
	/// Rank the points by their distance from the average position.
	/// </summary>
	/// <param name="points">The list of TrackedPoint(s).</param>
	protected void ComputeDistancesAndSort(List<TrackedPoint> points)
	{
		// The average of all points is the reference, so every point in the list counts towards
		// it, not just the leading ones.
		PointF midpt = AveragePosition(points);

		foreach (var point in points)
		{
			// The distance is scaled into an int so the sort can compare whole numbers. For
			// example, a distance of 0.5 gives about 0.5 * 2147483647 / 2 = 536870911.
			point.SetFlags((int)((MathUtil.Distance(point.GetPosition(), midpt) * (float)Int32.MaxValue) / 2.0f));
		}

		// This compares b before a, so the list ends up in descending order with the point
		// farthest from the average first.
		points.Sort(delegate(TrackedPoint a, TrackedPoint b)
		{
			return b.GetFlags() - a.GetFlags();
		});
	}

	/// <summary>
	/// Rank the points by X.
	/// </summary>
	/// <param name="points">The list of TrackedPoint(s).</param>
	protected void SortByX(List<TrackedPoint> points)
	{
		points.Sort(delegate(TrackedPoint a, TrackedPoint b)
		{
			// The X difference is scaled by 32768 and then truncated, so points closer than
			// 1/32768 in X compare as equal. For example, 0.25 against 0.5 gives -8192, so the
			// order is ascending by X.
			var val = (int)(a.GetPosition().X * 32768f - b.GetPosition().X * 32768f);
			return val;
		});
	}

	/// <summary>
	/// Add the state entries of this controller. The base class adds none.
	/// </summary>
	/// <param name="state">The dictionary to add the entries to.</param>
	protected virtual void AddStateEntries(Dictionary<string, object> state) { }

	/// <summary>
	/// Convert the specified state date into a TrackedPoint list.
	/// </summary>
	/// <param name="state">The state object to use.</param>
	/// <returns>Returns a List(TrackedPoint) object.</returns>
	/// <remarks>
	/// This method will convert the passed state in a list of TrackedPoint objects.
	/// </remarks>
	protected static List<TrackedPoint> GetVisibleSensors(WiimoteState state)
	{
		List<TrackedPoint> retVal = new List<TrackedPoint>();

		// Only the four IR slots are checked. Slots that were not found are skipped, so the result
		// can be empty and keeps slot order rather than position order.
		for (int irIdx = 0; irIdx < 4; irIdx++)
		{
			if (state.IRState.IRSensors[irIdx].Found)
			{
				// The slot index is passed on so each point records which IR sensor produced it.
				retVal.Add(GetSensor(state, irIdx));
			}
		}

		return retVal;
	}

	/// <summary>
	/// Construct a TrackedPoint from the specified WiiMote state.
	/// </summary>
	/// <param name="state">State used to build point details.</param>
	/// <param name="irIdx">Index into the Wii's IR emitters that provided the point.</param>
	/// <returns>Returns a TrackedPoint object.</returns>
	protected static TrackedPoint GetSensor(WiimoteState state, int irIdx)
	{
		TrackedPoint point = new TrackedPoint(state.IRState.IRSensors[irIdx].Position.X,
												state.IRState.IRSensors[irIdx].Position.Y,
												state.IRState.IRSensors[irIdx].Size,
												irIdx);

		return point;
	}

	/// <summary>
	/// Return the average position for a list of TrackedPoint objects.
	/// </summary>
	/// <param name="points">List of points to process.</param>
	/// <param name="pointCnt">Number of points to average together starting from zero.</param>
	/// <returns>Returns a System.Drawing.PointF struct.</returns>
	internal static PointF AveragePositionCount(List<TrackedPoint> points, int pointCnt)
	{
		// With an empty list, or a count that ends up zero or negative, the result stays (0, 0).
		float avgX = 0, avgY = 0;

		//Make sure we got some points
		if (points.Count > 0)
		{
			//Make sure the specified count is valid
			if (pointCnt > points.Count)
			{
				pointCnt = points.Count;
			}
			else if (pointCnt == -1)
			{
				// -1 means use every point. Any other negative count skips the loop and also gives
				// (0, 0).
				pointCnt = points.Count;
			}

			//If we get a non-zero count then we continue processing
			if (pointCnt > 0)
			{
				// Only the first pointCnt entries are averaged, so the list order chosen by the
				// caller decides which points count.
				for (int ptIdx = 0; ptIdx < pointCnt; ptIdx++)
				{
					TrackedPoint pt = points[ptIdx];
					avgX += pt.GetPosition().X;
					avgY += pt.GetPosition().Y;
				}

				// For example, points (0.2, 0.4) and (0.6, 0.8) average to (0.4, 0.6).
				avgX /= pointCnt;
				avgY /= pointCnt;
			}
		}

		return new PointF(avgX, avgY);
	}

	/// <summary>
	/// Return the average position for a list of TrackedPoint objects.
	/// </summary>
	/// <param name="points">List of points to process.</param>
	/// <returns>Returns a System.Drawing.PointF struct.</returns>
	internal static PointF AveragePosition(List<TrackedPoint> points)
	{
		return AveragePositionCount(points, -1);
	}

	/// <summary>
	/// Draw a centred status message depending on the Wii Remote's state.
	/// </summary>
	/// <param name="g">System.Drawing.Graphics object to draw on.</param>
	/// <param name="clientWidth">The Width of the active form.</param>
	/// <param name="clientHeight">The Height of the active form.</param>
	/// <param name="state">WiiMote state data.</param>
	/// <param name="wiimote">The Wii Remote being drawn for.</param>
	/// <param name="axesButtonPressed">If true the AxisEnablingButton is pressed, otherwise false.</param>
	internal virtual void DrawStatusText(System.Drawing.Graphics g, int clientWidth, int clientHeight, WiimoteState state, WiimoteHandle wiimote, bool axesButtonPressed)
	{
		// The centred message is drawn only when IsReporting() is false. Otherwise nothing is drawn here.
		if (!wiimote.IsReporting())
		{
			StringFormat centerFormatter = new StringFormat();
			centerFormatter.LineAlignment = StringAlignment.Center;
			centerFormatter.Alignment = StringAlignment.Center;

			g.DrawString(StringDecoder.Decode(-1375322684), HeaderFont, System.Drawing.Brushes.White, clientWidth / 2.0f, clientHeight / 2.0f, centerFormatter);
		}
	}

	/// <summary>
	/// Update the report data for the current extension.
	/// </summary>
	/// <param name="extnType">Extension type attached to the Wii Remote.</param>
	/// <param name="notification">Report data to update.</param>
	/// <param name="filter">Device information of the report.</param>
	/// <param name="prevEnabledExtensionType">Last extension type used.</param>
	internal virtual void UpdateReport(ExtensionType extnType, ref WiimoteData notification, ref WiimoteDeviceInfo filter, ExtensionType prevEnabledExtensionType)
	{
		return;
	}

	/// <summary>
	/// Return the state as a Dictionary structure.
	/// </summary>
	/// <returns>Returns a Dictionary object.</returns>
	internal virtual Dictionary<string, object> CreateStateDictionary()
	{
		Dictionary<string, object> retVal = new Dictionary<string, object>();

		// Derived controllers add their entries through AddStateEntries, so overriding that method
		// is enough to extend the saved state.
		AddStateEntries(retVal);

		return retVal;
	}

	/// <summary>
	/// Restore the state from a dictionary. The base class restores nothing.
	/// </summary>
	/// <param name="state">The state to restore.</param>
	internal virtual void RestoreState(Dictionary<string, object> state)
	{
	}
	#endregion
	#endregion
}
