/*
 * A rich-text code editor control that hands syntax colouring and editing hooks to a swappable
 * SyntaxHighlighter2. The highlighter is either assigned directly or detected by scoring the text
 * against an instance of every SyntaxDescriptor subclass in the executing assembly. The best
 * scorer's SHType is then created. The base class calls the overridden hooks (update checks,
 * syntax processing, default formatting, undo breaks), and each hook does nothing or answers false
 * while no highlighter is attached. Assigning a different highlighter unregisters the old one,
 * registers the new one, clears undo and reprocesses the whole text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

public sealed class HighlightingTextBox : CodeTextBoxBase
{
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Current highlighter, or null. Every forwarding hook checks it, so the control works as a
    /// plain editor without one.
    /// </summary>
    protected SyntaxHighlighter2 highlighter;
    /// <summary>
    /// Backs AutoDetectSHOnTextSet. When true, Text and Rtf assignments and a null
    /// SyntaxHighlighter assignment trigger detection.
    /// </summary>
    protected bool autoDetectOnTextSet;

    public HighlightingTextBox()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The highlighter is detached before the base is disposed, so it stops referring to this box,
    /// whatever the value of disposing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (this.highlighter != null)
        {
            this.highlighter.UnRegisterWithTextBox(this);
            this.highlighter = null;
        }
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        base.SuspendLayout();
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Returns the SHType of the descriptor with the highest score above zero, or null if none
    /// scores positive. Only a strictly greater score replaces the leader, so among scores 0.0,
    /// 0.4, 0.7, 0.7 the first 0.7 wins. Ties therefore depend on the order reflection yields the
    /// types.
    /// </summary>
    public static Type DetectSHType(string text)
    {
        List<SyntaxDescriptor> types = GetHighlighterInstances();
        Type detectedType = null;
        double score = 0.0;
        foreach (SyntaxDescriptor item in types)
        {
            var newscore = item.Score(text);
            if (newscore > 0.0)
            {
                if ((detectedType == null) || (newscore > score))
                {
                    detectedType = item.SHType;
                    score = newscore;
                }
            }
        }
        return detectedType;
    }

    /// <summary>
    /// Scores every descriptor, zero and negative results included, keyed by the fresh instance
    /// made for this call.
    /// </summary>
    internal static Dictionary<SyntaxDescriptor, double> ScoreHighlighters(string text)
    {
        Dictionary<SyntaxDescriptor, double> dict = new Dictionary<SyntaxDescriptor, double>();
        List<SyntaxDescriptor> types = GetHighlighterInstances();
        foreach (SyntaxDescriptor detector in types)
        {
            dict.Add(detector, detector.Score(text));
        }
        return dict;
    }

    /// <summary>
    /// Returns null when nothing scores above zero. Otherwise the detected type must be
    /// constructible without arguments and castable to SyntaxHighlighter2.
    /// </summary>
    public static SyntaxHighlighter2 DetectAndCreateSHType(string text)
    {
        Type shtype = DetectSHType(text);
        if (shtype != null)
        {
            return (SyntaxHighlighter2)Activator.CreateInstance(shtype);
        }
        return null;
    }

    /// <summary>
    /// Each call builds new descriptor instances through their parameterless constructors. The base
    /// SyntaxDescriptor type itself is excluded.
    /// </summary>
    internal static List<SyntaxDescriptor> GetHighlighterInstances()
    {
        List<SyntaxDescriptor> res = new List<SyntaxDescriptor>();
        foreach (Type detectortype in Assembly.GetExecutingAssembly().GetTypes())
        {
            if ((typeof(SyntaxDescriptor).IsAssignableFrom(detectortype)) && (detectortype != typeof(SyntaxDescriptor)))
            {
                res.Add((SyntaxDescriptor)Activator.CreateInstance(detectortype));
            }
        }
        return res;
    }

    protected override bool HasHighlighter()
    {
        return (this.highlighter != null);
    }

    protected override bool NeedsFullUpdate()
    {
        return (this.HasHighlighter() && this.highlighter.RequiresFullUpdate);
    }

    protected override bool NeedsLineUpdate()
    {
        return (this.HasHighlighter() && this.highlighter.RequiresLineUpdate);
    }

    protected override bool IsFullUpdateRequired(string fullstring, string stringtoinsert, int startchar, int charoffset, string curline)
    {
        return (this.HasHighlighter() && this.highlighter.FullUpdateRequired(this, fullstring, stringtoinsert, startchar, charoffset, curline));
    }

    protected override void ProcessFullSyntax(int startcharofaffectedarea, int lengthofaffectedarea)
    {
        if (this.HasHighlighter())
        {
            this.highlighter.ProcessFullSyntax(this, startcharofaffectedarea, lengthofaffectedarea);
        }
    }

    protected override void ProcessLineSyntax(int currentcharindex, int currentlinelength, int charindexofcurrentline)
    {
        if (this.HasHighlighter())
        {
            this.highlighter.ProcessLineSyntax(this, currentcharindex, currentlinelength, charindexofcurrentline);
        }
    }

    protected override void ApplyDefaultFormatting()
    {
        if (this.HasHighlighter())
        {
            this.highlighter.DefaultFormatting(this);
        }
    }

    /// <summary>
    /// The base gets the first veto: if it declines, no break is added. With a highlighter, the
    /// highlighter decides from the full text and selection. Without one, the base answer stands.
    /// </summary>
    protected override bool ShouldAddUndoBreak()
    {
        if (base.ShouldAddUndoBreak())
        {
            if (this.highlighter != null)
            {
                string fullstring;
                string selectedtext;
                string currentline;
                int lineindex;
                int charindex;
                int columnindex;
                int lineoffset;
                this.GetTextParameters(out fullstring, out selectedtext, out lineindex, out charindex, out columnindex, out currentline, out lineoffset);
                return this.highlighter.ShouldAddUndoBreak(this, fullstring, selectedtext);
            }
            return base.ShouldAddUndoBreak();
        }
        return false;
    }

    /// <summary>
    /// On a failed detection the current highlighter is kept and false is returned. On success a
    /// new instance is assigned even if it has the same type, which re-registers it and resets
    /// undo.
    /// </summary>
    public bool AutoDetectSyntaxHighlighter()
    {
        SyntaxHighlighter2 newsh = DetectAndCreateSHType(this.Text);
        if (newsh != null)
        {
            this.SyntaxHighlighter = newsh;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The highlighter sees the event before and after the base handling, so it can inspect or
    /// alter e before the base reacts.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        if (this.highlighter != null)
        {
            this.highlighter.BeforeKeyPress(this, e);
        }
        base.OnKeyPress(e);
        if (this.highlighter != null)
        {
            this.highlighter.AfterKeyPress(this, e);
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (this.highlighter != null)
        {
            this.highlighter.BeforeKeyDown(this, e);
        }
        base.OnKeyDown(e);
        if (this.highlighter != null)
        {
            this.highlighter.AfterKeyDown(this, e);
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (this.highlighter != null)
        {
            this.highlighter.BeforeKeyUp(this, e);
        }
        base.OnKeyUp(e);
        if (this.highlighter != null)
        {
            this.highlighter.AfterKeyUp(this, e);
        }
    }

    [DefaultValue(false)]
    public bool AutoDetectSHOnTextSet
    {
        get
        {
            return this.autoDetectOnTextSet;
        }
        set
        {
            this.autoDetectOnTextSet = value;
        }
    }

    public SyntaxHighlighter2 SyntaxHighlighter
    {
        get
        {
            return this.highlighter;
        }
        // A null assignment with auto-detect on is replaced by a detected highlighter, which may
        // itself be null. Assigning the current instance again changes nothing. Otherwise undo
        // history is cleared and all text is reprocessed, because earlier formatting came from the
        // previous highlighter.
        set
        {
            if ((value == null) && this.autoDetectOnTextSet)
            {
                value = DetectAndCreateSHType(this.Text);
            }
            if (this.highlighter != value)
            {
                if (this.highlighter != null)
                {
                    this.highlighter.UnRegisterWithTextBox(this);
                }
                this.highlighter = value;
                if (this.highlighter != null)
                {
                    this.highlighter.RegisterWithTextBox(this);
                }
                base.ClearUndo();
                this.RTB_ProcessAll(true);
            }
        }
    }

    [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)), Localizable(true)]
    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            base.Text = value;
            // Detection is skipped while the base flags m_updating, so text the control writes
            // during its own processing does not swap highlighters.
            if (!base.m_updating && this.autoDetectOnTextSet)
            {
                this.AutoDetectSyntaxHighlighter();
            }
        }
    }

    [Localizable(true), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public string Rtf
    {
        get
        {
            return base.Rtf;
        }
        set
        {
            base.Rtf = value;
            // Same guard as the Text setter: only external RTF assignments trigger detection.
            if (!base.m_updating && this.autoDetectOnTextSet)
            {
                this.AutoDetectSyntaxHighlighter();
            }
        }
    }
}
