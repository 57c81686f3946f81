partial class ScreenAnnotator
{
    /// <summary>
    /// component designer field
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// context strip field
    /// </summary>
    private System.Windows.Forms.ContextMenuStrip contextMenu;
    private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
}
