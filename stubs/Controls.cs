// Stand-in for the phone's Silverlight controls (System.Windows.Controls and .Primitives): the
// elements that the app's XAML places, with the input the phone gives them (a tap, a click).
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        public DataTemplate ContentTemplate { get; set; }

        public override IEnumerable<FrameworkElement> GetChildren()
        {
            return this.Content is FrameworkElement ? new[] { (FrameworkElement)this.Content } : base.GetChildren();
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new List<FrameworkElement>();
        }

        /// <summary>
        /// A plain list here, not Silverlight's UIElementCollection, so adding a child directly
        /// sets no Parent.
        /// </summary>
        public List<FrameworkElement> Children { get; private set; }

        public override IEnumerable<FrameworkElement> GetChildren()
        {
            return this.Children;
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            this.Text = string.Empty;
        }

        public string Text { get; set; }
    }

    /// <summary>
    /// Has none of Silverlight's range members in this stub (Value, Minimum, Maximum,
    /// IsIndeterminate), so such attributes in XAML set nothing.
    /// </summary>
    public class ProgressBar : Control
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// The user's tap on the button.
        /// </summary>
        public void PerformClick()
        {
            if (this.Click != null)
            {
                this.Click(this, new RoutedEventArgs());
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        public bool IsOpen { get; set; }

        public FrameworkElement Child { get; set; }

        public override IEnumerable<FrameworkElement> GetChildren()
        {
            return this.Child == null ? base.GetChildren() : new[] { this.Child };
        }
    }

    public class ToggleButton : ContentControl
    {
        private bool? isChecked = false;

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        /// <summary>
        /// Raises Checked or Unchecked when the value changes.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                if (value == this.isChecked)
                {
                    return;
                }

                this.isChecked = value;
                // Setting null raises Unchecked in this stub, unlike Silverlight, which raises
                // Indeterminate.
                RoutedEventHandler handler = value == true ? this.Checked : this.Unchecked;
                if (handler != null)
                {
                    handler(this, new RoutedEventArgs());
                }
            }
        }
    }
}
