using System.Collections.Generic;
using System.Linq;
using Activation.Dialogs;

internal sealed class ItemTextList : ElementStyler<string>
{
    private MusicCellTextBox selectedItem;

    public ItemTextList(TextContext context, IEnumerable<MusicCellTextBox> items)
        : base(context, items, StringTable.Get(-2074875291))
    {
        // Texts are captured once, in item order. PushValues pairs b[i] with adi[i], so b needs at
        // least adi.Length entries.
        this.b.AddRange(items.Select(item => item.Text));
    }

    public MusicCellTextBox GetSelectedItem()
    {
        return selectedItem;
    }

    public void SetSelectedItem(MusicCellTextBox item)
    {
        selectedItem = item;
    }

    public override void PushValues()
    {
        IReadOnlyList<MusicCellTextBox> boxes = base.a().aeo();
        for (int i = 0; i < adi.Length; i++)
        {
            boxes[adi[i]].b(this.b[i]);
        }
        // An empty adi throws IndexOutOfRangeException here.
        CellCommandBase.a(boxes[adi[0]]);
    }

    public override void PushDefaultValue()
    {
        IReadOnlyList<MusicCellTextBox> boxes = base.a().aeo();
        foreach (int index in adi)
        {
            boxes[index].b(this.c);
        }
        // With no selected item, the boxes are still reset but CellCommandBase.a is not called.
        if (GetSelectedItem() != null)
        {
            CellCommandBase.a(GetSelectedItem());
        }
    }

    protected override void SetItemText(MusicCellTextBox item, string text)
    {
    }
}
