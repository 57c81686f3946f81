/*
 * Carries the code to evaluate and the code being edited to an event handler, which returns its
 * output through the settable Result. The two inputs are read-only.
 */
using System;

public sealed class EvaluationArgs : EventArgs {
  protected string code;
  protected string currentEditingCode;
  protected string result;
  public EvaluationArgs(string code, string currentEditingCode) {
    this.code = code;
    this.currentEditingCode = currentEditingCode;
  }
  public string CurrentEditingCode {
    get {
      return currentEditingCode;
    }
  }
  public string Code {
    get {
      return code;
    }
  }
  public string Result {
    get {
      return result;
    }
    set {
      result = value;
    }
  }
}
