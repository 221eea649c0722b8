// Stand-in for the phone's own platform (Microsoft.Phone.Controls, .Shell, .Info) and the phone
// toolkit's ToggleSwitch and ListPicker: the frame and its pages, the app's lifecycle, the start
// tile and the device's properties, with the members the phone itself uses to run the app
// (Launch, Deactivate, Activate, PressBackKey).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();

        private Uri source;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public IEnumerable<JournalEntry> BackStack
        {
            get
            {
                return this.backStack;
            }
        }

        internal PhoneApplicationPage Page
        {
            get
            {
                return this.Content as PhoneApplicationPage;
            }
        }

        public bool Navigate(Uri source)
        {
            return this.Navigate(source, NavigationMode.New);
        }

        /// <summary>
        /// Opens the page whose XAML file the Uri names. A Reset navigation, as the phone makes on a
        /// fast resume, stays on the current page. A failure raises NavigationFailed and, not
        /// handled, the app's UnhandledException.
        /// </summary>
        public bool Navigate(Uri source, NavigationMode mode)
        {
            try
            {
                PhoneApplicationPage page = this.Page;
                if (mode != NavigationMode.Reset)
                {
                    var assembly = Application.Current.GetType().Assembly;
                    var root = Application.ReadXaml(assembly, source.OriginalString.TrimStart('/'));
                    if (root == null)
                    {
                        throw new InvalidOperationException("No XAML file for " + source);
                    }

                    if (page != null)
                    {
                        page.OnNavigatingFrom(new NavigatingCancelEventArgs(source, mode));
                        this.backStack.Push(new JournalEntry(this.source));
                    }

                    page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(Application.ClassOf(root)));
                    page.Parent = this;
                    this.Content = page;
                    this.source = source;
                }

                var e = new NavigationEventArgs(source, mode, page);
                if (this.Navigated != null)
                {
                    this.Navigated(this, e);
                }

                page.OnNavigatedTo(e);
                return true;
            }
            catch (Exception exception)
            {
                var e = new NavigationFailedEventArgs(source, exception);
                if (this.NavigationFailed != null)
                {
                    this.NavigationFailed(this, e);
                }

                if (!e.Handled)
                {
                    Application.Current.OnUnhandledException(exception);
                }

                return false;
            }
        }

        public JournalEntry RemoveBackEntry()
        {
            return this.backStack.Count == 0 ? null : this.backStack.Pop();
        }

        /// <summary>
        /// The phone's back key: unless the page cancels it, the page is left and the app closes.
        /// Returns whether the app has closed.
        /// </summary>
        public bool PressBackKey()
        {
            var e = new CancelEventArgs();
            this.Page.OnBackKeyPress(e);
            if (e.Cancel)
            {
                return false;
            }

            this.Page.OnNavigatingFrom(new NavigatingCancelEventArgs(null, NavigationMode.Back));
            Shell.PhoneApplicationService.Current.Close();
            return true;
        }
    }

    /// <summary>
    /// The phone toolkit's switch: a toggle button whose Content is its label.
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
    }

    /// <summary>
    /// The phone toolkit's list picker: Items, and the selection, which raises SelectionChanged.
    /// </summary>
    public class ListPicker : Control
    {
        private int selectedIndex = -1;

        public ListPicker()
        {
            this.Items = new List<object>();
        }

        public event SelectionChangedEventHandler SelectionChanged;

        public List<object> Items { get; private set; }

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                if (value == this.selectedIndex)
                {
                    return;
                }

                this.selectedIndex = value;
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, new SelectionChangedEventArgs());
                }
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    using Microsoft.Phone.Controls;

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// The app's lifecycle, as App.xaml places it; the phone calls Launch when it starts the app,
    /// Deactivate for the Start key and Activate when the user returns.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        private static PhoneApplicationPage Page
        {
            get
            {
                var frame = Application.Current.RootVisual as PhoneApplicationFrame;
                return frame == null ? null : frame.Page;
            }
        }

        public void Launch()
        {
            if (this.Launching != null)
            {
                this.Launching(this, new LaunchingEventArgs());
            }
        }

        public void Deactivate()
        {
            PhoneApplicationPage page = Page;
            if (page != null)
            {
                page.OnNavigatingFrom(new NavigatingCancelEventArgs(new Uri("app://external/"), NavigationMode.New));
            }

            if (this.Deactivated != null)
            {
                this.Deactivated(this, new DeactivatedEventArgs());
            }
        }

        public void Activate()
        {
            if (this.Activated != null)
            {
                this.Activated(this, new ActivatedEventArgs());
            }

            PhoneApplicationPage page = Page;
            if (page != null)
            {
                page.OnNavigatedTo(new NavigationEventArgs(new Uri("app://external/"), NavigationMode.Back, page));
            }
        }

        internal void Close()
        {
            if (this.Closing != null)
            {
                this.Closing(this, new ClosingEventArgs());
            }
        }
    }

    public class ShellTileData
    {
        public string Title { get; set; }
    }

    public class FlipTileData : ShellTileData
    {
    }

    /// <summary>
    /// The app's tiles on the start screen: the primary tile alone. Update keeps the data it shows.
    /// </summary>
    public class ShellTile
    {
        private static readonly ShellTile[] tiles = { new ShellTile() };

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get
            {
                return tiles;
            }
        }

        public ShellTileData Data { get; private set; }

        public void Update(ShellTileData data)
        {
            this.Data = data;
        }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// The device's properties: PhysicalScreenResolution from PHONE_RESOLUTION (WxH); unset, the
    /// property is not available.
    /// </summary>
    public static class DeviceExtendedProperties
    {
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            string resolution = Environment.GetEnvironmentVariable("PHONE_RESOLUTION");
            if (propertyName != "PhysicalScreenResolution" || string.IsNullOrEmpty(resolution))
            {
                return false;
            }

            string[] sides = resolution.Split('x');
            propertyValue = new Size(double.Parse(sides[0], CultureInfo.InvariantCulture), double.Parse(sides[1], CultureInfo.InvariantCulture));
            return true;
        }
    }
}
