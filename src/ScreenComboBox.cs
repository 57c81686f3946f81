/*
 * Shows a fixed "All monitors" entry, then "Automatic", then one "Monitor n" entry per screen from
 * ScreenManager.AllScreens. The Screen property translates the selected entry to a screen number
 * by subtracting 2, so -2 is all monitors, -1 automatic and 0 upward a monitor. While the control
 * has a handle it listens to ScreenManager.Changed and rebuilds the list, restoring the selection
 * with change events held back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

public sealed class ScreenComboBox : ComboBox
{
	/// <summary>
	/// While true, the selection-change overrides below swallow SelectedIndexChanged and
	/// SelectedValueChanged.
	/// </summary>
	protected bool suppressEvents;

	private IContainer components;

	public ScreenComboBox()
	{
		this.InitializeComponent();
		if (!this.IsDesignMode())
		{
			this.RebuildItems();
		}
	}

	private void OnScreensChanged(object sender, EventArgs e)
	{
		if (!this.IsDesignMode())
		{
			// Invoke runs the rebuild on the control's own thread, since the handler may be raised
			// from another one.
			base.Invoke(new Action(delegate
			{
				this.suppressEvents = true;
				try
				{
					int selectedIndex = base.SelectedIndex;
					this.RebuildItems();
					// A previous selection that still exists is restored silently; one that
					// vanished (say entry 4 when only 3 remain) falls back to entry 0 with events
					// re-enabled first.
					if (selectedIndex < base.Items.Count)
					{
						base.SelectedIndex = selectedIndex;
					}
					else if (selectedIndex != 0)
					{
						this.suppressEvents = false;
						if (base.Items.Count > 0)
						{
							base.SelectedIndex = 0;
						}
					}
				}
				finally
				{
					this.suppressEvents = false;
				}
			}));
		}
	}

	protected bool IsDesignMode()
	{
		return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
	}

	protected void RebuildItems()
	{
		base.BeginUpdate();
		// Unsubscribing first prevents duplicate handlers, because the handler is added back only
		// once a handle exists.
		ScreenManager.Changed -= new EventHandler(this.OnScreensChanged);
		try
		{
			base.DropDownStyle = ComboBoxStyle.DropDownList;
			base.Items.Clear();
			base.Items.Add("All monitors");
			base.Items.Add("Automatic");
			this.AddMissingScreens();
			base.SelectedIndex = 0;
		}
		finally
		{
			base.EndUpdate();
			if (base.IsHandleCreated)
			{
				ScreenManager.Changed += new EventHandler(this.OnScreensChanged);
			}
		}
	}

	private void AddMissingScreens()
	{
		base.BeginUpdate();
		try
		{
			if (base.Items.Count >= 2)
			{
				ScreenInfo[] allScreens = ScreenManager.AllScreens;
				// Entry i + 2 holds screen i, so starting at Count - 2 skips listed screens: with
				// 3 entries, screens from index 1 on are appended.
				for (int i = base.Items.Count - 2; i < allScreens.Length; i++)
				{
					this.AddScreen(allScreens[i], i);
				}
			}
		}
		finally
		{
			base.EndUpdate();
		}
	}

	private void AddScreen(ScreenInfo screen, int index)
	{
		base.Items.Add(ScreenComboBox.FormatScreenName(screen, index));
	}

	private static string FormatScreenName(ScreenInfo screen, int index)
	{
		return string.Format("Monitor {0} {1}", index + 1, screen.Real ? string.Empty : "(non-existant)");
	}

	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);
		ScreenManager.Changed += new EventHandler(this.OnScreensChanged);
	}

	protected override void OnHandleDestroyed(EventArgs e)
	{
		ScreenManager.Changed -= new EventHandler(this.OnScreensChanged);
		base.OnHandleDestroyed(e);
	}

	protected override void OnSelectedValueChanged(EventArgs e)
	{
		if (!this.suppressEvents)
		{
			base.OnSelectedValueChanged(e);
		}
	}

	protected override void OnSelectedIndexChanged(EventArgs e)
	{
		if (!this.suppressEvents)
		{
			base.OnSelectedIndexChanged(e);
		}
	}

	public int Screen
	{
		get
		{
			int result;
			// With nothing selected, -2 is reported and entry 0 is selected as a side effect.
			if (base.SelectedIndex == -1)
			{
				if (base.Items.Count > 0)
				{
					base.SelectedIndex = 0;
				}
				result = -2;
			}
			else
			{
				result = base.SelectedIndex - 2;
			}
			return result;
		}
		set
		{
			if (!base.DesignMode)
			{
				// Any value from -2 up gets entry value + 2, e.g. 1 gives ScreenManager.Count 2
				// and entry 3; values below -2 select entry 0.
				if (value + 2 >= 0)
				{
					ScreenManager.Count = value + 1;
					this.AddMissingScreens();
					if (value + 2 >= 0 && value + 2 < base.Items.Count)
					{
						base.SelectedIndex = value + 2;
					}
				}
				else if (base.Items.Count > 0)
				{
					base.SelectedIndex = 0;
				}
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new Container();
	}
}
