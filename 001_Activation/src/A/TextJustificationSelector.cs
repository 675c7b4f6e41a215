using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace A
{
    internal sealed partial class TextJustificationSelector : UserControl
    {
        private bool suppressNotification;

        public Dictionary<System.Windows.HorizontalAlignment, System.Windows.Media.ImageSource> justificationImages = new Dictionary<System.Windows.HorizontalAlignment, System.Windows.Media.ImageSource>();

        public TextJustificationSelector()
        {
            A.AOU.J(this, this);
            A.ZOU.J(this);
            // All three images are registered before the lookup below, which fetches the image for
            // the current justification.
            A.UOU.J(this.justificationImages, (System.Windows.HorizontalAlignment)A.ConstantPool.ReadInt32(1492), A.TKZ.J(A.ICU.J(this, A.StringPool.Get(6414))));
            A.UOU.J(this.justificationImages, (System.Windows.HorizontalAlignment)A.ConstantPool.ReadInt32(1496), A.TKZ.J(A.ICU.J(this, A.StringPool.Get(6459))));
            A.UOU.J(this.justificationImages, (System.Windows.HorizontalAlignment)A.ConstantPool.ReadInt32(1500), A.TKZ.J(A.ICU.J(this, A.StringPool.Get(6508))));
            A.DBU.J(this.justificationImage, A.JOU.J(this.justificationImages, A.FOU.J(this)));
            // Binding the command on this instance lets the popup buttons route their selection
            // here.
            int bindingIndex = A.NBU.J(A.QBU.J(this), new System.Windows.Input.CommandBinding(SelectJustificationCommand, new System.Windows.Input.ExecutedRoutedEventHandler(this.SelectJustificationCommandExecute)));
        }

        /// <summary>
        /// The default value comes from ConstantPool, and every change runs
        /// OnCurrentTextJustificationChanged.
        /// </summary>
        public static System.Windows.DependencyProperty CurrentTextJustificationProperty = A.OXU.J(A.StringPool.Get(6555), A.HUU.J(A.AKZ.J()), A.HUU.J(A.VKZ.J()), A.TOU.J((object)(System.Windows.HorizontalAlignment)A.ConstantPool.ReadInt32(1504), new System.Windows.PropertyChangedCallback(TextJustificationSelector.OnCurrentTextJustificationChanged)));

        /// <summary>
        /// The command's text and name are the same pool string.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand SelectJustificationCommand = A.VOU.J(A.StringPool.Get(6604), A.StringPool.Get(6604), A.HUU.J(A.VKZ.J()));

        public event EventHandler<A.TextJustificationChangedEventArgs> TextJustificationChanged;

        public System.Windows.HorizontalAlignment CurrentTextJustification
        {
            get
            {
                return (System.Windows.HorizontalAlignment)A.SXU.J(this, TextJustificationSelector.CurrentTextJustificationProperty);
            }
            set
            {
                // One alignment value is rejected with an exception. All others go to the
                // dependency property.
                if ((int)value == A.ConstantPool.ReadInt32(1456))
                {
                    throw A.KOU.J(A.StringPool.Get(6220));
                }
                A.YXU.J(this, TextJustificationSelector.CurrentTextJustificationProperty, (object)value);
            }
        }

        public void ApplyJustification(System.Windows.HorizontalAlignment alignment)
        {
            // Set before the value changes, because the change callback reads the flag
            // synchronously while COU.J runs.
            this.suppressNotification = (alignment == A.FOU.J(this) ? 1 : 0) == A.ConstantPool.ReadInt32(1460);
            A.COU.J(this, alignment);
        }

        private void SelectJustificationCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            A.COU.J(this, (System.Windows.HorizontalAlignment)A.LOU.J(e));
        }

        /// <summary>
        /// Click fires before the button's command runs, and marking it handled does not stop the
        /// command.
        /// </summary>
        private void HandlePopupButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            A.MOU.J(this.justificationPopup, A.ConstantPool.ReadInt32(1464) != 0);
            A.BFU.J(e, A.ConstantPool.ReadInt32(1468) != 0);
        }

        /// <summary>
        /// The event is raised before the image is swapped. The new value needs an entry in
        /// justificationImages.
        /// </summary>
        private static void OnCurrentTextJustificationChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            A.TextJustificationSelector selector = A.UKZ.J(d);
            System.Windows.HorizontalAlignment value = (System.Windows.HorizontalAlignment)A.BOU.J(ref e);
            if ((object)selector != null)
            {
                selector.RaiseTextJustificationChanged(new A.TextJustificationChangedEventArgs(value));
                A.DBU.J(selector.justificationImage, A.JOU.J(selector.justificationImages, value));
            }
        }

        private void RaiseTextJustificationChanged(A.TextJustificationChangedEventArgs args)
        {
            if (this.TextJustificationChanged != null && !this.suppressNotification)
            {
                A.OOU.J(this.TextJustificationChanged, this, args);
            }
            // Reset after every raise, so a suppression lasts for one change at most.
            this.suppressNotification = (A.ConstantPool.ReadInt32(1472) != 0);
        }
    }
}
