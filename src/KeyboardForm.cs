/*
 * Builds the on-screen keyboard scene. InitializeItems adds six rows of keys through AddItemsRow,
 * and each row is described by four scalars and four arrays that line up by position. It then
 * places two tall keys and three status badges with explicit rectangles, and finally sets scale.
 * The arrays pair each virtual key code with its legend, and a legend containing a bar carries a
 * top and a bottom part, which KeyButton splits when drawing. The control's lifetime follows the
 * designer pattern, with Dispose releasing the components container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Key = InputSimulator.VirtualKey2;

/// <summary>
/// The on-screen keyboard control
/// </summary>
internal sealed class KeyboardForm : SceneControl
{
    /// <summary>
    /// The on-screen keyboard control
    /// </summary>
    internal KeyboardForm()
    {
        // InitializeComponent only sets the name, design size and scaling; no keys are created
        // here.
        InitializeComponent();
    }

    /// <summary>
    /// Destructor
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The container is disposed only on an explicit Dispose and only if it exists; the base
        // call runs in both cases.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // KeyboardForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "SixAxisControl";
        this.Size = new System.Drawing.Size(869, 364);
        this.ResumeLayout(false);

    }

    #endregion

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Creates our virtual keyboard
    /// </summary>
    protected override void InitializeItems()
    {
        // Every row passes the same four scalars: KeyBottom rises from row to row (0.025, 0.25,
        // 0.4, 0.55, 0.7, 0.85), while Width stays 0.125.
        float F_NormalKey_Space = 0.785f;
        float F_NormalKey_KeyTop = 0.010f;
        float F_NormalKey_KeyBottom = 0.025f;
        float F_NormalKey_Width = 0.125f;

        // Widths are given per key, so this row has 16 widths, 16 codes and 16 legends.
        var F_NormalKey_KeyWidthDefaults = new float[]{
            0.05f, // ESC
            
            0.05f, 0.05f, 0.05f, 0.05f, // F1-F4
            0.05f, 0.05f, 0.05f, 0.05f, // F5-F8
            0.05f, 0.05f, 0.05f, 0.05f, // F9-F12
            
            0.05f, 0.05f, 0.05f, // Sn, Sc, Pa
        };

        // In every row the spacing array holds one entry fewer than the per-key arrays, here 15
        // for 16 keys; the larger 0.04 values sit at the ESC, F4, F8 and F12 positions, separating
        // the keys into groups.
        var F_NormalKey_RowSpaceDefaults = new float[]{
            0.04f, // ESC
            
            0.01f, 0.01f, 0.01f, 0.04f, // F1-F4
            0.01f, 0.01f, 0.01f, 0.04f, // F5-F8
            0.01f, 0.01f, 0.01f, 0.04f, // F9-F12
            
            0.01f, 0.01f, // Sn, Sc
        };

        // Codes, legends and widths line up by index, so adding a key means adding an entry to
        // each of them and one to the spacing array.
        var F_NormalKey_KeyCodes = new Key[]{
            Key.ESCAPE, Key.F1, Key.F2, Key.F3, 
            Key.F4, Key.F5, Key.F6, Key.F7, 
            Key.F8, Key.F9, Key.F10, Key.F11, 
            Key.F12, Key.SNAPSHOT, Key.SCROLL, Key.PAUSE 
        };

        // Function keys show only their number, so F5 is labelled "5".
        var F_NormalKey_Commands = new string[]{
            "Esc", "1", "2", "3",
            "4", "5", "6", "7",
            "8", "9", "10", "11",
            "12", "Sn", "Sc", "Pa", 
        };

        AddItemsRow(F_NormalKey_Space, F_NormalKey_KeyTop, F_NormalKey_KeyBottom, F_NormalKey_Width, F_NormalKey_KeyWidthDefaults, F_NormalKey_RowSpaceDefaults, F_NormalKey_KeyCodes, F_NormalKey_Commands); // Function Row



        float NormalKey_Space = 0.98f;
        float NormalKey_KeyTop = 0.010f;
        float NormalKey_KeyBottom = 0.25f;
        float NormalKey_Width = 0.125f;

        // BACK is the only key in this row wider than 0.05, at 0.1.
        var NormalKey_KeyWidthDefaults = new float[]{ 
            0.05f, 0.05f, 0.05f, 0.05f, // Row 1
            0.05f, 0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.05f, 0.05f,
            0.05f, 0.1f,// BACK
            0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.05f, 0.05f,
        };

        // The 0.04 gaps sit after BACK and after PRIOR, splitting the row into the main block, the
        // navigation block and the numpad.
        var NormalKey_RowSpaceDefaults = new float[]{ 
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f,  0.04f, // BACK
            0.01f, 0.01f, 0.04f,
            0.01f, 0.01f, 0.01f
        };

        // Digits and letters are cast from their uppercase characters, since Windows virtual key
        // codes for 0-9 and A-Z equal those character codes.
        var NormalKey_KeyCodes = new Key[]{ 
            Key.OEM_3, (Key)'1', (Key)'2', (Key)'3', // Row 1
            (Key)'4', (Key)'5', (Key)'6', (Key)'7',
            (Key)'8', (Key)'9', (Key)'0', Key.OEM_MINUS,
            Key.OEM_PLUS, Key.BACK,
            Key.INSERT, Key.HOME, Key.PRIOR,
            Key.NUMLOCK, Key.DIVIDE, Key.MULTIPLY, Key.SUBTRACT,
        };

        // "|∕" and "|⋆" give an empty top legend with the symbol at the bottom, while "NL" and "–"
        // are single legends.
        var NormalKey_Commands = new string[]{ 
            "`|~", "1|!", "2|@", "3|#", // Row 1
            "4|$", "5|%", "6|^", "7|&",
            "8|*", "9|(", "0|)", "-|_",
            "=|+", "B|←",
            "I|↑", "H|Hm", "L|⇈",
            "NL", "|∕", "|⋆", "–",
        };



        AddItemsRow(NormalKey_Space, NormalKey_KeyTop, NormalKey_KeyBottom, NormalKey_Width, NormalKey_KeyWidthDefaults, NormalKey_RowSpaceDefaults, NormalKey_KeyCodes, NormalKey_Commands);





        float HalfKey_Space = 0.9365f;
        float HalfKey_KeyTop = 0.010f;
        // The Tab and backslash keys in this row are 0.075 wide.
        float HalfKey_KeyBottom = 0.4f;
        float HalfKey_Width = 0.125f;

        var HalfKey_KeyWidthDefaults = new float[]{
            0.075f,
            0.05f, 0.05f, 0.05f, 0.05f, // Row 2
            0.05f, 0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.05f, 0.05f,
            0.075f, 
            0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.05f, 
        };

        var HalfKey_RowSpaceDefaults = new float[]{ 
            0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.04f,
            0.01f, 0.01f, 0.04f,
            0.01f, 0.01f,
        };

        var HalfKey_KeyCodes = new Key[]{ 
            Key.TAB, (Key)'Q', (Key)'W', (Key)'E', // Row 2
            (Key)'R', (Key)'T', (Key)'Y', (Key)'U',
            (Key)'I', (Key)'O', (Key)'P', Key.OEM_4,
            Key.OEM_6, Key.OEM_5,
            Key.DELETE, Key.END, Key.NEXT,
            Key.NUMPAD7, Key.NUMPAD8, Key.NUMPAD9
        };

        // Tab is labelled "T", the same legend as the T key.
        var HalfKey_Commands = new string[]{ 
            "T", "Q", "W", "E", // Row 2
            "R", "T", "Y", "U",
            "I", "O", "P", "[|{",
            "]|}", "\\|¦",
            "D|Ent", "J|↓", "K|⇊",
            "7", "8", "9"
        };


        AddItemsRow(HalfKey_Space, HalfKey_KeyTop, HalfKey_KeyBottom, HalfKey_Width, HalfKey_KeyWidthDefaults, HalfKey_RowSpaceDefaults, HalfKey_KeyCodes, HalfKey_Commands);




        float MiddleKey_Space = 0.9365f;
        float MiddleKey_KeyTop = 0.010f;
        float MiddleKey_KeyBottom = 0.55f;
        float MiddleKey_Width = 0.125f;

        var MiddleKey_KeyWidthDefaults = new float[]{
            0.085f,
            0.05f, 0.05f, 0.05f, 0.05f, // Row 3
            0.05f, 0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.05f,
            0.125f, 
            0.05f, 0.05f, 0.05f, 
        };

        // The 0.25 gap after RETURN is the widest in any row; it stands where the navigation block
        // sits in the rows above, before the numpad keys 4 to 6.
        var MiddleKey_RowSpaceDefaults = new float[]{ 
            0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f,
            0.25f,
            0.01f, 0.01f
        };

        var MiddleKey_KeyCodes = new Key[]{ 
            Key.CAPITAL, (Key)'A', (Key)'S', // Row 3
            (Key)'D', (Key)'F', (Key)'G', (Key)'H',
            (Key)'J', (Key)'K', (Key)'L', Key.OEM_1,
            Key.OEM_7, Key.RETURN,
            Key.NUMPAD4, Key.NUMPAD5, Key.NUMPAD6,
        };

        var MiddleKey_Commands = new string[]{ 
            "Cl", "A", "S", // Row 3
            "D", "F", "G", "H",
            "J", "K", "L", ";|:",
            "'|\"", "Ent",
            "4|←", "5", "6",
        };


        AddItemsRow(MiddleKey_Space, MiddleKey_KeyTop, MiddleKey_KeyBottom, MiddleKey_Width, MiddleKey_KeyWidthDefaults, MiddleKey_RowSpaceDefaults, MiddleKey_KeyCodes, MiddleKey_Commands);





        float EmoRowKey_Space = 0.9365f;
        float EmoRowKey_KeyTop = 0.010f;
        float EmoRowKey_KeyBottom = 0.7f;
        float EmoRowKey_Width = 0.125f;

        var EmoRowKey_KeyWidthDefaults = new float[]{
            0.125f,
            0.05f, 0.05f, 0.05f, 0.05f, // Row 4
            0.05f, 0.05f, 0.05f, 0.05f,
            0.05f, 0.05f, 0.145f,
            0.05f, 0.05f, 
            0.05f, 0.05f, 
            
        };

        // The 0.1 gaps follow RSHIFT and UP, setting the up arrow apart from both the letters and
        // the numpad.
        var EmoRowKey_RowSpaceDefaults = new float[]{ 
            0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.01f,
            0.01f, 0.01f,
            0.1f, 0.1f,
            0.01f, 0.01f
        };

        var EmoRowKey_KeyCodes = new Key[]{ 
            Key.LSHIFT, (Key)'Z', (Key)'X', (Key)'C', // Row 4
            (Key)'V', (Key)'B', (Key)'N', (Key)'M',
            Key.OEM_COMMA, Key.OEM_PERIOD, Key.OEM_2, Key.RSHIFT, Key.UP,
            Key.NUMPAD1, Key.NUMPAD2, Key.NUMPAD3, 
        };

        // "↑", like the "⊞" and arrow legends in the last row, is one of the glyphs KeyButton
        // redraws in the Symbol font.
        var EmoRowKey_Commands = new string[]{ 
            "Shift", "Z", "X", "C", // Row 4
            "V", "B", "N", "M",
            ",|<", "Periodics|>", "/|?", "Shift", "↑",
            "1", "2", "3", 
        };




        AddItemsRow(EmoRowKey_Space, EmoRowKey_KeyTop, EmoRowKey_KeyBottom, EmoRowKey_Width, EmoRowKey_KeyWidthDefaults, EmoRowKey_RowSpaceDefaults, EmoRowKey_KeyCodes, EmoRowKey_Commands);



        float SpaceRow_Space = 0.9365f;
        float SpaceRow_KeyTop = 0.010f;
        float SpaceRow_KeyBottom = 0.85f;
        float SpaceRow_Width = 0.125f;

        // SPACE takes 0.35 and NUMPAD0 takes 0.11 of the row's widths.
        var SpaceRow_KeyWidthDefaults = new float[]{
            0.075f, 
            0.0625f, 0.0625f, // Row 5
            0.35f, 0.0625f, 0.0625f, 0.0625f, 0.075f,
            0.05f, 0.05f, 0.05f, 0.11f, 0.05f,
        };

        var SpaceRow_RowSpaceDefaults = new float[]{ 
            0.01f,
            0.01f, 0.01f, 0.01f,
            0.01f, 0.01f, 0.01f, 0.04f,
            0.01f, 0.01f, 0.04f,
            0.01f
        };


        // LMENU and RMENU share the legend "A", LWIN and RWIN share "⊞", and the two Control keys
        // share "C".
        var SpaceRow_KeyCodes = new Key[]{ 
            Key.LCONTROL, Key.LWIN, Key.LMENU, Key.SPACE, // Row 5
            Key.RMENU, // Right ALT
            Key.RWIN, Key.CONTEXTKEY, Key.RCONTROL,   
            Key.LEFT, Key.DOWN, Key.RIGHT,
            Key.NUMPAD0, Key.DECIMAL, 
        };

        var SpaceRow_Commands = new string[]{ 
            "C", "⊞", "A", "S", // Row 5
            "A", // Right ALT
            "⊞", "≣", "C",
            "←", "↓", "→",
            "0", "Del", 
        };

        AddItemsRow(SpaceRow_Space, SpaceRow_KeyTop, SpaceRow_KeyBottom, SpaceRow_Width, SpaceRow_KeyWidthDefaults, SpaceRow_RowSpaceDefaults, SpaceRow_KeyCodes, SpaceRow_Commands);



        // Plus and Ent are placed directly in scene coordinates at x 0.954, 0.0365 wide and 0.275
        // tall, stacked at y 0.4 and 0.7; each height spans about two row steps of 0.15.
        scene.Add(new KeyButton(scene, Key.ADD, "Plus", new RectangleF(0.954f, 0.4f, 0.0365f, 0.275f)));

        // This is a second RETURN key beside the numpad, and it sends the same code as the Ent key
        // in the middle row.
        scene.Add(new KeyButton(scene, Key.RETURN, "Ent", new RectangleF(0.954f, 0.7f, 0.0365f, 0.275f)));


        // Three StatusBadge elements sit side by side in 0.05 steps from x 0.83, showing NUMLOCK,
        // CAPITAL and SCROLL.
        scene.Add(new StatusBadge(scene, Key.NUMLOCK, "Nl", new RectangleF(0.83f, 0.025f, 0.05f, 0.125f)));

        scene.Add(new StatusBadge(scene, Key.CAPITAL, "A", new RectangleF(0.88f, 0.025f, 0.05f, 0.125f)));

        scene.Add(new StatusBadge(scene, Key.SCROLL, "↓", new RectangleF(0.93f, 0.025f, 0.05f, 0.125f)));

        // scale is set last, after every element has been added.
        scale = 2.8125f;
    }
}
