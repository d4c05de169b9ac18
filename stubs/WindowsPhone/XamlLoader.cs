// Stand-in for the Windows Phone platform: loads the XAML that the build step embedded, at run time.
// Elements become objects of the stand-in's or the app's types, attributes set properties or hook
// events to the root object's methods, x:Name fills the XAML's name scope. What the stand-in has no
// member for (layout, theme styles, animations) is skipped.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Builds objects from embedded XAML at run time: Load fills an existing page or app object,
    /// and Build makes a fresh tree for one list item from a DataTemplate's kept XML. Both go
    /// through Create and Fill, which set properties, turn binding markup into Binding objects,
    /// hook events to methods of the root object, and record x:Name entries in one name scope
    /// shared by every element of that load.
    /// </summary>
    internal class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] ContentProperties = { "Children", "Content", "Child", "Buttons", "Items" };

        readonly object root;
        readonly Dictionary<string, object> scope = new Dictionary<string, object>();

        XamlLoader(object root)
        {
            this.root = root;
        }

        internal static void Load(object component, XElement xaml)
        {
            new XamlLoader(component).Fill(component, xaml);
        }

        /// <summary>
        /// A new tree of the template for one item of the list; its events go to the page that holds it.
        /// </summary>
        internal static FrameworkElement Build(DataTemplate template, FrameworkElement list)
        {
            return (FrameworkElement)new XamlLoader(template.Root).Create(template.Content, created => ((FrameworkElement)created).Parent = list);
        }

        object Create(XElement xaml, Action<object> attach)
        {
            Type type = TypeOf(xaml.Name.Namespace, xaml.Name.LocalName) ?? throw new InvalidOperationException("XAML: no type for " + xaml.Name);
            object created = type == typeof(string) ? xaml.Value
                : type == typeof(DataTemplate) ? new DataTemplate { Content = xaml.Elements().First(), Root = root }
                : Activator.CreateInstance(type);
            attach(created);
            if (type != typeof(string) && type != typeof(DataTemplate))
            {
                Fill(created, xaml);
            }
            return created;
        }

        void Fill(object target, XElement xaml)
        {
            if (target is FrameworkElement element)
            {
                element.NameScope = scope;
            }
            foreach (XAttribute attribute in xaml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                if (attribute.Name.NamespaceName == Xaml)
                {
                    if (name == "Name")
                    {
                        scope[value] = target;
                        target.GetType().GetProperty("Name")?.SetValue(target, value);
                    }
                    continue;
                }
                // Attributes with a dot, such as attached properties like Grid.Row, are skipped
                // here, while the platform's XAML parser sets them.
                if (name.Contains('.'))
                {
                    continue;
                }
                EventInfo handled = target.GetType().GetEvent(name);
                PropertyInfo property = target.GetType().GetProperty(name);
                if (handled != null)
                {
                    Hook(target, handled, value);
                }
                else if (property == null || property.GetSetMethod() == null)
                {
                    // An attribute that names no settable property is ignored here; the platform's
                    // parser raises a XAML parse error for an unknown attribute.
                    continue;
                }
                else if (value.StartsWith("{Binding"))
                {
                    ((FrameworkElement)target).Bindings.Add(Bind(target, property, value));
                }
                else if (value.StartsWith("{StaticResource"))
                {
                    object resource = Resource(target, value);
                    // A static resource that cannot be found leaves the property unset here, while
                    // the platform's parser throws.
                    if (resource != null)
                    {
                        property.SetValue(target, resource);
                    }
                }
                else
                {
                    property.SetValue(target, Convert(value.StartsWith("{}") ? value.Substring(2) : value, property.PropertyType));
                }
            }
            foreach (XElement child in xaml.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    PropertyInfo content = ContentProperties.Select(p => target.GetType().GetProperty(p)).FirstOrDefault(p => p != null);
                    if (content != null)
                    {
                        SetOrAdd(target, content, child);
                    }
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name.Substring(dot + 1));
                // An attached property is set by its owner's static Set method.
                MethodInfo setter = TypeOf(child.Name.Namespace, name.Substring(0, dot))?.GetMethod("Set" + name.Substring(dot + 1));
                foreach (XElement value in child.Elements())
                {
                    if (property != null)
                    {
                        SetOrAdd(target, property, value);
                    }
                    else if (setter != null)
                    {
                        Create(value, created => setter.Invoke(null, new[] { target, created }));
                    }
                }
            }
        }

        void SetOrAdd(object target, PropertyInfo property, XElement value)
        {
            object current = property.GetValue(target);
            if (current is IDictionary dictionary)
            {
                string key = (string)value.Attribute(XName.Get("Key", Xaml)) ?? (string)value.Attribute(XName.Get("Name", Xaml));
                Create(value, created => dictionary[key] = created);
            }
            else if (current is IList list)
            {
                Create(value, created => list.Add(created));
            }
            else
            {
                Create(value, created => property.SetValue(target, created));
            }
        }

        void Hook(object target, EventInfo handled, string methodName)
        {
            MethodInfo method = root.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingMethodException(root.GetType().Name, methodName);
            handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, root, method));
        }

        /// <summary>
        /// {Binding}, {Binding Path} with Converter={StaticResource K} and ConverterParameter.
        /// </summary>
        static Binding Bind(object target, PropertyInfo property, string markup)
        {
            var binding = new Binding { Property = property };
            // Only Path, Converter and ConverterParameter are read here; other binding options the
            // platform supports, such as Mode or ElementName, fall through the switch and are
            // dropped.
            foreach (string part in markup.Substring("{Binding".Length, markup.Length - "{Binding".Length - 1).Split(','))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                string value = pair[pair.Length - 1].Trim().Trim('\'');
                switch (pair.Length == 1 ? "Path" : pair[0].Trim())
                {
                    case "Path":
                        binding.Path = value == "" ? null : value;
                        break;
                    case "Converter":
                        binding.Converter = (IValueConverter)Resource(target, value);
                        break;
                    case "ConverterParameter":
                        binding.ConverterParameter = value.StartsWith("{}") ? value.Substring(2) : value;
                        break;
                }
            }
            return binding;
        }

        /// <summary>
        /// {StaticResource K}: the element's and its parents' resources, then the application's; null
        /// when no one has it (the phone theme's styles and brushes).
        /// </summary>
        static object Resource(object target, string markup)
        {
            string key = markup.Substring("{StaticResource".Length).TrimEnd('}').Trim();
            object found = null;
            for (var element = target as FrameworkElement; element != null; element = element.Parent)
            {
                if (element.Resources.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            Application.Current.Resources.TryGetValue(key, out found);
            return found;
        }

        static Type TypeOf(XNamespace ns, string name)
        {
            if (ns.NamespaceName == Presentation)
            {
                return typeof(XamlLoader).Assembly.GetExportedTypes().FirstOrDefault(t => t.Name == name && t.Namespace.StartsWith("System.Windows"));
            }
            // clr-namespace:N;assembly=A is searched in all loaded assemblies.
            string fullName = ns.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] + "." + name;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }

        static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(GridLength))
            {
                // "Auto" and star sizes become a 0-pixel length here, while the platform keeps
                // them as Auto or Star lengths.
                return new GridLength(value == "Auto" || value.EndsWith("*") ? 0 : double.Parse(value, CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
