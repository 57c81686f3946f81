using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public sealed class MappingGridControl : UserControl
{
	internal class PPJoyMappingException : Exception
	{
		internal PPJoyMappingException(string message) : base(message)
		{
		}
	}

	public delegate void MappingsChangedHandler(MappingGridControl sender);

	protected enum MappingColumn
	{
		Delete,
		Detect,
		Input,
		SelectOutput,
		Output,
		Joystick,
		Setup
	}

	private IContainer components;

	private MappingGrid grid;

	private DataGridViewButtonColumn deleteColumn;

	private DataGridViewButtonColumn detectColumn;

	private DataGridViewComboBoxColumn inputColumn;

	private DataGridViewButtonColumn selectColumn;

	private DataGridViewComboBoxColumn outputColumn;

	private DataGridViewComboBoxColumn joystickColumn;

	private DataGridViewButtonColumn setupColumn;

	private MappingGridControl.MappingsChangedHandler mappingsChanged;

	private MapperSettings settings;

	public event MappingGridControl.MappingsChangedHandler MappingsChanged
	{
		add
		{
			this.mappingsChanged = (MappingGridControl.MappingsChangedHandler)Delegate.Combine(this.mappingsChanged, value);
		}
		remove
		{
			this.mappingsChanged = (MappingGridControl.MappingsChangedHandler)Delegate.Remove(this.mappingsChanged, value);
		}
	}

	public MappingGridControl()
	{
		this.InitializeComponent();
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
		this.grid = new MappingGrid();
		this.deleteColumn = new DataGridViewButtonColumn();
		this.detectColumn = new DataGridViewButtonColumn();
		this.inputColumn = new DataGridViewComboBoxColumn();
		this.selectColumn = new DataGridViewButtonColumn();
		this.outputColumn = new DataGridViewComboBoxColumn();
		this.joystickColumn = new DataGridViewComboBoxColumn();
		this.setupColumn = new DataGridViewButtonColumn();
		((ISupportInitialize)this.grid).BeginInit();
		base.SuspendLayout();
		this.grid.AllowUserToResizeRows = false;
		this.grid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
		this.grid.AutoCommitComboBoxes = true;
		this.grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.grid.Columns.AddRange(new DataGridViewColumn[]
		{
			this.deleteColumn,
			this.detectColumn,
			this.inputColumn,
			this.selectColumn,
			this.outputColumn,
			this.joystickColumn,
			this.setupColumn
		});
		this.grid.Location = new Point(4, 4);
		this.grid.Margin = new Padding(4);
		this.grid.Name = "ft";
		this.grid.RowTemplate.Height = 24;
		this.grid.ShowEditingIcon = false;
		this.grid.SingleClickComboBoxes = true;
		this.grid.Size = new Size(771, 524);
		this.grid.TabIndex = 1;
		this.grid.CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
		this.grid.RowsAdded += new DataGridViewRowsAddedEventHandler(delegate(object sender, DataGridViewRowsAddedEventArgs e)
		{
			for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
			{
				this.SetButtonTexts(i);
			}
		});
		this.grid.CellClick += new DataGridViewCellEventHandler(delegate(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex != -1 && (this.grid.Rows[e.RowIndex].Tag != null || e.ColumnIndex == (int)MappingGridControl.MappingColumn.Detect))
			{
				MappingGridControl.MappingColumn column = (MappingGridControl.MappingColumn)e.ColumnIndex;
				switch (column)
				{
				case MappingGridControl.MappingColumn.Input:
				case MappingGridControl.MappingColumn.Output:
				case MappingGridControl.MappingColumn.Joystick:
					break;
				case MappingGridControl.MappingColumn.Delete:
					this.DeleteRow(e.RowIndex);
					break;
				case MappingGridControl.MappingColumn.Setup:
					this.EditMapping(e.RowIndex);
					break;
				case MappingGridControl.MappingColumn.Detect:
					this.DetectInput(e.RowIndex);
					break;
				case MappingGridControl.MappingColumn.SelectOutput:
					this.ShowMappingDialog(e.RowIndex);
					break;
				default:
					break;
				}
			}
		});
		this.grid.DataError += new DataGridViewDataErrorEventHandler(this.OnDataError);
		this.grid.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.OnRowsRemoved);
		this.deleteColumn.HeaderText = "Delete";
		this.deleteColumn.Name = "Delete";
		this.deleteColumn.Width = 45;
		this.detectColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.detectColumn.HeaderText = "Detect";
		this.detectColumn.Name = "Detect";
		this.detectColumn.Text = "...";
		this.detectColumn.Width = 45;
		this.inputColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.inputColumn.DropDownWidth = 200;
		this.inputColumn.HeaderText = "Input";
		this.inputColumn.MaxDropDownItems = 16;
		this.inputColumn.Name = "Input";
		this.inputColumn.Width = 39;
		this.selectColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.selectColumn.HeaderText = "Select";
		this.selectColumn.Name = "Select";
		this.selectColumn.Width = 43;
		this.outputColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.outputColumn.DropDownWidth = 200;
		this.outputColumn.HeaderText = "Button/Axis";
		this.outputColumn.MaxDropDownItems = 16;
		this.outputColumn.Name = "Output";
		this.outputColumn.Width = 45;
		this.joystickColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.joystickColumn.HeaderText = "Joystick";
		this.joystickColumn.Name = "Joystick";
		this.joystickColumn.Width = 72;
		this.setupColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		this.setupColumn.HeaderText = "Setup";
		this.setupColumn.Name = "Setup";
		this.setupColumn.Text = "Setup";
		this.setupColumn.Width = 41;
		base.AutoScaleMode = AutoScaleMode.Inherit;
		base.Controls.Add(this.grid);
		base.Margin = new Padding(4);
		base.Name = "Mappings";
		base.Size = new Size(779, 532);
		((ISupportInitialize)this.grid).EndInit();
		base.ResumeLayout(false);
	}

	internal MapperSettings GetMappings()
	{
		return this.settings;
	}

	internal void SetMappings(MapperSettings mappings)
	{
		this.grid.Rows.Clear();
		this.settings = mappings;
		this.PopulateItems();
		this.RefreshRows();
	}

	internal bool ValidateMappings()
	{
		for (int i = 0; i < this.grid.Rows.Count; i++)
		{
			if (!this.grid.Rows[i].IsNewRow)
			{
				ControlBinding mapping = (ControlBinding)this.grid.Rows[i].Tag;
				if (this.grid.Rows[i].Cells[2].Value == null)
				{
					this.grid.CurrentCell = this.grid.Rows[i].Cells[2];
					throw new MappingGridControl.PPJoyMappingException("No input selected");
				}
				if (this.grid.Rows[i].Cells[4].Value == null)
				{
					this.grid.CurrentCell = this.grid.Rows[i].Cells[4];
					throw new MappingGridControl.PPJoyMappingException("No output selected");
				}
				if (mapping.GetIndex() < 0 && !mapping.IsRepeatable())
				{
					this.grid.CurrentCell = this.grid.Rows[i].Cells[5];
					throw new MappingGridControl.PPJoyMappingException("No joystick selected");
				}
			}
		}
		return true;
	}

	internal void SaveMappings()
	{
		this.settings.ClearEncoder();
		for (int i = 0; i < this.grid.Rows.Count; i++)
		{
			if (this.grid.Rows[i].Cells[4].Value != null && this.grid.Rows[i].Cells[2].Value != null && this.grid.Rows[i].Cells[5].Value != null)
			{
				this.settings.GetEncoder()[(string)this.grid.Rows[i].Cells[2].Value].GetSamples().Add(new ControlBinding((ControlBinding)this.grid.Rows[i].Tag));
			}
		}
	}

	internal void RefreshRows()
	{
		try
		{
			Cursor.Current = Cursors.WaitCursor;
			ControlDrawingExtensions.SuspendDrawing(this.grid);
			this.grid.SuspendLayout();
			this.grid.Rows.Clear();
			if (this.settings != null)
			{
				foreach (KeyValuePair<string, ControlBase> current in this.settings.GetEncoder())
				{
					foreach (ControlBinding current2 in current.Value.GetSamples())
					{
						this.SetRow(current.Key, current2, this.grid.Rows.Add());
					}
				}
			}
		}
		finally
		{
			this.grid.ResumeLayout();
			ControlDrawingExtensions.ResumeDrawing(this.grid);
			Cursor.Current = Cursors.Default;
		}
	}

	protected void OnMappingsChanged()
	{
		if (this.mappingsChanged != null)
		{
			this.mappingsChanged(this);
		}
	}

	private void SetRow(string inputName, ControlBinding mapping, int rowIndex)
	{
		if (mapping.GetIndex() != -1)
		{
			this.grid.Rows[rowIndex].Cells[5].Value = (mapping.GetIndex() + 1).ToString();
		}
		this.grid.Rows[rowIndex].Cells[4].Value = this.FormatOutput(mapping);
		this.grid.Rows[rowIndex].Cells[2].Value = inputName;
		this.grid.Rows[rowIndex].Tag = new ControlBinding(mapping);
	}

	private void UpdateJoystickCell(DataGridViewRow row, ControlBinding mapping)
	{
		int count = this.GetJoystickColumn(MappingGridControl.MappingColumn.Joystick).Items.Count;
		object value = this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value;
		if (count >= 1)
		{
			if (mapping.IsRepeatable() || count == 1)
			{
				this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value = this.GetJoystickColumn(MappingGridControl.MappingColumn.Joystick).Items[0];
			}
			else if (value == null || (string)value == "Anywhere")
			{
				this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value = null;
			}
		}
		this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).ReadOnly = ((string)this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value == "Anywhere");
	}

	private void UpdateJoystickIndex(DataGridViewRow row, ControlBinding mapping)
	{
		object value = this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value;
		if (value != null && (string)value != "Anywhere")
		{
			mapping.SetIndex(int.Parse((string)this.GetRowCellAt(row, MappingGridControl.MappingColumn.Joystick).Value) - 1);
			return;
		}
		mapping.SetIndex(-1);
	}

	private ControlBinding GetRowMapping(DataGridViewRow row)
	{
		ControlBinding result;
		if (row.Tag == null)
		{
			result = new ControlBinding();
			row.Tag = result;
		}
		else
		{
			result = (ControlBinding)row.Tag;
		}
		return result;
	}

	private void UpdateInputToolTip(DataGridViewRow row)
	{
		if (this.GetRowCellAt(row, MappingGridControl.MappingColumn.Input).Value != null)
		{
			ControlBase input = this.settings.GetEncoder()[(string)this.GetRowCellAt(row, MappingGridControl.MappingColumn.Input).Value];
			this.GetRowCellAt(row, MappingGridControl.MappingColumn.Input).ToolTipText = input.GetName();
		}
	}

	private void UpdateOutput(DataGridViewRow row, ControlBinding mapping)
	{
		string text = (string)this.GetRowCellAt(row, MappingGridControl.MappingColumn.Output).Value;
		if (text != null)
		{
			this.UpdateDestinationType(row, mapping, text);
			this.UpdateSubIndex(mapping, text);
		}
	}

	private void UpdateDestinationType(DataGridViewRow row, ControlBinding mapping, string output)
	{
		PPJoyInterface.MappingDestinationClassEnum currentClass = mapping.GetDestinationClass();
		if (MappingDestinationExtensions.MatchesPrefix(PPJoyInterface.MappingDestinationClassEnum.Button, output))
		{
			if (mapping.GetDestinationType() == default(PPJoyInterface.MappingDestinationTypeEnum) || currentClass != PPJoyInterface.MappingDestinationClassEnum.Button)
			{
				mapping.SetDestinationType(PPJoyInterface.MappingDestinationTypeEnum.Digital);
			}
		}
		else if (MappingDestinationExtensions.MatchesPrefix(PPJoyInterface.MappingDestinationClassEnum.Axis, output))
		{
			if (mapping.GetDestinationType() == default(PPJoyInterface.MappingDestinationTypeEnum) || currentClass != PPJoyInterface.MappingDestinationClassEnum.Axis)
			{
				mapping.SetDestinationType(PPJoyInterface.MappingDestinationTypeEnum.Analog);
			}
		}
		else if (MappingDestinationExtensions.MatchesPrefix(PPJoyInterface.MappingDestinationClassEnum.Key, output))
		{
			if (mapping.GetDestinationType() == default(PPJoyInterface.MappingDestinationTypeEnum) || currentClass != PPJoyInterface.MappingDestinationClassEnum.Key)
			{
				mapping.SetDestinationType(PPJoyInterface.MappingDestinationTypeEnum.VirtualKey);
			}
		}
		else if (MappingDestinationExtensions.MatchesPrefix(PPJoyInterface.MappingDestinationClassEnum.Mouse, output))
		{
			mapping.SetDestinationType(DestinationHelper.GetMouseDestinationType((string)row.Cells[4].Value));
		}
	}

	private void UpdateSubIndex(ControlBinding mapping, string output)
	{
		if (mapping.GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Key)
		{
			mapping.SetVirtualKey(KeyBindingRegistry.GetKeyNameMap()[output.Split(new char[]
			{
				' '
			})[1]]);
			mapping.SetSubIndex(0);
			return;
		}
		if (mapping.GetDestinationClass() == PPJoyInterface.MappingDestinationClassEnum.Mouse)
		{
			mapping.SetSubIndex(0);
			return;
		}
		mapping.SetSubIndex(int.Parse(output.Split(new char[]
		{
			' '
		})[1]) - 1);
	}

	private string FormatOutput(ControlBinding mapping)
	{
		PPJoyInterface.MappingDestinationClassEnum destinationClass = mapping.GetDestinationClass();
		switch (destinationClass)
		{
		case PPJoyInterface.MappingDestinationClassEnum.Button:
			return MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Button, new object[]
			{
				mapping.GetSubIndex() + 1
			});
		case PPJoyInterface.MappingDestinationClassEnum.Axis:
			return MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Axis, new object[]
			{
				mapping.GetSubIndex() + 1
			});
		case PPJoyInterface.MappingDestinationClassEnum.Key:
			return MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Key, new object[]
			{
				KeyBindingRegistry.GetKeyName(mapping.GetVirtualKey())
			});
		case PPJoyInterface.MappingDestinationClassEnum.Mouse:
			return MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Mouse, new object[]
			{
				DestinationHelper.GetMouseAttribute(mapping.GetDestinationType()).GetDisplayText()
			});
		default:
			return string.Empty;
		}
	}

	private ControlBase GetInput(int rowIndex)
	{
		ControlBase result;
		if (rowIndex < 0 || rowIndex >= this.grid.Rows.Count)
		{
			result = null;
		}
		else if (string.IsNullOrEmpty((string)this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value))
		{
			result = null;
		}
		else
		{
			string key = (string)this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value;
			if (this.settings.GetEncoder().ContainsKey(key))
			{
				result = this.settings.GetEncoder()[key];
			}
			else
			{
				result = null;
			}
		}
		return result;
	}

	protected void DeleteRow(int rowIndex)
	{
		if (!this.grid.Rows[rowIndex].IsNewRow)
		{
			this.grid.Rows.RemoveAt(rowIndex);
		}
	}

	protected bool EditMapping(int rowIndex)
	{
		bool result;
		if (this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value != null && this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Output).Value != null)
		{
			using (MappingDialog dialog = new MappingDialog())
			{
				dialog.Text += string.Format(" ({0}{1} -> {2})", new object[]
				{
					this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value,
					(this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Joystick).Value == null) ? string.Empty : string.Format(" on joystick {0}", this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Joystick).Value),
					this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Output).Value
				});
				dialog.Mapping = (ControlBinding)this.grid.Rows[rowIndex].Tag;
				dialog.Input = this.GetInput(rowIndex);
				dialog.ShowAnalogSettings = (dialog.Input == null || dialog.Input.GetKind() == ControlBase.ControlKind.Analog);
				if (dialog.ShowMappingDialog() == DialogResult.OK)
				{
					this.OnMappingsChanged();
				}
			}
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	protected void DetectInput(int rowIndex)
	{
		KeyValuePair<string, ControlBase> pair = default(KeyValuePair<string, ControlBase>);
		if (this.GetMappings().GetEncoder().TryGetBest(ref pair))
		{
			if (this.grid.Rows[rowIndex].IsNewRow)
			{
				this.grid.Rows.AddCopy(rowIndex);
			}
			if ((string)this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value != pair.Key)
			{
				this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value = pair.Key;
				this.grid.CurrentCell = this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input);
				this.OnMappingsChanged();
			}
		}
	}

	protected void ShowMappingDialog(int rowIndex)
	{
		using (KeyBindingDialog dialog = new KeyBindingDialog((string)this.GetCellAt(rowIndex, MappingGridControl.MappingColumn.Input).Value, (ControlBinding)this.grid.Rows[rowIndex].Tag))
		{
			if (dialog.ShowDialog(base.ParentForm) == DialogResult.OK)
			{
				this.SetRow(dialog.InputName, dialog.Mapping, rowIndex);
				this.OnMappingsChanged();
			}
		}
	}

	protected T GetColumn<T>(MappingGridControl.MappingColumn column) where T : DataGridViewColumn
	{
		return (T)this.grid.Columns[(int)column];
	}

	protected DataGridViewComboBoxColumn GetJoystickColumn(MappingGridControl.MappingColumn column)
	{
		return this.GetColumn<DataGridViewComboBoxColumn>(column);
	}

	protected T GetCell<T>(int rowIndex, MappingGridControl.MappingColumn column) where T : DataGridViewCell
	{
		return (T)this.grid.Rows[rowIndex].Cells[(int)column];
	}

	protected DataGridViewCell GetCellAt(int rowIndex, MappingGridControl.MappingColumn column)
	{
		return this.GetCell<DataGridViewCell>(rowIndex, column);
	}

	protected DataGridViewButtonCell GetButtonCell(int rowIndex, MappingGridControl.MappingColumn column)
	{
		return this.GetCell<DataGridViewButtonCell>(rowIndex, column);
	}

	protected T GetRowCell<T>(DataGridViewRow row, MappingGridControl.MappingColumn column) where T : DataGridViewCell
	{
		return (T)row.Cells[(int)column];
	}

	protected DataGridViewCell GetRowCellAt(DataGridViewRow row, MappingGridControl.MappingColumn column)
	{
		return this.GetRowCell<DataGridViewCell>(row, column);
	}

	protected void PopulateItems()
	{
		try
		{
			this.grid.SuspendLayout();
			this.GetJoystickColumn(MappingGridControl.MappingColumn.Input).Items.Clear();
			this.GetJoystickColumn(MappingGridControl.MappingColumn.Joystick).Items.Clear();
			this.GetJoystickColumn(MappingGridControl.MappingColumn.Output).Items.Clear();
			if (this.settings != null)
			{
				foreach (KeyValuePair<string, ControlBase> current in this.settings.GetEncoder())
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Input).Items.Add(current.Key);
				}
				this.GetJoystickColumn(MappingGridControl.MappingColumn.Joystick).Items.Add("Anywhere");
				for (int i = 0; i < this.settings.Count; i++)
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Joystick).Items.Add((i + 1).ToString());
				}
				uint num = this.settings.MaxPrimaryIndex();
				uint num2 = this.settings.MaxSecondaryIndex();
				for (uint num3 = 1u; num3 <= num; num3 += 1u)
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Output).Items.Add(MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Axis, new object[]
					{
						num3
					}));
				}
				for (uint num4 = 1u; num4 <= num2; num4 += 1u)
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Output).Items.Add(MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Button, new object[]
					{
						num4
					}));
				}
				foreach (MappingAttribute current2 in DestinationHelper.GetMouseAttributes())
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Output).Items.Add(MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Mouse, new object[]
					{
						current2.GetDisplayText()
					}));
				}
				foreach (KeyValuePair<string, Keys> current3 in KeyBindingRegistry.GetKeyNameMap())
				{
					this.GetJoystickColumn(MappingGridControl.MappingColumn.Output).Items.Add(MappingDestinationExtensions.FormatMessage(PPJoyInterface.MappingDestinationClassEnum.Key, new object[]
					{
						current3.Key
					}));
				}
				this.SetButtonTexts(0);
			}
		}
		finally
		{
			this.grid.ResumeLayout();
		}
	}

	protected void SetButtonTexts(int rowIndex)
	{
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Delete).Value = "Delete";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Delete).ToolTipText = "Delete this mapping";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Detect).Value = "...";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Detect).ToolTipText = "Detect any input";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.SelectOutput).Value = "Select";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.SelectOutput).ToolTipText = "Select output from a list";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Setup).Value = "Setup";
		this.GetButtonCell(rowIndex, MappingGridControl.MappingColumn.Setup).ToolTipText = "Setup this mapping in detail";
	}

	protected void UpdateRow(int rowIndex)
	{
		DataGridViewRow dataGridViewRow = this.grid.Rows[rowIndex];
		ControlBinding mapping = this.GetRowMapping(dataGridViewRow);
		this.UpdateInputToolTip(dataGridViewRow);
		this.UpdateJoystickIndex(dataGridViewRow, mapping);
		this.UpdateOutput(dataGridViewRow, mapping);
		this.UpdateJoystickCell(dataGridViewRow, mapping);
		this.OnMappingsChanged();
	}

	protected void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
	{
		if (e.RowIndex != -1)
		{
			this.UpdateRow(e.RowIndex);
		}
	}

	protected void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
	{
		this.OnMappingsChanged();
	}

	private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
	{
		e.ThrowException = false;
	}
}
