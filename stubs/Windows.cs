// Stand-in for the phone's Silverlight UI core (System.Windows, .Markup, .Navigation): the
// application, dependency properties, elements, and the XAML loader behind LoadComponent.
// No rendering, layout, styles or themes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        private static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
            this.Host = new SilverlightHost();
            this.ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        public IList ApplicationLifetimeObjects { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Raises UnhandledException; an exception that no handler marks handled ends the app.
        /// </summary>
        internal void OnUnhandledException(Exception exception)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(exception);
            if (this.UnhandledException != null)
            {
                this.UnhandledException(this, e);
            }

            if (!e.Handled)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Builds the element tree of the XAML file that the Uri names (/Assembly;component/File.xaml)
        /// onto the component, the object of its x:Class.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.NameScope = new Dictionary<string, object>();
            }

            Fill(component, ReadXaml(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + 10)), component);
        }

        internal static XElement ReadXaml(Assembly assembly, string name)
        {
            using (var stream = assembly.GetManifestResourceStream(name))
            {
                return stream == null ? null : XDocument.Load(stream).Root;
            }
        }

        internal static string ClassOf(XElement root)
        {
            return (string)root.Attribute(XamlNamespace + "Class");
        }

        private static object Create(XElement node, object component)
        {
            var namespaces = new List<string>();
            string xmlNamespace = node.Name.NamespaceName;
            if (xmlNamespace.StartsWith("clr-namespace:"))
            {
                // The assembly= part of a clr-namespace is dropped and every loaded assembly is
                // searched for the type, where Silverlight looks in the named assembly.
                namespaces.Add(xmlNamespace.Substring(14).Split(';')[0]);
            }
            else
            {
                namespaces.AddRange(new[] { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives" });
            }

            Type type = namespaces
                .SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + node.Name.LocalName)))
                .First(t => t != null);
            object instance = Activator.CreateInstance(type);
            Fill(instance, node, component);
            return instance;
        }

        /// <summary>
        /// Sets the node's attributes on the instance and adds its children.
        /// </summary>
        private static void Fill(object instance, XElement node, object component)
        {
            Type type = instance.GetType();
            foreach (var attribute in node.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                var element = instance as FrameworkElement;
                if (attribute.Name == XamlNamespace + "Name")
                {
                    if (element != null)
                    {
                        element.Name = value;
                        ((FrameworkElement)component).NameScope[value] = element;
                    }

                    continue;
                }

                // attached properties, x:Class, x:Key and static resources are not used here
                if (attribute.Name.Namespace != XNamespace.None || name.Contains('.') || value.StartsWith("{StaticResource"))
                {
                    continue;
                }

                // An attribute that names neither an event nor a writable property of the type is
                // passed over without error here, where Silverlight's XAML parser rejects an
                // unknown attribute.
                EventInfo eventInfo = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                if (eventInfo != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler));
                }
                else if (property != null && property.CanWrite && value.StartsWith("{Binding"))
                {
                    // The text after {Binding, trimmed of spaces and the closing brace, is kept
                    // whole as the source property's name; Silverlight's Path=, Mode= and
                    // Converter= parts are not read here.
                    element.Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, value.Substring(8).Trim(' ', '}')));
                }
                else if (property != null && property.CanWrite)
                {
                    // Values convert only by Enum.Parse or Convert.ChangeType; Silverlight's type
                    // converters for other property types are not applied in this stub.
                    Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(instance, target.IsEnum
                        ? Enum.Parse(target, value)
                        : Convert.ChangeType(value, target, CultureInfo.InvariantCulture));
                }
            }

            foreach (var child in node.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    // a property element: Resources by x:Key, ApplicationLifetimeObjects
                    PropertyInfo property = type.GetProperty(child.Name.LocalName.Split('.')[1]);
                    object collection = property == null ? null : property.GetValue(instance);
                    foreach (var item in child.Elements())
                    {
                        if (collection is IDictionary)
                        {
                            ((IDictionary)collection)[(string)item.Attribute(XamlNamespace + "Key")] = Create(item, component);
                        }
                        else if (collection is IList)
                        {
                            ((IList)collection).Add(Create(item, component));
                        }
                    }

                    continue;
                }

                PropertyInfo slot = type.GetProperty("Children") ?? type.GetProperty("Child") ?? type.GetProperty("Content");
                if (slot == null)
                {
                    // the content of a DataTemplate is not built
                    continue;
                }

                object value = Create(child, component);
                if (value is FrameworkElement && instance is FrameworkElement)
                {
                    ((FrameworkElement)value).Parent = (FrameworkElement)instance;
                }

                if (slot.Name == "Children")
                {
                    ((IList)slot.GetValue(instance)).Add(value);
                }
                else
                {
                    slot.SetValue(instance, value);
                }
            }
        }
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            this.Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            this.ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Holds only a default value in this stub; Silverlight's constructors with a
    /// PropertyChangedCallback are absent, so SetValue never calls back.
    /// </summary>
    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            this.DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }

    public class DependencyProperty
    {
        private DependencyProperty(PropertyMetadata metadata)
        {
            this.Metadata = metadata;
        }

        internal PropertyMetadata Metadata { get; private set; }

        /// <summary>
        /// Only the metadata is kept; the name, property type and owner type are ignored in this
        /// stub.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(typeMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            this.values[dp] = value;
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }

    /// <summary>
    /// Negative sides are kept here; Silverlight's Size constructor throws for a width or height
    /// below zero.
    /// </summary>
    public record struct Size(double Width, double Height);

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DataTemplate
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;

        public FrameworkElement()
        {
            this.Resources = new ResourceDictionary();
            this.FontSize = 20;
            this.Bindings = new List<KeyValuePair<PropertyInfo, string>>();
        }

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public ResourceDictionary Resources { get; private set; }

        public double FontSize { get; set; }

        public Markup.XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        internal Dictionary<string, object> NameScope { get; set; }

        internal List<KeyValuePair<PropertyInfo, string>> Bindings { get; private set; }

        /// <summary>
        /// Inherited from the parent when not set; setting it binds the {Binding Path} values below.
        /// </summary>
        public object DataContext
        {
            get
            {
                return this.dataContext ?? (this.Parent == null ? null : this.Parent.DataContext);
            }
            set
            {
                this.dataContext = value;
                this.Bind();
            }
        }

        /// <summary>
        /// Only the element that LoadComponent was called on holds a name scope here, so FindName
        /// on any other element returns null, whereas Silverlight searches the name scope the
        /// element belongs to.
        /// </summary>
        public object FindName(string name)
        {
            object element = null;
            if (this.NameScope != null)
            {
                this.NameScope.TryGetValue(name, out element);
            }

            return element;
        }

        /// <summary>
        /// The stand-in's element tree: the elements this one holds.
        /// </summary>
        public virtual IEnumerable<FrameworkElement> GetChildren()
        {
            return Enumerable.Empty<FrameworkElement>();
        }

        private void Bind()
        {
            object source = this.DataContext;
            foreach (var binding in this.Bindings)
            {
                if (source == null)
                {
                    break;
                }

                PropertyInfo target = binding.Key;
                PropertyInfo path = source.GetType().GetProperty(binding.Value);
                target.SetValue(this, path.GetValue(source));
                var notifier = source as INotifyPropertyChanged;
                if (notifier != null)
                {
                    notifier.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == path.Name)
                        {
                            target.SetValue(this, path.GetValue(source));
                        }
                    };
                }
            }

            foreach (var child in this.GetChildren())
            {
                child.Bind();
            }
        }
    }
}

namespace System.Windows.Markup
{
    public class XmlLanguage
    {
        private XmlLanguage(string tag)
        {
            this.IetfLanguageTag = tag;
        }

        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage(ietfLanguageTag);
        }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode mode, object content)
        {
            this.Uri = uri;
            this.NavigationMode = mode;
            this.Content = content;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }

        public object Content { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            this.Uri = uri;
            this.NavigationMode = mode;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            this.Uri = uri;
            this.Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    public class JournalEntry
    {
        public JournalEntry(Uri source)
        {
            this.Source = source;
        }

        public Uri Source { get; private set; }
    }
}
