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
