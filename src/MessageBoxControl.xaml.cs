/*
 * A reusable two-button message box. It has a title, two body texts and two button captions, each
 * held as a string dependency property. The constructor loads the XAML, makes the control its own
 * data context, and shrinks its fonts on 1080x1920 screens. The setters store a new value and
 * raise PropertyChanged only when it differs from the current one. Clicks on either inner button
 * are raised again as Button1Click or Button2Click, with the control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Phone.Info;

namespace Nokia.TouchSettings
{

    public partial class MessageBoxControl : UserControl, INotifyPropertyChanged
    {
        #region Custom Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With String.Empty as the registered default, each text getter returns an empty string
        /// rather than null until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty =
        DependencyProperty.Register("TitleText",
                typeof(string),
                typeof(MessageBoxControl),
                new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty BodyTextProperty =
            DependencyProperty.Register("BodyText",
                typeof(string),
                typeof(MessageBoxControl),
                new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty Body2TextProperty =
            DependencyProperty.Register("Body2Text",
                typeof(string),
                typeof(MessageBoxControl),
                new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty Button1TextProperty =
            DependencyProperty.Register("Button1Text",
                typeof(string),
                typeof(MessageBoxControl),
                new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty Button2TextProperty =
            DependencyProperty.Register("Button2Text",
                typeof(string),
                typeof(MessageBoxControl),
                new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty Button1ClickProperty =
            DependencyProperty.Register("Button1Click",
                typeof(EventHandler),
                typeof(MessageBoxControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty Button2ClickProperty =
            DependencyProperty.Register("Button2Click",
                typeof(EventHandler),
                typeof(MessageBoxControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Subscribers receive the control, not the inner Button, as sender; nothing is raised
        /// while no handler is attached.
        /// </summary>
        public event EventHandler Button1Click;

        public event EventHandler Button2Click;

        public MessageBoxControl()
        {
            // ResizeFonts and the Button1/Button2 getters read the named elements, so they depend
            // on InitializeComponent having run first.
            InitializeComponent();

            // Bindings inside the control that name no explicit source resolve against this
            // instance and its text properties.
            this.DataContext = this;

            // Resize fonts to better fit on 1080P display
            object value;
            // TryGetValue returns false where the property is unavailable, and then fonts keep
            // their XAML sizes. The cast to Size is reached only when resolutionFound is true.
            bool resolutionFound = DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out value);
            // The comparison is exact, so only a reading of 1080 wide by 1920 high matches; any
            // other size keeps the XAML font sizes.
            if (resolutionFound && (Size)value == new Size(1080, 1920)) //apply this change only for 1080P resolution devices
            {
                ResizeFonts();
            }
        }

        private void ResizeFonts()
        {
            // Each size is scaled once from its loaded value, so a 30-point title becomes 24;
            // calling this method a second time would shrink the fonts again.
            this.MessageBoxTitleText.FontSize *= 0.8;
            this.MessageBoxBodyText.FontSize *= 0.8;
            this.MessageBoxBody2Text.FontSize *= 0.8;
            this.MessageBoxButton1.FontSize *= 0.8;
            this.MessageBoxButton2.FontSize *= 0.8;
        }

        public string TitleText
        {
            get
            {
                return (string)GetValue(TitleTextProperty);
            }
            set
            {
                // Strings compare by value here, so assigning an equal string neither writes the
                // property nor raises PropertyChanged.
                if (value != (string)GetValue(TitleTextProperty))
                {
                    SetValue(TitleTextProperty, value);
                    // The notice comes only from this setter; a direct SetValue on
                    // TitleTextProperty elsewhere changes the value without raising it.
                    NotifyPropertyChanged("TitleText");
                }
            }
        }

        public string BodyText
        {
            get
            {
                return (string)GetValue(BodyTextProperty);
            }
            set
            {
                if (value != (string)GetValue(BodyTextProperty))
                {
                    SetValue(BodyTextProperty, value);
                    NotifyPropertyChanged("BodyText");
                }
            }
        }

        public string Body2Text
        {
            get
            {
                return (string)GetValue(Body2TextProperty);
            }
            set
            {
                if (value != (string)GetValue(Body2TextProperty))
                {
                    SetValue(Body2TextProperty, value);
                    NotifyPropertyChanged("Body2Text");
                }
            }
        }

        /// <summary>
        /// Exposes the inner button itself, so callers can change more than its caption.
        /// </summary>
        public Button Button1
        {
            get
            {
                return this.MessageBoxButton1;
            }
        }

        public Button Button2
        {
            get
            {
                return this.MessageBoxButton2;
            }
        }

        public string Button1Text
        {
            get
            {
                return (string)GetValue(Button1TextProperty);
            }
            set
            {
                if (value != (string)GetValue(Button1TextProperty))
                {
                    SetValue(Button1TextProperty, value);
                    NotifyPropertyChanged("Button1Text");
                }
            }
        }

        public string Button2Text
        {
            get
            {
                return (string)GetValue(Button2TextProperty);
            }
            set
            {
                if (value != (string)GetValue(Button2TextProperty))
                {
                    SetValue(Button2TextProperty, value);
                    NotifyPropertyChanged("Button2Text");
                }
            }
        }

        /// <summary>
        /// Public, so callers can raise a change notice for any property name; it does nothing when
        /// no one has subscribed.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Forwards the click, passing the RoutedEventArgs on as plain EventArgs, so subscribers
        /// never see the inner button as sender.
        /// </summary>
        private void MessageBoxButton1_Click(object sender, RoutedEventArgs e)
        {
            if (Button1Click != null)
            {
                Button1Click(this, e);
            }
        }

        /// <summary>
        /// Mirrors the first button's forwarding, but for Button2Click.
        /// </summary>
        private void MessageBoxButton2_Click(object sender, RoutedEventArgs e)
        {
            if (Button2Click != null)
            {
                Button2Click(this, e);
            }
        }
    }
}
