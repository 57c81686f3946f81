/*
 * Shows the screens reported by ScreenManager as a checkbox list, where each item's Name is the
 * screen's zero-based index, and reads or writes the checked set through Screens as an int array.
 * While the control has a handle it listens to ScreenManager.Changed and rebuilds the list,
 * keeping the indices that were checked before. A suppression flag stops the rebuild's own check
 * changes from raising ScreensChanged.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public sealed class ScreenListView : ListView
{
	protected bool suppressItemEvents;

	private System.EventHandler screensChanged;

	private System.ComponentModel.IContainer components;

	public ScreenListView()
	{
		InitializeComponent();
		if (!IsDesignMode())
			RefreshScreens();
	}

	public event System.EventHandler ScreensChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.screensChanged += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.screensChanged -= value;
		}
	}

	private void HandleScreenChanged(object obj, System.EventArgs e)
	{
		// Invoke runs the reload synchronously on the thread that owns the control's handle, so
		// the item list is only changed from that thread.
		if (!IsDesignMode())
			this.Invoke(new System.Action(ReloadScreens));
	}

	protected void RaiseScreensChanged(System.EventArgs e)
	{
		if (this.screensChanged != null)
			this.screensChanged(this, e);
	}

	protected override void OnHandleCreated(System.EventArgs e)
	{
		base.OnHandleCreated(e);
		// Subscribing here and unsubscribing in OnHandleDestroyed means the handler, which calls
		// Invoke, only runs while a handle exists.
		ScreenManager.Changed += this.HandleScreenChanged;
	}

	protected override void OnHandleDestroyed(System.EventArgs e)
	{
		ScreenManager.Changed -= this.HandleScreenChanged;
		base.OnHandleDestroyed(e);
	}

	private void ReloadScreens()
	{
		this.suppressItemEvents = true;
		try
		{
			// The checked indices are read before RefreshScreens clears the items and are
			// reapplied afterwards. An index whose screen is gone matches no item and is dropped.
			int[] screens = this.Screens;
			if (!this.IsDesignMode())
				this.RefreshScreens();
			this.Screens = screens;
		}
		finally
		{
			this.suppressItemEvents = false;
		}
	}

	protected override void OnItemChecked(System.Windows.Forms.ItemCheckedEventArgs e)
	{
		// While suppressed, base.OnItemChecked is skipped too, so ItemChecked handlers also miss
		// changes made by the rebuild.
		if (!this.suppressItemEvents)
		{
			RaiseScreensChanged(new System.EventArgs());
			base.OnItemChecked(e);
		}
	}

	protected bool IsDesignMode()
	{
		return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
	}

	protected void RefreshScreens()
	{
		this.BeginUpdate();
		// The handler is removed during the rebuild and re-added in finally only if a handle
		// exists. Before that, OnHandleCreated does the subscribing, and the -= before += keeps it
		// to a single subscription.
		ScreenManager.Changed -= this.HandleScreenChanged;
		try
		{
			this.CheckBoxes = true;
			this.View = System.Windows.Forms.View.List;
			this.Items.Clear();
			ScreenInfo[] allScreens = ScreenManager.AllScreens;
			// For example, the third screen gets Name "2", which Screens parses back, while its
			// label shows 3.
			for (int i = 0; i < allScreens.Length; i++)
				this.Items.Add(i.ToString(), string.Format(StringDecoder.Decode(-1375337078), i + 1, allScreens[i].Primary ? StringDecoder.Decode(-1375337071) : string.Empty, allScreens[i].Real ? string.Empty : StringDecoder.Decode(-1375337054)), -1);
		}
		finally
		{
			this.EndUpdate();
			if (this.IsHandleCreated)
				ScreenManager.Changed += this.HandleScreenChanged;
		}
	}

	public int[] Screens
	{
		get
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			foreach (System.Windows.Forms.ListViewItem item in this.Items)
			{
				if (item.Checked)
					arrayList.Add(int.Parse(item.Name));
			}
			return (int[])arrayList.ToArray(typeof(int));
		}
		set
		{
			if (!this.DesignMode)
			{
				// Duplicate values collapse in the set, and a null array throws from the HashSet
				// constructor. Nothing happens when the DesignMode property is set.
				System.Collections.Generic.HashSet<int> hashSet = new System.Collections.Generic.HashSet<int>(value);
				int[] array = value;
				for (int i = 0; i < array.Length; i++)
					ScreenManager.MakeIndex(array[i]);
				foreach (System.Windows.Forms.ListViewItem item in this.Items)
					item.Checked = hashSet.Contains(int.Parse(item.Name));
			}
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
			this.components.Dispose();
		base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
	}

	#endregion
}
