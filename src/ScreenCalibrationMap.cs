/*
 * A serializable map from screen index to QuadrilateralMapper calibration. ForScreens builds a
 * subset for the requested indexes, GetScreenIndexes filters keys by calibration state, and
 * AllValid checks entries against ScreenManager.AllScreens.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
[Serializable()]
sealed class ScreenCalibrationMap : Dictionary<int, QuadrilateralMapper>
{
	public ScreenCalibrationMap()
	{
	}
	public ScreenCalibrationMap(ScreenCalibrationMap other) : base(other)
	{
	}

	public void MakeScreens()
	{
		try
		{
			// Max throws InvalidOperationException on an empty map; the exception is caught, so an
			// empty map does nothing.
			int maxIndex = this.Keys.Max();
			ScreenManager.MakeIndex(maxIndex);
		}
		catch (InvalidOperationException)
		{
		}
	}

	public ScreenCalibrationMap ForScreens(IEnumerable<int> screenIndexes)
	{
		ScreenCalibrationMap result = new ScreenCalibrationMap();
		if (screenIndexes != null)
		{
			foreach (int index in screenIndexes)
			{
				QuadrilateralMapper mapper = default(QuadrilateralMapper);
				if (this.TryGetValue(index, out mapper))
				{
					result[index] = mapper;
				}
				else
				{
					// A missing index gets a default mapper instead of being skipped, so the
					// result holds one entry per distinct requested index.
					result[index] = default(QuadrilateralMapper);
				}
			}
		}
		return result;
	}

	public IEnumerable<int> GetScreenIndexes(bool uncalibratedOnly)
	{
		return this.Keys.Where((int index) =>
		{
			QuadrilateralMapper mapper = this[index];
			// With uncalibratedOnly false every key passes; with true, only keys whose mapper is
			// not Valid pass.
			return (!mapper.Valid || !uncalibratedOnly);
		});
	}
	public bool AllValid
	{
		get
		{
			ScreenInfo[] screens = ScreenManager.AllScreens;
			return !this.Any((KeyValuePair<int, QuadrilateralMapper> entry) =>
			{
				// An invalid entry fails the check only when its index is past the known screens
				// or that screen is Real; with two screens, an invalid entry at index 2 makes
				// AllValid false.
				return (!entry.Value.Valid && (entry.Key >= screens.Length || screens[entry.Key].Real));
			});
		}
	}
}
