/*
 * Base dialog for editing a WiiMouseBaseController's settings. SetController attaches a controller
 * and snapshots its serialized settings into savedState, which Cancel and OK later restore;
 * subclasses fill in the attach, detach, refresh and apply hooks. An enabled test button marks
 * unapplied changes, and with auto-apply checked, UpdateButtons applies them at once through
 * TryApply. The canApply flag is cleared while settings are applied or reloaded, so any TryApply
 * reached meanwhile skips ApplyChanges.
 */
using System;
using System.Windows.Forms;

using WiiMouseUtils;

#pragma warning disable CS1591

internal class ControllerDialog : Form
{
	protected string savedState;
	protected WiiMouseBaseController currentController;
	private System.ComponentModel.IContainer components;
	protected Button cancelButton;
	protected Button applyButton;
	protected Button testButton;
	protected Button okButton;
	protected Button resetDefaultsButton;
	protected MenuStrip menuStrip;
	private ToolStripMenuItem fileMenuItem;
	private ToolStripMenuItem exportMenuItem;
	private ToolStripMenuItem importMenuItem;
	private ToolStripMenuItem optionsMenuItem;
	private ToolStripMenuItem autoApplyMenuItem;
	public Panel pnlControls;
	private HelpTopicProvider helpProvider;
	protected bool canApply = true;

	/// <summary>
	/// When the main form is visible and not minimized, the dialog centers on it and stays off the
	/// taskbar. Otherwise it takes the main form's icon, gets a taskbar button and centers on
	/// screen. With no main form, the designer settings stand.
	/// </summary>
	internal ControllerDialog()
	{
		this.InitializeComponent();
		if (Program.MainForm != null)
		{
			if (Program.MainForm.WindowState != FormWindowState.Minimized && Program.MainForm.Visible)
			{
				this.ShowInTaskbar = false;
				base.StartPosition = FormStartPosition.CenterParent;
				return;
			}
			base.Icon = Program.MainForm.Icon;
			this.ShowInTaskbar = true;
			base.StartPosition = FormStartPosition.CenterScreen;
		}
	}

	protected override void OnShown(EventArgs e)
	{
		this.UpdateButtons(false);
		base.OnShown(e);
	}

	/// <summary>
	/// Also returns true when canApply is false and nothing ran; returns false only when
	/// ApplyChanges throws, and that exception is swallowed.
	/// </summary>
	protected virtual bool TryApply()
	{
		try
		{
			if (this.canApply)
			{
				this.ApplyChanges();
			}
			return true;
		}
		catch
		{
		}
		return false;
	}

	protected virtual void ApplyChanges()
	{
		this.UpdateButtons(false);
	}

	protected virtual void RefreshState()
	{
		this.UpdateButtons(false);
	}

	/// <summary>
	/// With auto-apply on, a change leaves the test button enabled only if applying it failed.
	/// </summary>
	protected void UpdateButtons(bool changed)
	{
		if (changed && this.autoApplyMenuItem.Checked)
		{
			this.testButton.Enabled = !this.TryApply();
			return;
		}
		this.testButton.Enabled = changed;
	}

	protected virtual void DetachController(WiiMouseBaseController controller)
	{
	}

	protected virtual void AttachController(WiiMouseBaseController controller)
	{
	}

	internal WiiMouseBaseController GetController()
	{
		return this.currentController;
	}

