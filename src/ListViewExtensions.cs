/*
 * An extension that sets every ListView column width to -2, which WinForms treats as autosizing to
 * fit both header and content.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WiimoteLib;
static class ListViewExtensions
{
	public static void AutoSizeColumns(this ListView listView)
	{
		foreach (ColumnHeader column in listView.Columns)
		{
			column.Width = -2;
		}
	}
}
