/*
 * Collects enums, delegates and interfaces shared across the program. They cover report
 * priorities, flow and mouse directions, extension and Motion Plus identifiers, and contracts for
 * help viewing, syntax scoring, code templates, screen information and devices hooked around
 * mapping. The shown members are declarations only, and their behavior lives in whatever
 * implements or handles them.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal enum MappingBehavior
{
    Ignore,
    Truncate,
    Disallow,
}

/// <summary>
/// The sketch pen controller passes Maximum to SetReportType whenever its extension status changes.
/// </summary>
internal enum ReportPriority
{
    WiiLevel1,
    WiiLevel2,
    WiiLevel3,
    WiiLevel4,
    WiiLevel5,
    Maximum,
}

internal enum LockAxis
{
    None,
    Vertical,
    Horizontal,
}

internal delegate void StateChangedHandler(object sender, DirectionEventArgs e);

public delegate void ImmediateHandler(object sender, EvaluationArgs e);

internal interface HelpViewer : IDisposable
{
    event HelpViewerClosingHandler HelpViewerClosing;
    event TopicNotFoundHandler TopicNotFound;
    bool NavigateToTopic(string topic);
    void Hide();
    void Show();
    void BringToFront();
}

internal enum FlowDirection2
{
    None,
    VerticalNone,
    HorizontalNone,
    AwayFromUser,
    TowardsUser,
    Left,
    Right,
}

public enum SelectionMode : uint
{
    Selection = 1,
}

internal enum MemoryReadResult
{
    Success,
    ReadFromWriteOnlyMemory,
}

internal enum MouseActionKind
{
    None,
    Wheel,
    Move,
    Click,
}

public delegate void TopicNotFoundHandler(object sender, TopicEventArgs e);

internal enum MouseButton
{
    None,
    Left,
    Right,
    Middle,
    XButton,
}

/// <summary>
/// The identifiers are 64-bit values held as long. MotionPlusBuiltIn has the same value here as in
/// MotionPlusStatus, so the two enums agree on that constant.
/// </summary>
[Setting]
internal enum ExtensionId : long
{
    None = 0L,
    Nunchuk = 2753560576L,
    ClassicController = 2753560833L,
    Guitar = 2753560835L,
    Drums = 1102265188611L,
    BalanceBoard = 2753561602L,
    TaikoDrum = 2753560849L,
    MotionPlus = 2753561605L,
    MotionPlusNunchuk = 2753561861L,
    MotionPlusClassicController = 2753562373L,
    MotionPlusBuiltIn = 1099511627776L,
    PartiallyInserted = 281474976710655L,
}

/// <summary>
/// Set and Get are fixed unsigned constants and are not bit flags.
/// </summary>
public enum AccessMode : uint
{
    Set = 1092,
    Get = 1082,
}

internal delegate void ItemChangedHandler(object sender, KeyNameEventArgs e);

/// <summary>
/// All equals Hidden | Link (256 + 32 = 288), and TopicVisibility repeats these exact values.
/// </summary>
public enum LinkVisibility : uint
{
    None = 0,
    Hidden = 256,
    Link = 32,
    All = 288,
}

public delegate void CompileRequestHandler(object sender, CompileResultEventArgs e);

/// <summary>
/// Score rates a text as a double. No range is fixed here, so implementers and callers must agree
/// on one.
/// </summary>
internal interface SyntaxDescriptor
{
    string Name { get; }
    double Score(string text);
    Type SHType { get; }
}

[Setting]
internal enum MotionPlusStatus : long
{
    None = 0L,
    MotionPlusInactive = 2787115013L,
    MotionPlusNoLongerActive = 2787116037L,
    MotionPlusNunchukNoLongerActive = 2787116293L,
    MotionPlusClassicControllerNoLongerActive = 2787116805L,
    MotionPlusBuiltIn = 1099511627776L,
}

internal enum ButtonState2
{
    None,
    Down,
    Up,
    DoubleClick,
}

public enum TopicVisibility : uint
{
    None = 0,
    Hidden = 256,
    Link = 32,
    All = 288,
}

/// <summary>
/// This interface and ICodeTemplateProvider have the same shape, but one takes a MethodInfo and the
/// other a PropertyInfo. Both return a snippet and hand back caret text through the out parameter.
/// </summary>
internal interface TemplateProviderBase
{
    ScriptEditorControl.CodeSnippet GetCodeTemplate(MethodInfo method, string indent, out string caretText);
}

/// <summary>
/// The sketch pen constructor walks ScreenManager.AllScreens and creates a calibration entry, keyed
/// by array index, only for screens whose Real is true.
/// </summary>
internal interface ScreenInfo
{
    Screen RealScreen { get; }
    Rectangle Bounds { get; }
    int BitsPerPixel { get; }
    bool Primary { get; }
    string DeviceName { get; }
    Rectangle WorkingArea { get; }
    int RealIndex { get; }
    bool Real { get; }
}

/// <summary>
/// The two hooks bracket the mapping pass, one before it and one after.
/// </summary>
internal interface IWiiMouseDevice
{
    void ExecuteBeforeMappings();
    void ExecuteAfterMappings();
}

internal delegate void HelpViewerClosingHandler(object sender, CancelArgs e);

internal interface ICodeTemplateProvider
{
    ScriptEditorControl.CodeSnippet GetCodeTemplate(PropertyInfo property, string indent, out string caretText);
}

internal delegate void AppLinkClickedHandler(object sender, AppLinkEventArgs e);
