using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenneTo.MusicEditor.Core;

namespace A
{
    /// <summary>
    /// Context menu that maps single keys to stored expansions. Each expansion pair becomes one
    /// menu item.
    /// </summary>
    internal sealed class TextExpansionMenu : ContextMenu
    {
        private static string sharedText;

        private Dictionary<string, string[]> expansionsByKey;

        public TextExpansionMenu(ExpansionPair[] expansionPairs)
        {
            A.RK.J<ExpansionPair[]>(expansionPairs, A.StringPool.Get(6119));
            // The characters of this pool string supply keys, in order, for entries that don't
            // supply their own.
            List<char> keyCharacters = System.Linq.Enumerable.ToList<char>(A.StringPool.Get(6140));
            int count = A.KBU.J((int)A.WPZ.J(expansionPairs), A.CBU.J(keyCharacters));
            char[] keys = A.IPZ.J(count);
            for (int j = A.ConstantPool.ReadInt32(1404); j < count; j += A.ConstantPool.ReadInt32(1416))
            {
                ExpansionPair expansionPair = expansionPairs[j];
                // An entry keeps a key from its own text only when that text is non-empty and the
                // character is one of keyCharacters.
                if (!A.RFU.J(A.XBU.J(expansionPair)) && A.PBU.J(keyCharacters, A.HLU.J(A.XBU.J(expansionPair), A.ConstantPool.ReadInt32(1408))))
                {
                    keys[j] = A.HLU.J(A.XBU.J(expansionPair), A.ConstantPool.ReadInt32(1412));
                }
            }
            int nextKeyIndex = A.ConstantPool.ReadInt32(1420);
            int k = A.ConstantPool.ReadInt32(1424);
            // Slots still holding '\0' take the next key character. nextKeyIndex advances only
            // when a slot is filled here.
            while (k < (int)A.NPZ.J(keys))
            {
                if (keys[k] == '\0')
                {
                    int keyIndex = nextKeyIndex;
                    nextKeyIndex = keyIndex + A.ConstantPool.ReadInt32(1428);
                    keys[k] = A.TBU.J(keyCharacters, keyIndex);
                }
                k += A.ConstantPool.ReadInt32(1432);
            }
            this.expansionsByKey = new System.Collections.Generic.Dictionary<string, string[]>((int)A.WPZ.J(expansionPairs));
            for (int l = A.ConstantPool.ReadInt32(1436); l < count; l += A.ConstantPool.ReadInt32(1452))
            {
                // keyLabel is the dictionary key that OnKeyDown matches against the converted key
                // name.
                string keyLabel = A.UZU.J(A.StringPool.Get(6213), (object)keys[l]);
                string expansionText = A.VBU.J(expansionPairs[l]);
                char[] separators = A.IPZ.J(A.ConstantPool.ReadInt32(1440));
                separators[A.ConstantPool.ReadInt32(1444)] = (char)A.ConstantPool.ReadInt32(1448);
                // Each expansion is split into parts. The item's content shows every part through
                // one format, joined by a pool string.
                string[] parts = A.ABU.J(expansionText, separators);
                A.ZBU.J(this.expansionsByKey, keyLabel, parts);
                System.Windows.Controls.MenuItem o = new System.Windows.Controls.MenuItem();
                A.FBU.J(o, A.UBU.J(A.StringPool.Get(159), System.Linq.Enumerable.Select<string, string>(parts, delegate(string item)
                {
                    return A.WFU.J(A.StringPool.Get(20772), item, A.StringPool.Get(20775));
                })));
                A.JBU.J(o, keyLabel);
                A.DMU.J(o, parts);
                System.Windows.Controls.MenuItem menuItem = o;
                // The click handler reads the expansion back from the parts attached to this item.
                A.QMU.J(menuItem, new System.Windows.RoutedEventHandler(this.TextExpansionMenuItemClick));
                A.PVU.J(A.CVU.F(this), menuItem);
            }
        }

        public string[] Expansion { get; private set; }

        public string KeyText { get; private set; }

        /// <summary>
        /// A key that names a stored expansion selects it and marks the event handled. Otherwise
        /// the typed-character path below runs.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            System.Windows.Input.KeyConverter keyConverter = A.WBU.J();
            string text = A.HBU.J(A.GBU.J(keyConverter, (object)A.CPU.J(e)), A.StringPool.Get(6106), "");
            string[] array = A.GPZ.J;
            if (A.RBU.J(this.expansionsByKey, text, ref array))
            {
                Expansion = array;
                A.BFU.J(e, A.ConstantPool.ReadInt32(1376) != 0);
            }
            else
            {
                text = A.SBU.J(keyConverter, (object)A.CPU.J(e));
                if (A.XLU.J(text) == A.ConstantPool.ReadInt32(1380))
                {
                    if (A.EBU.J((System.Windows.Input.Key)A.ConstantPool.ReadInt32(1384)) == EnumsNET.FlagEnums.HasAllFlags<System.Windows.Input.ModifierKeys>(A.SCU.J(), (System.Windows.Input.ModifierKeys)A.ConstantPool.ReadInt32(1388)))
                    {
                        text = A.OBU.J(text);
                    }
                    KeyText = text;
                }
            }
            // Both paths end here, so this state is set on every key press.
            A.MBU.J(this, A.ConstantPool.ReadInt32(1392) != 0);
            KeyboardEvent = e;
        }

        public System.Windows.Input.KeyEventArgs KeyboardEvent { get; private set; }

        /// <summary>
        /// A click takes the expansion from the clicked item rather than from expansionsByKey. The
        /// event is marked whether or not sender was a MenuItem.
        /// </summary>
        private void TextExpansionMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = A.RPZ.J(sender);
            if (menuItem != null)
            {
                Expansion = A.HPZ.J(A.NVU.J(menuItem));
                A.MBU.J(this, A.ConstantPool.ReadInt32(1396) != 0);
            }
            A.BFU.J(e, A.ConstantPool.ReadInt32(1400) != 0);
        }
    }
}
