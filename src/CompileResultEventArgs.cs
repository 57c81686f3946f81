/*
 * Event data carrying source code, which can be replaced, and a compiler error list that starts
 * empty and is filled through the Errors list itself.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;

public sealed class CompileResultEventArgs : EventArgs
{
	protected string code;
	protected List<CompilerError> errors;

	public CompileResultEventArgs(string code)
	{
		this.code = code;
		errors = new List<CompilerError>();
	}

	public string Code { get { return code; } set { code = value; } }
	public List<CompilerError> Errors { get { return errors; } }
}
