using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.ComponentModel;

/// <summary>
/// A <see cref="UserControl"/> designed to create a script debug window.
/// </summary>
public sealed class DebugOutputPanel : UserControl
{
	#region Instance variables.

	private System.ComponentModel.IContainer components;
	private LineAwareRichTextBox area;
	private Timer timer;
	private ContextMenuStrip contextMenu;
	private ToolStripMenuItem clearToolStripMenuItem;
	private ToolStripMenuItem copyToolStripMenuItem;
	private ToolStripSeparator toolStripSeparator2;
	private ToolStripMenuItem autoscrollToolStripMenuItem;
	#endregion Instance variables.

	#region Constructors.

	/// <summary>
	/// Create a new instance of the script debug window.
	/// </summary>
	public DebugOutputPanel()
	{
		InitializeComponent();
	}

	#endregion Constructors.

	#region Windows Form methods.

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.area = new LineAwareRichTextBox();
		this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
		this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		this.autoscrollToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
		this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		this.timer = new System.Windows.Forms.Timer(this.components);
		this.contextMenu.SuspendLayout();
		this.SuspendLayout();
		// 
		// area
		// 
		this.area.BackColor = System.Drawing.SystemColors.Window;
		this.area.ContextMenuStrip = this.contextMenu;
		this.area.Dock = System.Windows.Forms.DockStyle.Fill;
		this.area.HideSelection = false;
		this.area.Location = new System.Drawing.Point(0, 0);
		this.area.Name = "area";
		this.area.ReadOnly = true;
		this.area.ScrollPos = new System.Drawing.Point(0, 0);
		this.area.Size = new System.Drawing.Size(507, 413);
		this.area.TabIndex = 0;
		this.area.Text = "";
		this.area.WordWrap = false;
		// 
		// contextMenu
		// 
		this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.clearToolStripMenuItem,
        this.autoscrollToolStripMenuItem,
        this.toolStripSeparator2,
        this.copyToolStripMenuItem});
		this.contextMenu.Name = "contextMenu";
		this.contextMenu.Size = new System.Drawing.Size(137, 76);
		// 
		// clearToolStripMenuItem
		// 
		this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
		this.clearToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
		this.clearToolStripMenuItem.Text = "Clear";
		this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
		// 
		// autoscrollToolStripMenuItem
		// 
		this.autoscrollToolStripMenuItem.Checked = true;
		this.autoscrollToolStripMenuItem.CheckOnClick = true;
		this.autoscrollToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
		this.autoscrollToolStripMenuItem.Name = "autoscrollToolStripMenuItem";
		this.autoscrollToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
		this.autoscrollToolStripMenuItem.Text = "Autoscroll";
		// 
		// toolStripSeparator2
		// 
		this.toolStripSeparator2.Name = "toolStripSeparator2";
		this.toolStripSeparator2.Size = new System.Drawing.Size(133, 6);
		// 
		// copyToolStripMenuItem
		// 
		this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
		this.copyToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
		this.copyToolStripMenuItem.Text = "Copy";
		this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
		// 
		// timer
		// 
		this.timer.Enabled = true;
		this.timer.Interval = 250;
		this.timer.Tick += new System.EventHandler(this.timer_Tick);
		// 
		// ScriptWindow
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.area);
		this.Name = "ScriptWindow";
		this.Size = new System.Drawing.Size(507, 413);
		this.contextMenu.ResumeLayout(false);
		this.ResumeLayout(false);

	}

	#endregion Windows Form methods.

	#region Event Handlers.

	/// <summary>
	/// Processes pending script debug messages.
	/// </summary>
	/// <param name="sender">Timer object.</param>
	/// <param name="e">Not used.</param>
	private void timer_Tick(object sender, EventArgs e)
	{
		// Runs every 250 ms on the UI thread, so appending to the text box needs no cross-thread
		// call.
		string text = ScriptDebug.Debug.TakeContents();
		// Skips the update entirely on an empty batch so an idle script causes no repaint or
		// scroll.
		if (text.Length > 0)
		{
			// Bracketing the append and scroll in one formatting update keeps the box from
			// redrawing at each step.
			area.BeginFormattingUpdate();
			area.AppendText(text);
			// Scrolls only while Autoscroll is checked, letting the user read earlier output while
			// new text keeps arriving.
			if (autoscrollToolStripMenuItem.Checked)
				area.ScrollToEnd(true);
			area.EndFormattingUpdate();
		}
	}

	/// <summary>
	/// Clears the debug window.
	/// </summary>
	/// <param name="sender">The "Clear" menu button.</param>
	/// <param name="e">Not used.</param>
	private void clearToolStripMenuItem_Click(object sender, EventArgs e)
	{
		area.Clear();
	}

	/// <summary>
	/// Copies all selected text to the clipboard.
	/// </summary>
	/// <param name="sender">The "Copy" menu button.</param>
	/// <param name="e">Not used.</param>
	private void copyToolStripMenuItem_Click(object sender, EventArgs e)
	{
		// Copies only the current selection; with nothing selected the clipboard is left as it
		// was.
		area.Copy();
	}

	#endregion Event Handlers.
}
