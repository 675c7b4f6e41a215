// Stand-in for Syncfusion's split button and drop-down menu (SplitButtonAdv, DropDownMenuGroup,
// DropDownMenuItem), which no registry serves (see README.md). Plain WPF controls with only the
// members the program uses: the button raises Click; its drop-down menu opens as the button's
// context menu after DropDownOpening, unless a handler cancels it.
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Syncfusion.Windows.Tools.Controls
{
    [ContentProperty(nameof(DropDownMenu))]
    public class SplitButtonAdv : Button
    {
        public event CancelEventHandler DropDownOpening;

        public DropDownMenuGroup DropDownMenu
        {
            get { return (DropDownMenuGroup)ContextMenu; }
            set { ContextMenu = value; }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var args = new CancelEventArgs();
            DropDownOpening?.Invoke(this, args);
            e.Handled = args.Cancel;
            base.OnContextMenuOpening(e);
        }
    }

    public class DropDownMenuGroup : ContextMenu
    {
    }

    public class DropDownMenuItem : MenuItem
    {
    }
}
