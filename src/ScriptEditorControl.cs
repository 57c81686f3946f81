/*
 * Hosts a script editor with an outline tree of insertable snippets, a status bar that shows the
 * caret position, and tabs for compiler errors, an activity log and an immediate pane. Callers
 * fill the panes through ShowErrors, AddOutlineEntry and AddTraceEntry. Double-clicking an error
 * or activating a log entry moves the caret in the main editor, and double-clicking a snippet
 * inserts its code into whichever editor last had focus. Pressing Enter in the immediate pane
 * raises Immediate with that line and the main editor's text, then writes the returned result
 * below the line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.CodeDom.Compiler;

public sealed class ScriptEditorControl : UserControl
{
	private ImmediateHandler ExecuteImmediateEvent;
	/// <summary>
	/// Together with lastMousePos, this lets MouseMove skip events in which neither the hovered
	/// node nor the point changed.
	/// </summary>
	private TreeNode tvwMouseOverNode;
	/// <summary>
	/// Whichever of the two editors last received focus; it is null until one of them does.
	/// </summary>
	private HighlightingTextBox lastFocused;
	private IContainer components;
	private SplitContainer splitContainer1;
	private HighlightingTextBox edtOutput;
	private TabControl tabControl1;
	private TabPage tabErrors;
	private TreeView tvwErrList;
	private ListBox lstCompilerErrors;
	private ToolTip ttiErrorList;
	private TabPage tabActivityLog;
	private ListView lsvActivityLog;
	private ColumnHeader colActivity;
	private ColumnHeader colTime;
	private ColumnHeader colLocation;
	private ColumnHeader colDetails;
	private StatusStrip statusStrip1;
	private ToolStripStatusLabel lblStatus;
	private SplitContainer splitContainer2;
	private TabPage tabImmediate;
	private HighlightingTextBox edtLog;
	/// <summary>
	/// Starts at (-1,-1) so that the first mouse move always counts as a change.
	/// </summary>
	private Point lastMousePos = new Point(-1, -1);

	public ScriptEditorControl()
	{
		InitializeComponent();
	}

	public event ImmediateHandler Immediate
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { ExecuteImmediateEvent += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { ExecuteImmediateEvent -= value; }
	}

	protected void RaiseImmediate(EvaluationArgs e)
	{
		if (ExecuteImmediateEvent != null)
			ExecuteImmediateEvent(this, e);
	}

	internal string GetRichText()
	{
		return edtOutput.Rtf;
	}

	internal void SortOutline()
	{
		tvwErrList.Sort();
	}

	/// <summary>
	/// Groups entries under a top-level node keyed and labelled by s, creating that node on first
	/// use; each child keeps the snippet in Tag and shows its Text.
	/// </summary>
	internal void AddOutlineEntry(string s, CodeSnippet err)
	{
		int ndx = tvwErrList.Nodes.IndexOfKey(s);
		if (ndx == -1) ndx = tvwErrList.Nodes.Add(s, s).Index;

		TreeNode node = new TreeNode();
		node.Tag = err;
		node.Text = err.ToString();

		tvwErrList.Nodes[ndx].Nodes.Add(node);
	}

	internal void FitTraceColumns()
	{
		this.lsvActivityLog.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
	}

	internal HighlightingTextBox GetActiveEditor()
	{
		if (lastFocused != null)
			return lastFocused;
		return edtOutput;
	}

	/// <summary>
	/// Fills four columns: activity, timestamp, a location taken from the first stack frame, and
	/// the exception's type, message and target site.
	/// </summary>
	internal void AddTraceEntry(ErrorRecord entry)
	{
		ListViewItem lvi = new ListViewItem();
		lvi.Text = entry.Activity;
		lvi.Tag = entry;

		lvi.SubItems.Add(entry.DateTime.ToString());

		int line, column;
		entry.GetSourceLocation(out line, out column);
		lvi.SubItems.Add(string.Format("\n{0}, {1}\n\n", line, column));

		lvi.SubItems.Add(string.Format("({0})\r\nMessage: {1}\r\nSite: {2}",
			entry.Exception.GetType().Name,
			entry.Exception.Message,
			entry.Exception.TargetSite.ToString()));

		lsvActivityLog.Items.Add(lvi);
	}

	/// <summary>
	/// Replaces the whole list; each wrapper keeps its CompilerError so that a double-click can go
	/// to its line and column.
	/// </summary>
	internal void ShowErrors(List<CompilerError> errors)
	{
		lstCompilerErrors.Items.Clear();

		foreach (CompilerError error in errors)
		{
			lstCompilerErrors.Items.Add(new CompilerErrorFormatter(error));
		}
	}

	private void tvwErrList_DoubleClick(object sender, EventArgs e)
	{
		TreeNode node = tvwErrList.SelectedNode;
		// Only leaf nodes with a snippet tag react; group nodes have children and are ignored.
		if (node != null && node.Nodes.Count == 0 && node.Tag is CodeSnippet)
		{
			CodeSnippet err = (CodeSnippet)node.Tag;

			if (err != null)
			{
				HighlightingTextBox editor = GetActiveEditor();
				// Replaces the current selection, or inserts at the caret, in the editor that last
				// had focus.
				editor.SelectedText = err.Code;
				editor.Focus();
			}
		}
	}

	private void lstCompilerErrors_DoubleClick(object sender, EventArgs e)
	{
		CompilerErrorFormatter error = (CompilerErrorFormatter)lstCompilerErrors.SelectedItem;
		if (error != null)
		{
			// Goto receives positions one lower than the error's line and column, matching the +1
			// the status bar adds to GetInsertionPoint's values.
			edtOutput.Goto(error.Error.Line - 1, error.Error.Column - 1);
			edtOutput.Focus();
		}
	}

	private void tvwErrList_MouseMove(object sender, MouseEventArgs e)
	{
		TreeNode node = tvwErrList.GetNodeAt(e.Location);
		if (node != tvwMouseOverNode || lastMousePos != e.Location)
		{
			tvwMouseOverNode = node;
			lastMousePos = e.Location;

			if (node != null && node.Nodes.Count == 0 && node.Tag is CodeSnippet)
			{
				CodeSnippet err = (CodeSnippet)node.Tag;

				Point tar = this.PointToClient(CursorHelper2.GetCursorPosition());
				// The tooltip is placed 2 pixels right of the cursor and below it by the cursor's
				// height, and it is given int.MaxValue milliseconds so it stays until hidden.
				ttiErrorList.Show(err.FullInfo, this, new Point(tar.X + 2, tar.Y + 2 + CursorHelper.GetCursorHeight(Cursor.Current)), int.MaxValue);
			}
			else
			{
				ttiErrorList.Hide(this);
			}
		}
	}

	private void edtOutput_SelectionChanged(object sender, EventArgs e)
	{
		int ndx, line, column;

		edtOutput.GetInsertionPoint(out line, out column, out ndx);

		lblStatus.Text = string.Format("Line: {0}, Column: {1}, Character: {2}", (line + 1), (column + 1), (ndx + 1));
	}

	private void edtOutput_Enter(object sender, EventArgs e)
	{
		lastFocused = edtOutput;
	}

	private void edtLog_Enter(object sender, EventArgs e)
	{
		lastFocused = edtLog;
	}

	private void tvwErrList_MouseLeave(object sender, EventArgs e)
	{
		ttiErrorList.Hide(this);
	}

	private void lsvActivityLog_ItemActivate(object sender, EventArgs e)
	{
		if (lsvActivityLog.SelectedItems.Count > 0)
		{
			ErrorRecord entry = (ErrorRecord)lsvActivityLog.SelectedItems[0].Tag;

			int line, column;
			entry.GetSourceLocation(out line, out column);
			edtOutput.Goto(line - 1, column - 1);
			edtOutput.Focus();
		}
	}

	private void edtLog_KeyDown(object sender, KeyEventArgs e)
	{
		// Only plain Enter is handled; Ctrl+Enter and Shift+Enter are left to the editor.
		if (e.KeyCode == Keys.Enter && !e.Control && !e.Shift)
		{
			string lineText;
			int selLength;
			// With no selection, the caret's whole line is evaluated; otherwise the selected text
			// is evaluated and the selection collapses to its end.
			if (edtLog.SelectionLength == 0)
			{
				lineText = edtLog.GetSelectionStartLineText();
			}
			else
			{
				lineText = edtLog.SelectedText;
				selLength = edtLog.SelectionLength;
				edtLog.SelectionLength = 0;
				edtLog.SelectionStart += selLength;
			}

			// The key press is swallowed so the editor adds no newline of its own; instead the
			// break goes at the end of the line, even when the caret is mid-line.
			e.Handled = true;
			e.SuppressKeyPress = true;
			edtLog.SelectionStart = edtLog.GetSelectionStartLineEndCharIndex();
			edtLog.SelectedText = "\r\n";

			EvaluationArgs immArgs = new EvaluationArgs(lineText, edtOutput.Text);
			// Handlers fill immArgs.Result during the call, and it is inserted on the new line
			// followed by another line break.
			RaiseImmediate(immArgs);

			edtLog.SelectedText = immArgs.Result + "\r\n";
		}
	}

	public SyntaxHighlighter2 SyntaxHighlighter
	{
		get { return edtOutput.SyntaxHighlighter; }
		// Both editors get the same highlighter, but the getter reads only the main editor's.
		set { edtOutput.SyntaxHighlighter = value; edtLog.SyntaxHighlighter = value; }
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public string Code
	{
		get { return edtOutput.Text; }
		set { edtOutput.Text = value; }
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// splitContainer1 is split top and bottom: the top holds splitContainer2 (editor on the left,
	/// outline tree on the right) above the status strip, and the bottom holds the three tabs.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new Container();
		this.splitContainer1 = new SplitContainer();
		this.splitContainer2 = new SplitContainer();
		this.edtOutput = new HighlightingTextBox();
		this.tvwErrList = new TreeView();
		this.statusStrip1 = new StatusStrip();
		this.lblStatus = new ToolStripStatusLabel();
		this.tabControl1 = new TabControl();
		this.tabErrors = new TabPage();
		this.lstCompilerErrors = new ListBox();
		this.tabActivityLog = new TabPage();
		this.lsvActivityLog = new ListView();
		this.colActivity = new ColumnHeader();
		this.colTime = new ColumnHeader();
		this.colLocation = new ColumnHeader();
		this.colDetails = new ColumnHeader();
		this.tabImmediate = new TabPage();
		this.edtLog = new HighlightingTextBox();
		this.ttiErrorList = new ToolTip(this.components);
		this.splitContainer1.Panel1.SuspendLayout();
		this.splitContainer1.Panel2.SuspendLayout();
		this.splitContainer1.SuspendLayout();
		this.splitContainer2.Panel1.SuspendLayout();
		this.splitContainer2.Panel2.SuspendLayout();
		this.splitContainer2.SuspendLayout();
		this.statusStrip1.SuspendLayout();
		this.tabControl1.SuspendLayout();
		this.tabErrors.SuspendLayout();
		this.tabActivityLog.SuspendLayout();
		this.tabImmediate.SuspendLayout();
		this.SuspendLayout();
		// 
		// splitContainer1
		// 
		this.splitContainer1.Dock = DockStyle.Fill;
		this.splitContainer1.Location = new Point(0, 0);
		this.splitContainer1.Name = StringDecoder.Decode(-1375323198);
		this.splitContainer1.Orientation = Orientation.Horizontal;
		this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
		this.splitContainer1.Panel1.Controls.Add(this.statusStrip1);
		this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
		this.splitContainer1.Size = new Size(529, 423);
		this.splitContainer1.SplitterDistance = 306;
		this.splitContainer1.TabIndex = 1;
		// 
		// splitContainer2
		// 
		this.splitContainer2.Dock = DockStyle.Fill;
		this.splitContainer2.Location = new Point(0, 0);
		this.splitContainer2.Name = StringDecoder.Decode(-1375315001);
		this.splitContainer2.Panel1.Controls.Add(this.edtOutput);
		this.splitContainer2.Panel2.Controls.Add(this.tvwErrList);
		this.splitContainer2.Size = new Size(529, 284);
		this.splitContainer2.SplitterDistance = 393;
		this.splitContainer2.TabIndex = 2;
		// 
		// edtOutput
		// 
		this.edtOutput.Dock = DockStyle.Fill;
		this.edtOutput.Font = new Font(StringDecoder.Decode(-1375314988), 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.edtOutput.Location = new Point(0, 0);
		this.edtOutput.MaxUndoSteps = 1024;
		this.edtOutput.Name = StringDecoder.Decode(-1375314970);
		this.edtOutput.ScrollPos = new Point(0, 0);
		this.edtOutput.SetTextClearsUndo = true;
		this.edtOutput.Size = new Size(393, 284);
		this.edtOutput.SyntaxHighlighter = null;
		this.edtOutput.TabIndex = 0;
		this.edtOutput.Text = string.Empty;
		this.edtOutput.WordWrap = false;
		this.edtOutput.SelectionChanged += new EventHandler(this.edtOutput_SelectionChanged);
		this.edtOutput.Enter += new EventHandler(this.edtOutput_Enter);
		// 
		// tvwErrList
		// 
		this.tvwErrList.Dock = DockStyle.Fill;
		this.tvwErrList.Location = new Point(0, 0);
		this.tvwErrList.Name = StringDecoder.Decode(-1375314957);
		this.tvwErrList.Size = new Size(132, 284);
		this.tvwErrList.TabIndex = 0;
		this.tvwErrList.DoubleClick += new EventHandler(this.tvwErrList_DoubleClick);
		this.tvwErrList.MouseMove += new MouseEventHandler(this.tvwErrList_MouseMove);
		this.tvwErrList.MouseLeave += new EventHandler(this.tvwErrList_MouseLeave);
		// 
		// statusStrip1
		// 
		this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.lblStatus });
		this.statusStrip1.Location = new Point(0, 284);
		this.statusStrip1.Name = StringDecoder.Decode(-1375315963);
		this.statusStrip1.Size = new Size(529, 22);
		this.statusStrip1.TabIndex = 1;
		this.statusStrip1.Text = StringDecoder.Decode(-1375315950);
		// 
		// lblStatus
		// 
		this.lblStatus.Name = StringDecoder.Decode(-1375331788);
		this.lblStatus.Size = new Size(0, 17);
		// 
		// tabControl1
		// 
		this.tabControl1.Controls.Add(this.tabErrors);
		this.tabControl1.Controls.Add(this.tabActivityLog);
		this.tabControl1.Controls.Add(this.tabImmediate);
		this.tabControl1.Dock = DockStyle.Fill;
		this.tabControl1.Location = new Point(0, 0);
		this.tabControl1.Name = StringDecoder.Decode(-1375315935);
		this.tabControl1.SelectedIndex = 0;
		this.tabControl1.Size = new Size(529, 113);
		this.tabControl1.TabIndex = 5;
		// 
		// tabErrors
		// 
		this.tabErrors.Controls.Add(this.lstCompilerErrors);
		this.tabErrors.Location = new Point(4, 22);
		this.tabErrors.Name = StringDecoder.Decode(-1375315906);
		this.tabErrors.Padding = new Padding(3);
		this.tabErrors.Size = new Size(521, 87);
		this.tabErrors.TabIndex = 0;
		this.tabErrors.Text = StringDecoder.Decode(-1375315900);
		this.tabErrors.UseVisualStyleBackColor = true;
		// 
		// lstCompilerErrors
		// 
		this.lstCompilerErrors.Dock = DockStyle.Fill;
		this.lstCompilerErrors.Font = new Font(StringDecoder.Decode(-1375314988), 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.lstCompilerErrors.FormattingEnabled = true;
		this.lstCompilerErrors.HorizontalScrollbar = true;
		this.lstCompilerErrors.IntegralHeight = false;
		this.lstCompilerErrors.ItemHeight = 16;
		this.lstCompilerErrors.Location = new Point(3, 3);
		this.lstCompilerErrors.Name = StringDecoder.Decode(-1375315862);
		this.lstCompilerErrors.Size = new Size(515, 81);
		this.lstCompilerErrors.TabIndex = 0;
		this.lstCompilerErrors.DoubleClick += new EventHandler(this.lstCompilerErrors_DoubleClick);
		// 
		// tabActivityLog
		// 
		this.tabActivityLog.Controls.Add(this.lsvActivityLog);
		this.tabActivityLog.Location = new Point(4, 22);
		this.tabActivityLog.Name = StringDecoder.Decode(-1375315855);
		this.tabActivityLog.Padding = new Padding(3);
		this.tabActivityLog.Size = new Size(521, 87);
		this.tabActivityLog.TabIndex = 4;
		this.tabActivityLog.Text = StringDecoder.Decode(-1375315833);
		this.tabActivityLog.UseVisualStyleBackColor = true;
		// 
		// lsvActivityLog
		// 
		this.lsvActivityLog.Columns.AddRange(new ColumnHeader[] { this.colActivity, this.colTime, this.colLocation, this.colDetails });
		this.lsvActivityLog.Dock = DockStyle.Fill;
		this.lsvActivityLog.FullRowSelect = true;
		this.lsvActivityLog.HideSelection = false;
		this.lsvActivityLog.LabelWrap = false;
		this.lsvActivityLog.Location = new Point(3, 3);
		this.lsvActivityLog.MultiSelect = false;
		this.lsvActivityLog.Name = StringDecoder.Decode(-1375315808);
		this.lsvActivityLog.Size = new Size(515, 81);
		this.lsvActivityLog.TabIndex = 0;
		this.lsvActivityLog.UseCompatibleStateImageBehavior = false;
		this.lsvActivityLog.View = View.Details;
		this.lsvActivityLog.ItemActivate += new EventHandler(this.lsvActivityLog_ItemActivate);
		// 
		// colActivity
		// 
		this.colActivity.Text = StringDecoder.Decode(-1375315766);
		// 
		// colTime
		// 
		this.colTime.Text = StringDecoder.Decode(-1375315751);
		this.colTime.Width = 143;
		// 
		// colLocation
		// 
		this.colLocation.Text = StringDecoder.Decode(-1375315735);
		this.colLocation.Width = 70;
		// 
		// colDetails
		// 
		this.colDetails.Text = StringDecoder.Decode(-1375315720);
		this.colDetails.Width = 238;
		// 
		// tabImmediate
		// 
		this.tabImmediate.Controls.Add(this.edtLog);
		this.tabImmediate.Location = new Point(4, 22);
		this.tabImmediate.Name = StringDecoder.Decode(-1375315724);
		this.tabImmediate.Padding = new Padding(3);
		this.tabImmediate.Size = new Size(521, 87);
		this.tabImmediate.TabIndex = 5;
		this.tabImmediate.Text = StringDecoder.Decode(-1375311803);
		this.tabImmediate.UseVisualStyleBackColor = true;
		// 
		// edtLog
		// 
		this.edtLog.Dock = DockStyle.Fill;
		this.edtLog.Font = new Font(StringDecoder.Decode(-1375314988), 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.edtLog.Location = new Point(3, 3);
		this.edtLog.MaxUndoSteps = 1024;
		this.edtLog.Name = StringDecoder.Decode(-1375315706);
		this.edtLog.ScrollPos = new Point(0, 0);
		this.edtLog.SetTextClearsUndo = true;
		this.edtLog.Size = new Size(515, 81);
		this.edtLog.SyntaxHighlighter = null;
		this.edtLog.TabIndex = 1;
		this.edtLog.Text = string.Empty;
		this.edtLog.WordWrap = false;
		this.edtLog.KeyDown += new KeyEventHandler(this.edtLog_KeyDown);
		this.edtLog.Enter += new EventHandler(this.edtLog_Enter);
		// 
		// ttiErrorList
		// 
		this.ttiErrorList.AutomaticDelay = 9999999;
		this.ttiErrorList.AutoPopDelay = 9999999;
		this.ttiErrorList.InitialDelay = 9999999;
		this.ttiErrorList.ReshowDelay = 9999999;
		// 
		// ScriptEditorControl
		// 
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.splitContainer1);
		this.Name = StringDecoder.Decode(-1375315672);
		this.Size = new Size(529, 423);
		this.splitContainer1.Panel1.ResumeLayout(false);
		this.splitContainer1.Panel1.PerformLayout();
		this.splitContainer1.Panel2.ResumeLayout(false);
		this.splitContainer1.ResumeLayout(false);
		this.splitContainer2.Panel1.ResumeLayout(false);
		this.splitContainer2.Panel2.ResumeLayout(false);
		this.splitContainer2.ResumeLayout(false);
		this.statusStrip1.ResumeLayout(false);
		this.statusStrip1.PerformLayout();
		this.tabControl1.ResumeLayout(false);
		this.tabErrors.ResumeLayout(false);
		this.tabActivityLog.ResumeLayout(false);
		this.tabImmediate.ResumeLayout(false);
		this.ResumeLayout(false);
	}

	internal sealed class ErrorRecord
	{
		protected string activity;
		protected DateTime timestamp;
		protected System.Diagnostics.StackTrace stack;
		protected Exception exception;

		public ErrorRecord(string activity, DateTime timestamp, System.Diagnostics.StackTrace stack, Exception exception)
		{
			this.activity = activity;
			this.timestamp = timestamp;
			this.stack = stack;
			this.exception = exception;
		}

		/// <summary>
		/// The location comes from the first frame of the trace; with no frames it is 1, 1, so
		/// callers that subtract one get 0, 0, while Line and Column report 0 in that case.
		/// </summary>
		public void GetSourceLocation(out int line, out int column)
		{
			if (stack.FrameCount > 0)
			{
				System.Diagnostics.StackFrame f = stack.GetFrame(0);
				line = f.GetFileLineNumber();
				column = f.GetFileColumnNumber();
			}
			else
			{
				line = 1; column = 1;
			}
		}

		public string Activity { get { return activity; } }
		public DateTime DateTime { get { return timestamp; } }
		public System.Diagnostics.StackTrace Stack { get { return stack; } }
		public Exception Exception { get { return exception; } }
		public int Line { get { if (stack.FrameCount > 0) return stack.GetFrame(0).GetFileLineNumber(); else return 0; } }
		public int Column { get { if (stack.FrameCount > 0) return stack.GetFrame(0).GetFileColumnNumber(); else return 0; } }
	}

	/// <summary>
	/// Outline entry: Code is the text that gets inserted, Text labels the tree node, and FullInfo
	/// fills the tooltip.
	/// </summary>
	internal sealed class CodeSnippet
	{
		protected string code;
		protected string text;
		protected string info;

		public CodeSnippet(string code, string text, string info)
		{
			this.code = code;
			this.text = text;
			this.info = info;
		}

		public override string ToString()
		{
			return Text;
		}

		public string Code { get { return code; } }
		public string Text { get { return text; } }
		public string Info { get { return info; } }
		/// <summary>
		/// Info, then a blank line, then the code between dashed rules.
		/// </summary>
		public string FullInfo { get { return string.Format("{0}\n\n----\n{1}\n-----", info, code); } }
	}
}
