/*
 * A user control that shows an image for the current horizontal text alignment and lets the user
 * change it through a popup and a routed command. CurrentTextJustification is a dependency
 * property whose change callback raises TextJustificationChanged and then swaps the image from
 * justificationImages. The constructor fills that dictionary with three alignments and binds
 * SelectJustificationCommand, which sets the value from the command parameter. ApplyJustification
 * sets suppressNotification before assigning, and RaiseTextJustificationChanged sets the flag
 * again after every change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyteTro
{
    internal sealed partial class TextJustificationSelector : UserControl
    {
        private bool suppressNotification;

        public Dictionary<System.Windows.HorizontalAlignment, System.Windows.Media.ImageSource> justificationImages = new Dictionary<System.Windows.HorizontalAlignment, System.Windows.Media.ImageSource>();

        public TextJustificationSelector()
        {
            // DataContext is set before InitializeComponent so the markup's bindings resolve
            // against the control itself.
            this.DataContext = this;
            this.InitializeComponent();
            // TryFindResource returns null for a missing resource, and that null is stored as the
            // image.
            this.justificationImages.Add((System.Windows.HorizontalAlignment)ConstantPool.ReadInt32(1492), (ImageSource)this.TryFindResource(StringPool.Get(6414)));
            this.justificationImages.Add((System.Windows.HorizontalAlignment)ConstantPool.ReadInt32(1496), (ImageSource)this.TryFindResource(StringPool.Get(6459)));
            this.justificationImages.Add((System.Windows.HorizontalAlignment)ConstantPool.ReadInt32(1500), (ImageSource)this.TryFindResource(StringPool.Get(6508)));
            // This runs after the three Adds; it throws KeyNotFoundException if the default value
            // is not one of the three keys.
            this.justificationImage.Source = this.justificationImages[this.CurrentTextJustification];
            int bindingIndex = this.CommandBindings.Add(new System.Windows.Input.CommandBinding(SelectJustificationCommand, new System.Windows.Input.ExecutedRoutedEventHandler(this.SelectJustificationCommandExecute)));
        }

        /// <summary>
        /// The default alignment and the property name both come from the pools, and the callback
        /// is attached in the metadata.
        /// </summary>
        public static System.Windows.DependencyProperty CurrentTextJustificationProperty = DependencyProperty.Register(StringPool.Get(6555), typeof(HorizontalAlignment), typeof(TextJustificationSelector), new PropertyMetadata((System.Windows.HorizontalAlignment)ConstantPool.ReadInt32(1504), new System.Windows.PropertyChangedCallback(TextJustificationSelector.OnCurrentTextJustificationChanged)));

        public static System.Windows.Input.RoutedUICommand SelectJustificationCommand = new RoutedUICommand(StringPool.Get(6604), StringPool.Get(6604), typeof(TextJustificationSelector));

        public event EventHandler<TextJustificationChangedEventArgs> TextJustificationChanged;

        /// <summary>
        /// The setter's check covers only this CLR setter; bindings, styles or direct SetValue
        /// calls reach the property without it.
        /// </summary>
        public System.Windows.HorizontalAlignment CurrentTextJustification
        {
            get
            {
                return (System.Windows.HorizontalAlignment)this.GetValue(TextJustificationSelector.CurrentTextJustificationProperty);
            }
            set
            {
                if ((int)value == ConstantPool.ReadInt32(1456))
                {
                    throw new ArgumentException(StringPool.Get(6220));
                }
                this.SetValue(TextJustificationSelector.CurrentTextJustificationProperty, value);
            }
        }

        public void ApplyJustification(System.Windows.HorizontalAlignment alignment)
        {
            // Set before the value changes, because the change callback reads the flag
            // synchronously while the setter runs.
            this.suppressNotification = (alignment == this.CurrentTextJustification ? 1 : 0) == ConstantPool.ReadInt32(1460);
            this.CurrentTextJustification = alignment;
        }

        /// <summary>
        /// A parameter that is not a HorizontalAlignment throws InvalidCastException, and a null
        /// parameter throws NullReferenceException on unboxing.
        /// </summary>
        private void SelectJustificationCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.CurrentTextJustification = (System.Windows.HorizontalAlignment)e.Parameter;
        }

        private void HandlePopupButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.justificationPopup.IsOpen = ConstantPool.ReadInt32(1464) != 0;
            e.Handled = ConstantPool.ReadInt32(1468) != 0;
        }

        /// <summary>
        /// WPF calls this only when the value actually changes. Handlers run before the image is
        /// swapped, so they still see the old image, and an alignment outside the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        private static void OnCurrentTextJustificationChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TextJustificationSelector selector = d as TextJustificationSelector;
            System.Windows.HorizontalAlignment value = (System.Windows.HorizontalAlignment)e.NewValue;
            if ((object)selector != null)
            {
                selector.RaiseTextJustificationChanged(new TextJustificationChangedEventArgs(value));
                selector.justificationImage.Source = selector.justificationImages[value];
            }
        }

        /// <summary>
        /// When suppressNotification is set, handlers are skipped for this one change, but the flag
        /// is set again afterwards either way.
        /// </summary>
        private void RaiseTextJustificationChanged(TextJustificationChangedEventArgs args)
        {
            if (this.TextJustificationChanged != null && !this.suppressNotification)
            {
                this.TextJustificationChanged.Invoke(this, args);
            }
            this.suppressNotification = (ConstantPool.ReadInt32(1472) != 0);
        }
    }
}
