// Stand-in for the Android platform (not Mono.Android): the layout inflater, building views from the app's layout XML files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Builds views from Resources/layout/&lt;name&gt;.xml: framework names (FrameLayout,
    /// TextView...) and the app's own classes by full type name, through their
    /// (Context, IAttributeSet) constructors; &lt;merge&gt; and &lt;include&gt; as on Android.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        /// <summary>
        /// With a root, the new view gets the root's kind of layout parameters from its XML; with
        /// attachToRoot it is added to the root and the root is returned.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return Inflate(XDocument.Load(ResourceTable.GetFile("Layout", resource)).Root, root, attachToRoot);
        }

        private View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }

            var attrs = Attributes(element);
            var view = CreateView(element, attrs);
            ViewGroup.LayoutParams layoutParams = null;
            if (root != null)
            {
                layoutParams = root.GenerateLayoutParams(attrs);
                if (!attachToRoot)
                    view.LayoutParameters = layoutParams;
            }
            InflateChildren(element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, layoutParams);
                return root;
            }
            return view;
        }

        private void InflateChildren(XElement parentElement, View parent)
        {
            foreach (var element in parentElement.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "include":
                        var layout = (string)element.Attribute("layout");
                        // Only the layout attribute is read; an id, visibility or layout_
                        // attributes on the <include> element are ignored, where Android applies
                        // them to the included root view.
                        Inflate(XDocument.Load(ResourceTable.GetFile("Layout", layout.Substring(layout.IndexOf('/') + 1))).Root, (ViewGroup)parent, true);
                        break;
                    case "requestFocus":
                    case "tag":
                        // Both are dropped; Android gives the parent view focus for <requestFocus>
                        // and sets a keyed tag on it for <tag>.
                        break;
                    default:
                        Inflate(element, (ViewGroup)parent, true);
                        break;
                }
            }
            // Also runs on the root a <merge> layout is inflated into, so that root gets
            // OnFinishInflate once more per inflation; Android calls it only on views the inflater
            // itself created.
            parent.FinishInflate();
        }

        private static AttributeSet Attributes(XElement element)
        {
            return new AttributeSet(element.Attributes()
                .Where(a => !a.IsNamespaceDeclaration)
                .Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value))
                .ToList());
        }

        private View CreateView(XElement element, AttributeSet attrs)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = FindType(name) ?? throw new InflateException("Error inflating class " + name + ": no such view class");
            var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null)
                ?? throw new InflateException("Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
            try
            {
                return (View)constructor.Invoke(new object[] { Context, attrs });
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Error inflating class " + name, ex.InnerException);
            }
        }

        /// <summary>
        /// A short name is looked up in Android.Widget then Android.Views; a full name in every
        /// loaded assembly, ignoring case (Xamarin layouts may lower-case the namespace).
        /// </summary>
        private static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var cached))
                    return cached;
                Type type = null;
                if (!name.Contains('.'))
                {
                    type = typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
                }
                else
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    type = assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                        ?? assemblies.Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null);
                }
                if (type != null)
                    types[name] = type;
                return type;
            }
        }

        /// <summary>
        /// "#RRGGBB", "#AARRGGBB", "@android:color/..." or "@drawable/name" (also @mipmap).
        /// </summary>
        internal static Drawable ParseDrawable(string value)
        {
            if (value.StartsWith("#", StringComparison.Ordinal))
            {
                var argb = Convert.ToUInt32(value.Substring(1), 16);
                // The length alone picks the form, so the three- and four-digit forms Android
                // accepts read differently: "#F00" gives red 0, green 15, blue 0 here, where
                // Android reads it as opaque red.
                if (value.Length <= 7)
                    argb |= 0xFF000000;
                return new ColorDrawable(new Color((int)(argb >> 16) & 255, (int)(argb >> 8) & 255, (int)argb & 255, (int)(argb >> 24)));
            }
            switch (value)
            {
                case "@android:color/transparent": return new ColorDrawable(Color.Transparent);
                case "@android:color/black": return new ColorDrawable(Color.Black);
                case "@android:color/white": return new ColorDrawable(Color.White);
            }
            var slash = value.IndexOf('/');
            return Resources.LoadDrawable(ResourceTable.GetFile(ResourceTable.KindOf(value.Substring(1, slash - 1)), value.Substring(slash + 1)));
        }
    }
}