	/// <summary>
	/// The old controller is detached before the swap, and the snapshot is taken after attaching
	/// and before RefreshState. Passing the current controller again does nothing.
	/// </summary>
	internal void SetController(WiiMouseBaseController controller)
	{
		if (this.currentController != controller)
		{
			if (this.currentController != null)
			{
				this.DetachController(this.currentController);
			}
			this.currentController = controller;
			if (this.currentController != null)
			{
				this.AttachController(this.currentController);
				this.savedState = this.currentController.SerializeSettings();
				this.RefreshState();
			}
		}
	}

	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		if (!e.Cancel)
		{
			this.SetController(null);
		}
		base.OnClosing(e);
	}

	protected void OnApplyClicked(object sender, EventArgs e)
	{
		try
		{
			this.canApply = false;
			try
			{
				this.ApplyChanges();
			}
			finally
			{
				this.canApply = true;
			}
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message + StringDecoder.Decode(-1375329581), StringDecoder.Decode(-1375329534), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	protected void OnCancelClicked(object sender, EventArgs e)
	{
		this.canApply = false;
		try
		{
			this.currentController.DeserializeSettings(this.savedState);
			this.RefreshState();
		}
		finally
		{
			this.canApply = true;
		}
	}

	/// <summary>
	/// Reloads the controller from the text GetSettingsText returns, only after a Yes answer.
	/// </summary>
	protected void OnResetDefaultsClicked(object sender, EventArgs e)
	{
		if (MessageBox.Show(StringDecoder.Decode(-1375329514), StringDecoder.Decode(-1375329418), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
		{
			this.canApply = false;
			try
			{
				this.currentController.DeserializeSettings(this.currentController.GetSettingsText());
				this.RefreshState();
			}
			finally
			{
				this.canApply = true;
			}
		}
	}

	/// <summary>
	/// Pending changes must be applied before exporting; declining, or a failed apply, cancels the
	/// export.
	/// </summary>
	protected void OnSaveClicked(object sender, EventArgs e)
	{
		if (this.testButton.Enabled)
		{
			if (MessageBox.Show(StringDecoder.Decode(-1375329386), StringDecoder.Decode(-1375330268), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				this.ApplyChanges();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + StringDecoder.Decode(-1375329581), StringDecoder.Decode(-1375329534), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
		}
		this.GetController().ExportSettingsFile();
	}

	protected void OnAutoApplyChanged(object sender, EventArgs e)
	{
		if (this.autoApplyMenuItem.Checked)
		{
			this.TryApply();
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

	/// <summary>
	/// The OK handler restores savedState and closes; it re-enables canApply only when that throws,
	/// then rethrows. The apply button applies and closes, but on failure it stays open and shows a
	/// message.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.applyButton = new Button();
		this.testButton = new Button();
		this.pnlControls = new Panel();
		this.resetDefaultsButton = new Button();
		this.menuStrip = new MenuStrip();
		this.fileMenuItem = new ToolStripMenuItem();
		this.exportMenuItem = new ToolStripMenuItem();
		this.importMenuItem = new ToolStripMenuItem();
		this.optionsMenuItem = new ToolStripMenuItem();
		this.autoApplyMenuItem = new ToolStripMenuItem();
		this.helpProvider = new HelpTopicProvider(this.components);
		this.menuStrip.SuspendLayout();
		base.SuspendLayout();
		this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.okButton.Location = new System.Drawing.Point(346, 324);
		this.okButton.Name = StringDecoder.Decode(-1375330214);
		this.okButton.Size = new System.Drawing.Size(75, 23);
		this.okButton.TabIndex = 1;
		this.okButton.Text = StringDecoder.Decode(-1375330198);
		this.helpProvider.SetTopicName(this.okButton, StringDecoder.Decode(-1375330184));
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += delegate(object sender, EventArgs e)
		{
			this.canApply = false;
			try
			{
				this.currentController.DeserializeSettings(this.savedState);
				base.Close();
			}
			catch
			{
				this.canApply = true;
				throw;
			}
		};
		this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.cancelButton.Location = new System.Drawing.Point(184, 324);
		this.cancelButton.Name = StringDecoder.Decode(-1375330143);
		this.cancelButton.Size = new System.Drawing.Size(75, 23);
		this.cancelButton.TabIndex = 2;
		this.cancelButton.Text = StringDecoder.Decode(-1375330127);
		this.helpProvider.SetTopicName(this.cancelButton, StringDecoder.Decode(-1375330184));
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCancelClicked;
		this.applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.applyButton.Location = new System.Drawing.Point(12, 324);
		this.applyButton.Name = StringDecoder.Decode(-1375330097);
		this.applyButton.Size = new System.Drawing.Size(75, 23);
		this.applyButton.TabIndex = 3;
		this.applyButton.Text = StringDecoder.Decode(-1375330085);
		this.helpProvider.SetTopicName(this.applyButton, StringDecoder.Decode(-1375330184));
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += delegate(object sender, EventArgs e)
		{
			try
			{
				this.canApply = false;
				try
				{
					this.ApplyChanges();
					base.Close();
				}
				finally
				{
					this.canApply = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + StringDecoder.Decode(-1375329581), StringDecoder.Decode(-1375329534), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		};
		this.testButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.testButton.Location = new System.Drawing.Point(93, 324);
		this.testButton.Name = StringDecoder.Decode(-1375330091);
		this.testButton.Size = new System.Drawing.Size(75, 23);
		this.testButton.TabIndex = 4;
		this.testButton.Text = StringDecoder.Decode(-1375330076);
		this.helpProvider.SetTopicName(this.testButton, StringDecoder.Decode(-1375330184));
		this.testButton.UseVisualStyleBackColor = true;
		this.testButton.Click += this.OnApplyClicked;
		this.pnlControls.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.pnlControls.Location = new System.Drawing.Point(10, 27);
		this.pnlControls.Name = StringDecoder.Decode(-1375330063);
		this.pnlControls.Size = new System.Drawing.Size(411, 285);
		this.pnlControls.TabIndex = 5;
		this.helpProvider.SetTopicName(this.pnlControls, null);
		this.resetDefaultsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.resetDefaultsButton.Location = new System.Drawing.Point(265, 324);
		this.resetDefaultsButton.Name = StringDecoder.Decode(-1375330045);
		this.resetDefaultsButton.Size = new System.Drawing.Size(75, 23);
		this.resetDefaultsButton.TabIndex = 2;
		this.resetDefaultsButton.Text = StringDecoder.Decode(-1375330027);
		this.helpProvider.SetTopicName(this.resetDefaultsButton, StringDecoder.Decode(-1375330184));
		this.resetDefaultsButton.UseVisualStyleBackColor = true;
		this.resetDefaultsButton.Click += this.OnResetDefaultsClicked;
		this.menuStrip.Items.AddRange(new ToolStripItem[]
		{
			this.fileMenuItem,
			this.optionsMenuItem
		});
		this.menuStrip.Location = new System.Drawing.Point(0, 0);
		this.menuStrip.Name = StringDecoder.Decode(-1375330011);
		this.menuStrip.Size = new System.Drawing.Size(433, 24);
		this.menuStrip.TabIndex = 6;
		this.menuStrip.Text = StringDecoder.Decode(-1375329998);
		this.helpProvider.SetTopicName(this.menuStrip, null);
		this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[]
		{
			this.exportMenuItem,
			this.importMenuItem
		});
		this.fileMenuItem.Name = StringDecoder.Decode(-1375329984);
		this.fileMenuItem.Size = new System.Drawing.Size(37, 20);
		this.fileMenuItem.Text = StringDecoder.Decode(-1375329951);
		this.exportMenuItem.Name = StringDecoder.Decode(-1375329923);
		this.exportMenuItem.ShortcutKeys = Keys.E | Keys.Control;
		this.exportMenuItem.Size = new System.Drawing.Size(192, 22);
		this.exportMenuItem.Text = StringDecoder.Decode(-1375329913);
		this.exportMenuItem.Click += this.OnSaveClicked;
		this.importMenuItem.Name = StringDecoder.Decode(-1375329875);
		this.importMenuItem.ShortcutKeys = Keys.I | Keys.Control;
		this.importMenuItem.Size = new System.Drawing.Size(192, 22);
		this.importMenuItem.Text = StringDecoder.Decode(-1375329865);
		this.importMenuItem.Click += delegate(object sender, EventArgs e)
		{
			if (this.GetController().ImportSettingsFile())
			{
				this.RefreshState();
			}
		};
		this.optionsMenuItem.DropDownItems.AddRange(new ToolStripItem[]
		{
			this.autoApplyMenuItem
		});
		this.optionsMenuItem.Name = StringDecoder.Decode(-1375329827);
		this.optionsMenuItem.Size = new System.Drawing.Size(61, 20);
		this.optionsMenuItem.Text = StringDecoder.Decode(-1375329824);
		this.autoApplyMenuItem.CheckOnClick = true;
		this.autoApplyMenuItem.Name = StringDecoder.Decode(-1375329793);
		this.autoApplyMenuItem.Size = new System.Drawing.Size(152, 22);
		this.autoApplyMenuItem.Text = StringDecoder.Decode(-1375328764);
		this.autoApplyMenuItem.Click += this.OnAutoApplyChanged;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(433, 359);
		base.Controls.Add(this.pnlControls);
		base.Controls.Add(this.testButton);
		base.Controls.Add(this.applyButton);
		base.Controls.Add(this.resetDefaultsButton);
		base.Controls.Add(this.cancelButton);
		base.Controls.Add(this.okButton);
		base.Controls.Add(this.menuStrip);
		base.FormBorderStyle = FormBorderStyle.FixedDialog;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = StringDecoder.Decode(-1375328747);
		base.ShowInTaskbar = false;
		base.StartPosition = FormStartPosition.CenterParent;
		this.Text = StringDecoder.Decode(-1375328691);
		this.helpProvider.SetTopicName(this, StringDecoder.Decode(-1375328747));
		this.menuStrip.ResumeLayout(false);
		this.menuStrip.PerformLayout();
		base.ResumeLayout(false);
		base.PerformLayout();
	}
}
