/*
 * Builds a context menu from ExpansionPair entries. Each entry gets a one-character key taken from
 * a key list in StringPool and a menu item whose header shows the entry's parts. A key press whose
 * name matches a key label sets Expansion to that entry's parts; otherwise a key name of the
 * configured length may become KeyText. Clicking an item sets Expansion from the item's Tag. On
 * every key press, IsOpen is set and the event is kept in KeyboardEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenneTo.MusicEditor.Core;

namespace CyteTro
{
    internal sealed class TextExpansionMenu : ContextMenu
    {
        private static string sharedText;

        /// <summary>
        /// Maps each key label to the parts of its entry. Add throws ArgumentException on a
        /// duplicate label, for example when two pairs end up with the same key character.
        /// </summary>
        private Dictionary<string, string[]> expansionsByKey;

        public TextExpansionMenu(ExpansionPair[] expansionPairs)
        {
            ArgumentGuard.NotNull(expansionPairs, StringPool.Get(6119));
            List<char> keyCharacters = System.Linq.Enumerable.ToList<char>(StringPool.Get(6140));
            // Entries beyond the number of key characters get no key and no item; for example, 12
            // pairs and 9 characters give 9 items.
            int count = Math.Min(expansionPairs.Length, keyCharacters.Count);
            char[] keys = new char[count];
            for (int j = ConstantPool.ReadInt32(1404); j < count; j += ConstantPool.ReadInt32(1416))
            {
                ExpansionPair expansionPair = expansionPairs[j];
                // A pair keeps the character from its own KeyPress only if that character is in
                // the key list; the other slots stay '\0' for the next loop.
                if (!string.IsNullOrEmpty(expansionPair.KeyPress) && keyCharacters.Contains(expansionPair.KeyPress[ConstantPool.ReadInt32(1408)]))
                {
                    keys[j] = expansionPair.KeyPress[ConstantPool.ReadInt32(1412)];
                }
            }
            int nextKeyIndex = ConstantPool.ReadInt32(1420);
            int k = ConstantPool.ReadInt32(1424);
            // Empty slots take characters from keyCharacters in list order, and nextKeyIndex
            // advances only when a slot is filled. A character handed out here can match one a
            // pair already chose.
            while (k < keys.Length)
            {
                if (keys[k] == '\0')
                {
                    int keyIndex = nextKeyIndex;
                    nextKeyIndex = keyIndex + ConstantPool.ReadInt32(1428);
                    keys[k] = keyCharacters[keyIndex];
                }
                k += ConstantPool.ReadInt32(1432);
            }
            this.expansionsByKey = new System.Collections.Generic.Dictionary<string, string[]>(expansionPairs.Length);
            for (int l = ConstantPool.ReadInt32(1436); l < count; l += ConstantPool.ReadInt32(1452))
            {
                string keyLabel = string.Format(StringPool.Get(6213), keys[l]);
                string expansionText = expansionPairs[l].ExpansionText;
                char[] separators = new char[ConstantPool.ReadInt32(1440)];
                separators[ConstantPool.ReadInt32(1444)] = (char)ConstantPool.ReadInt32(1448);
                // A null ExpansionText throws NullReferenceException here.
                string[] parts = expansionText.Split(separators);
                this.expansionsByKey.Add(keyLabel, parts);
                System.Windows.Controls.MenuItem o = new System.Windows.Controls.MenuItem();
                // The header wraps each part in prefix and suffix strings from StringPool and
                // joins the wrapped parts with another StringPool string.
                o.Header = string.Join(StringPool.Get(159), System.Linq.Enumerable.Select<string, string>(parts, delegate(string item)
                {
                    return string.Concat(StringPool.Get(20772), item, StringPool.Get(20775));
                }));
                o.InputGestureText = keyLabel;
                // Tag holds the same array that was stored in expansionsByKey, so a click and a
                // key press yield the same instance.
                o.Tag = parts;
                System.Windows.Controls.MenuItem menuItem = o;
                menuItem.Click += new System.Windows.RoutedEventHandler(this.TextExpansionMenuItemClick);
                this.Items.Add(menuItem);
            }
        }

        public string[] Expansion { get; private set; }

        public string KeyText { get; private set; }

        /// <summary>
        /// base.OnKeyDown is not called, so the ContextMenu's own key handling does not run for
        /// these keys.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            System.Windows.Input.KeyConverter keyConverter = new KeyConverter();
            // The key name, with one StringPool string removed, is looked up among the labels
            // built in the constructor.
            string text = keyConverter.ConvertToString(e.Key).Replace(StringPool.Get(6106), "");
            string[] array = null;
            if (this.expansionsByKey.TryGetValue(text, out array))
            {
                Expansion = array;
                e.Handled = ConstantPool.ReadInt32(1376) != 0;
            }
            else
            {
                text = keyConverter.ConvertToInvariantString(e.Key);
                if (text.Length == ConstantPool.ReadInt32(1380))
                {
                    // The name is lowercased when a configured key's toggle state equals whether
                    // the current modifiers include all of the configured flags.
                    if (Keyboard.IsKeyToggled((System.Windows.Input.Key)ConstantPool.ReadInt32(1384)) == EnumsNET.FlagEnums.HasAllFlags<System.Windows.Input.ModifierKeys>(Keyboard.Modifiers, (System.Windows.Input.ModifierKeys)ConstantPool.ReadInt32(1388)))
                    {
                        text = text.ToLower();
                    }
                    KeyText = text;
                }
            }
            // IsOpen and KeyboardEvent are set on every key press, matched or not.
            this.IsOpen = ConstantPool.ReadInt32(1392) != 0;
            KeyboardEvent = e;
        }

        public System.Windows.Input.KeyEventArgs KeyboardEvent { get; private set; }

        /// <summary>
        /// A sender that is not a MenuItem leaves Expansion and IsOpen unchanged, yet e.Handled is
        /// still set.
        /// </summary>
        private void TextExpansionMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Expansion = (string[])menuItem.Tag;
                this.IsOpen = ConstantPool.ReadInt32(1396) != 0;
            }
            e.Handled = ConstantPool.ReadInt32(1400) != 0;
        }
    }
}
