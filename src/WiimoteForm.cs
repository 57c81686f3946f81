/*
 * Tool window that holds one WiimoteView, which fills the client area and stretches with the form.
 * UpdateDisplay builds the caption from the device ID and adds an extra suffix only when the
 * device is unavailable. It then hands the data and info to the view.
 */
using System.Windows.Forms;

internal sealed class WiimoteForm : Form
{
	private System.ComponentModel.IContainer components;

	private WiimoteView wiimoteView;

	internal WiimoteForm()
	{
		InitializeComponent();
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

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.wiimoteView = new WiimoteView();
		this.SuspendLayout();
		// 
		// wiimoteView
		// 
		this.wiimoteView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.wiimoteView.BackColor = System.Drawing.Color.Black;
		this.wiimoteView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.wiimoteView.Location = new System.Drawing.Point( -1, -2 );
		this.wiimoteView.Name = StringDecoder.Decode(-1375308662);
		this.wiimoteView.Size = new System.Drawing.Size( 782, 440 );
		this.wiimoteView.TabIndex = 0;
		// 
		// WiimoteForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size( 779, 436 );
		this.Controls.Add( this.wiimoteView );
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		this.Name = StringDecoder.Decode(-1375308665);
		this.Text = StringDecoder.Decode(-1375308628);
		this.ResumeLayout( false );

	}

	#endregion

	internal void UpdateDisplay(WiimoteInterop.WiimoteData data, WiimoteInterop.WiimoteDeviceInfo info)
	{
		this.Text = string.Format(StringDecoder.Decode(-1375308609), info.ID, info.Available ? string.Empty : StringDecoder.Decode(-1375308604));
		this.wiimoteView.UpdateState(data, info);
	}

	/// <summary>
	/// Its parameter list matches UpdateDisplay, so that method can be bound to it.
	/// </summary>
	internal delegate void WiimoteUpdateHandler(WiimoteInterop.WiimoteData data, WiimoteInterop.WiimoteDeviceInfo info);
}
