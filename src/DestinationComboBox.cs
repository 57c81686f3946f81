using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;

public sealed class DestinationComboBox : ComboBox {

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;

	public DestinationComboBox() : base() {
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		this.DrawMode = DrawMode.OwnerDrawVariable;
	}
    
	protected override void Dispose(bool disposing) {
		if (disposing == true && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
	}
	#endregion

	public sealed class ItemDrawTextEventArgs : EventArgs {
		protected object textValue;
		protected int itemIndex;

		public ItemDrawTextEventArgs(int index, object textObject) {
			this.itemIndex = index;
			this.textValue = textObject;
		}

		public int Index {
			get { return itemIndex; }
		}

		public object TextObject {
			get { return textValue; }
			set {
				if (value == null) value = string.Empty;
				textValue = value;
			}
		}
	}

	public delegate void ItemDrawTextHandler(object sender, ItemDrawTextEventArgs e);
	public event ItemDrawTextHandler GetItemDrawText;
	protected void OnGetItemDrawText(ItemDrawTextEventArgs e) {
		if (null != GetItemDrawText) {
			GetItemDrawText(this, e);
		}
	}

	protected override void OnMeasureItem(MeasureItemEventArgs e) {
		// Determine the string to be returned
		Size s = e.Graphics.MeasureString(this.GetItemText(e.Index).ToString(), this.Font).ToSize();

		// Ensure the item is tall enough for the string.
		e.ItemHeight = Math.Max(e.ItemHeight, s.Height);

		// Ensure the item is wide enough for the string.
		e.ItemWidth = Math.Max(e.ItemWidth, s.Width);

		base.OnMeasureItem(e);
	}

	protected override void OnDrawItem(DrawItemEventArgs e) {
		// Draw the item background to the colors requested
		e.DrawBackground();

		// Only draw if there is a valid index
		if (e.Index >= 0) {
			Color c = ((e.State & DrawItemState.Disabled) == 0) ? e.ForeColor : SystemColors.GrayText;
			using (Brush b = new SolidBrush(c)) {
				e.Graphics.DrawString(this.GetItemText(e.Index).ToString(), e.Font, b, e.Bounds, StringFormat.GenericDefault);
			}
		}

		// Draw the focus rectangle for this item if it has the focus
		e.DrawFocusRectangle();

		base.OnDrawItem(e);
	}

	protected object GetItemText(int index) {
		ItemDrawTextEventArgs args = new ItemDrawTextEventArgs(index, Items[index]);
		OnGetItemDrawText(args);
		return args.TextObject;
	}
}
