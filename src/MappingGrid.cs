using System;
using System.Windows.Forms;

/// <summary>
/// The mapping table's grid: a DataGridView whose combo box cells can drop down on the first click
/// and commit their choice as soon as it is made.
/// </summary>
internal sealed class MappingGrid : DataGridView
{
	internal bool AutoCommitComboBoxes { get; set; }

	internal bool SingleClickComboBoxes { get; set; }

	protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
	{
		base.OnCurrentCellDirtyStateChanged(e);
		// Commits a combo box choice at once, so CellValueChanged comes before the cell is left.
		if (AutoCommitComboBoxes && IsCurrentCellDirty && CurrentCell is DataGridViewComboBoxCell)
		{
			CommitEdit(DataGridViewDataErrorContexts.Commit);
		}
	}

	/// <summary>
	/// Raises CellValueChanged only when a cell's value really changed, as .NET does; Mono raises it
	/// on every set, and the mapping table sets cells from its own handler.
	/// </summary>
	protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
	{
		if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
		{
			DataGridViewCell cell = this[e.ColumnIndex, e.RowIndex];
			RaisedValue raised = cell.Tag as RaisedValue;
			if (raised != null && object.Equals(raised.Value, cell.Value))
			{
				return;
			}
			cell.Tag = new RaisedValue(cell.Value);
		}
		base.OnCellValueChanged(e);
	}

	/// <summary>
	/// The value a cell last raised CellValueChanged with.
	/// </summary>
	private sealed class RaisedValue
	{
		internal readonly object Value;

		internal RaisedValue(object value)
		{
			Value = value;
		}
	}

	protected override void OnCellClick(DataGridViewCellEventArgs e)
	{
		base.OnCellClick(e);
		if (SingleClickComboBoxes && e.RowIndex >= 0 && e.ColumnIndex >= 0 && this[e.ColumnIndex, e.RowIndex] is DataGridViewComboBoxCell && !this[e.ColumnIndex, e.RowIndex].ReadOnly)
		{
			BeginEdit(false);
			ComboBox box = EditingControl as ComboBox;
			if (box != null)
			{
				box.DroppedDown = true;
			}
		}
	}
}
