/*
 * Dialog that hosts a ScriptEditorControl with OK, Cancel and Compile buttons. Before showing it,
 * callers fill the editor's outline through RegisterMembers or AddTemplate and its trace list
 * through AddRuleSet; OnShown then sorts and sizes them. OK and Compile hand the current code to
 * Compile subscribers, show the errors they return and take back any rewritten code. The editor's
 * Immediate requests are passed on unchanged to the form's own Immediate subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using PPJoyInterface;

using WiiMouseUtils;

#pragma warning disable CS1591

public sealed class CodeEditorForm : Form
{
  private CompileRequestHandler compileHandler;
	private ImmediateHandler immediateHandler;

	private System.ComponentModel.IContainer components;
	private TableLayoutPanel tableLayoutPanel;
	private ScriptEditorControl editor;
	private Button compileButton;
	private Panel buttonPanel;
	private Button cancelButton;
	private Button okButton;

  /// <summary>
  /// The explicit accessors keep subscribers in a private delegate field, which OnCompile invokes.
  /// </summary>
  public event CompileRequestHandler Compile
  {
    add
    {
    	this.compileHandler = (CompileRequestHandler)Delegate.Combine(this.compileHandler, value);
    }
    remove
    {
    	this.compileHandler = (CompileRequestHandler)Delegate.Remove(this.compileHandler, value);
    }
  }

	public event ImmediateHandler Immediate
	{
    add
    {
      this.immediateHandler = (ImmediateHandler)Delegate.Combine(this.immediateHandler, value);
    }
    remove
    {
    	this.immediateHandler = (ImmediateHandler)Delegate.Remove(this.immediateHandler, value);
    }
	}

	public CodeEditorForm()
	{
    this.InitializeComponent();
	}

	protected void OnCompile(CompileResultEventArgs e)
	{
		if (this.compileHandler != null)
		{
	  	this.compileHandler(this, e);
		}
	}

	protected void OnImmediate(EvaluationArgs e)
	{
		if (this.immediateHandler != null)
		{
			this.immediateHandler(this, e);
		}
	}

	/// <summary>
	/// All three buttons route here, and the sender check keeps Cancel from compiling. The editor
	/// text is replaced only when a handler changed result.Code, so a compile that changes nothing
	/// leaves the editor's text alone.
	/// </summary>
	private void OnCompileClicked(object sender, EventArgs e)
	{
		if (this.compileHandler != null && sender != this.cancelButton)
		{
			string code = this.Code;
			CompileResultEventArgs result = new CompileResultEventArgs(code);
	  	this.OnCompile(result);
	  	this.editor.ShowErrors(result.Errors);
	  	if (!code.Equals(result.Code))
			{
				this.Code = result.Code;
			}
		}
	}

	private void OnEditorImmediate(object sender, EvaluationArgs e)
	{
		this.OnImmediate(e);
	}

	protected override void OnShown(EventArgs e)
	{
		this.editor.SortOutline();
		this.editor.FitTraceColumns();
		base.OnShown(e);
	}

	internal void RegisterMembers(Type type, string prefix, bool includeStatic, bool includeInstance, bool includeInherited, TemplateProviderBase methodTemplates, ICodeTemplateProvider propertyTemplates)
	{
		// Reflection needs Instance or Static to match anything, so with both includes false no
		// members come back. Example: includeStatic and includeInherited alone give Public |
		// FlattenHierarchy | Static.
		MemberInfo[] array = type.FindMembers(MemberTypes.Method | MemberTypes.Property, BindingFlags.Public | (includeInstance ? BindingFlags.Instance : BindingFlags.Default) | (includeInherited ? BindingFlags.FlattenHierarchy : BindingFlags.DeclaredOnly) | (includeStatic ? BindingFlags.Static : BindingFlags.Default), null, null);
		for (int i = 0; i < array.Length; i++)
		{
			MemberInfo memberInfo = array[i];
			string text = null;
			ScriptEditorControl.CodeSnippet snippet = null;
			switch (memberInfo.MemberType)
			{
			case MemberTypes.Property:
				snippet = propertyTemplates.GetCodeTemplate((PropertyInfo)memberInfo, prefix, out text);
				break;
			case MemberTypes.Method:
				snippet = methodTemplates.GetCodeTemplate((MethodInfo)memberInfo, prefix, out text);
				break;
			}
			// A template needs both a display name and a snippet, so members the providers return
			// nothing for are skipped.
			if (text != null && snippet != null)
			{
				this.AddTemplate(text, snippet);
			}
		}
	}

	internal void AddRuleSet(ScriptEditorControl.ErrorRecord record)
	{
		this.editor.AddTraceEntry(record);
	}

	internal void AddTemplate(string name, ScriptEditorControl.CodeSnippet snippet)
	{
		this.editor.AddOutlineEntry(name, snippet);
	}

	public SyntaxHighlighter2 SyntaxHighlighter
	{
		get
		{
			return this.editor.SyntaxHighlighter;
		}
		set
		{
			this.editor.SyntaxHighlighter = value;
		}
	}

	[Localizable(true), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public string Code
	{
		get
		{
			return this.editor.Code;
		}
		set
		{
			this.editor.Code = value;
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
	/// Two-row table: the editor gets the percent-sized row that takes the spare height, and the
	/// auto-sized button panel sits below it.
	/// </summary>
	private void InitializeComponent()
	{
		this.tableLayoutPanel = new TableLayoutPanel();
		this.editor = new ScriptEditorControl();
		this.buttonPanel = new Panel();
		this.cancelButton = new Button();
		this.okButton = new Button();
		this.compileButton = new Button();
		this.tableLayoutPanel.SuspendLayout();
		this.buttonPanel.SuspendLayout();
		base.SuspendLayout();
		this.tableLayoutPanel.ColumnCount = 1;
		this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		this.tableLayoutPanel.Controls.Add(this.editor, 0, 0);
		this.tableLayoutPanel.Controls.Add(this.buttonPanel, 0, 1);
		this.tableLayoutPanel.Dock = DockStyle.Fill;
		this.tableLayoutPanel.Location = new Point(0, 0);
		this.tableLayoutPanel.Name = StringDecoder.Decode(-1375306095);
		this.tableLayoutPanel.RowCount = 2;
		this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		this.tableLayoutPanel.RowStyles.Add(new RowStyle());
		this.tableLayoutPanel.Size = new Size(922, 666);
		this.tableLayoutPanel.TabIndex = 3;
		this.editor.Code = string.Empty;
		this.editor.Dock = DockStyle.Fill;
		this.editor.Font = new Font(StringDecoder.Decode(-1375327109), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.editor.Location = new Point(3, 3);
		this.editor.Name = StringDecoder.Decode(-1375306065);
		this.editor.Size = new Size(916, 627);
		this.editor.SyntaxHighlighter = null;
		this.editor.TabIndex = 3;
		this.editor.Immediate += this.OnEditorImmediate;
		this.buttonPanel.AutoSize = true;
		this.buttonPanel.Controls.Add(this.cancelButton);
		this.buttonPanel.Controls.Add(this.okButton);
		this.buttonPanel.Controls.Add(this.compileButton);
		this.buttonPanel.Dock = DockStyle.Fill;
		this.buttonPanel.Location = new Point(3, 636);
		this.buttonPanel.Name = StringDecoder.Decode(-1375306052);
		this.buttonPanel.Size = new Size(916, 27);
		this.buttonPanel.TabIndex = 5;
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(81, 0);
		this.cancelButton.Name = StringDecoder.Decode(-1375330214);
		this.cancelButton.Size = new Size(75, 24);
		this.cancelButton.TabIndex = 4;
		this.cancelButton.Text = StringDecoder.Decode(-1375325512);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCompileClicked;
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(0, 0);
		this.okButton.Name = StringDecoder.Decode(-1375330097);
		this.okButton.Size = new Size(75, 24);
		this.okButton.TabIndex = 4;
		this.okButton.Text = StringDecoder.Decode(-1375325515);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += this.OnCompileClicked;
		this.compileButton.Location = new Point(162, 0);
		this.compileButton.Name = StringDecoder.Decode(-1375306039);
		this.compileButton.Size = new Size(75, 24);
		this.compileButton.TabIndex = 4;
		this.compileButton.Text = StringDecoder.Decode(-1375306022);
		this.compileButton.UseVisualStyleBackColor = true;
		this.compileButton.Click += this.OnCompileClicked;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = SystemColors.Control;
		base.ClientSize = new Size(922, 666);
		base.Controls.Add(this.tableLayoutPanel);
		this.Font = new Font(StringDecoder.Decode(-1375327109), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.ForeColor = SystemColors.WindowText;
		this.Margin = new Padding(0);
		this.MinimumSize = new Size(500, 500);
		base.Name = StringDecoder.Decode(-1375306008);
		base.StartPosition = FormStartPosition.CenterParent;
		this.Text = StringDecoder.Decode(-1375305988);
		this.tableLayoutPanel.ResumeLayout(false);
		this.tableLayoutPanel.PerformLayout();
		this.buttonPanel.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
