/*
 * Base class for the annotator's checkable menu entries. Each entry keeps its own checked flag and
 * a group id. Checking an entry unchecks every OptionMenuItem with the same id on the same parent
 * strip, so each group behaves like a set of radio buttons.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator
{
    protected class OptionMenuItem : System.Windows.Forms.ToolStripMenuItem
    {
        protected bool isChecked;
        protected int groupId;
        internal OptionMenuItem(bool selected, int group)
        {
            this.isChecked = selected;
            this.groupId = group;
        }
        internal bool IsChecked()
        {
            return this.isChecked;
        }
        internal void SetChecked(bool selected)
        {
            // Siblings are left alone when unchecking or when the item has no parent strip. The
            // loop also unchecks this item itself, which the assignment below then overrides.
            if (selected && this.Parent != null)
            {
                for (int i = 0; i < this.Parent.Items.Count; i++)
                {
                    if (this.Parent.Items[i] is OptionMenuItem && ((OptionMenuItem)this.Parent.Items[i]).GetGroupId() == this.groupId)
                    {
                         ((OptionMenuItem)this.Parent.Items[i]).SetChecked(false);
                    }
                }
            }
            this.isChecked = selected;
            this.Invalidate();
            
        }
        internal int GetGroupId()
        {
            return this.groupId;
        }
        internal void SetGroupId(int itemGroup)
        {
            this.groupId = itemGroup;
        }
    }
}
