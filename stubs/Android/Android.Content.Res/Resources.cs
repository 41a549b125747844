// Stand-in for the Android platform (not Mono.Android): resources, configuration and assets, read from the app's files beside its assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Java.Util;
using IOStream = System.IO.Stream;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// These screen and locale values are fixed defaults in this stub (640 by 360 dp,
        /// landscape, English), whereas Android fills Configuration from the actual display and
        /// locale settings.
        /// </summary>
        public int ScreenWidthDp { get; set; } = 640;

        public int ScreenHeightDp { get; set; } = 360;

        public Orientation Orientation { get; set; } = Orientation.Landscape;

        public Locale Locale { get; set; } = new Locale("en");
    }

    /// <summary>
    /// The app's resources: ids come from its Resource class, files from its Resources folder.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        private static readonly Resources system = new Resources();

        internal Resources()
        {
        }

        /// <summary>
        /// Android's Resources.getSystem() gives only framework resources; this stub's shared
        /// instance also serves the app's own resources, and every Context returns it.
        /// </summary>
        public static Resources System
        {
            get { return system; }
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// A BitmapDrawable for a PNG/JPEG drawable, a plain named drawable for an XML one.
        /// </summary>
        public Drawable GetDrawable(int id)
        {
            return LoadDrawable(ResourceTable.GetFile("Drawable", id));
        }

        internal static Drawable LoadDrawable(string path)
        {
            var name = global::System.IO.Path.GetFileNameWithoutExtension(path);
            using (var stream = File.OpenRead(path))
            {
                var bitmap = BitmapFactory.Decode(stream, name);
                return bitmap != null ? new BitmapDrawable(bitmap) : new XmlDrawable(name);
            }
        }

        /// <summary>
        /// The theme is ignored in this stub, whereas Android resolves the drawable's theme
        /// attributes with it.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            return GetDrawable(id);
        }

        public IOStream OpenRawResource(int id)
        {
            return File.OpenRead(ResourceTable.GetFile("Raw", id));
        }

        public string GetResourceEntryName(int resid)
        {
            var framework = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == resid);
            if (framework != null)
                return char.ToLowerInvariant(framework.Name[0]) + framework.Name.Substring(1);
            return ResourceTable.GetEntryName(resid) ?? throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
        }

        public sealed class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        /// <summary>
        /// Opens Assets/&lt;fileName&gt; beside the app assembly.
        /// </summary>
        public IOStream Open(string fileName)
        {
            return File.OpenRead(global::System.IO.Path.Combine(ResourceTable.AppDirectory, "Assets", fileName));
        }
    }

    /// <summary>
    /// Finds the app's Resource class through [assembly: ResourceDesigner(..., IsApplication = true)]
    /// and maps ids to names by reflection on its nested classes (Layout, Id, Drawable, Raw,
    /// String...). The files lie in Resources/&lt;folder&gt;/ beside that assembly.
    /// </summary>
    internal static class ResourceTable
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, int> generatedIds = new Dictionary<string, int>();
        private static Type resourceClass;
        private static Dictionary<string, string> strings;
        private static int nextGeneratedId = 0x7F0F0000;

        public static Type ResourceClass
        {
            get
            {
                lock (gate)
                {
                    if (resourceClass == null)
                    {
                        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            var designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
                            if (designer != null && designer.IsApplication)
                            {
                                resourceClass = assembly.GetType(designer.FullName);
                                break;
                            }
                        }
                    }
                    return resourceClass ?? throw new InvalidOperationException("No loaded assembly has [assembly: Android.Runtime.ResourceDesigner(..., IsApplication = true)]");
                }
            }
        }

        public static string AppDirectory
        {
            get { return global::System.IO.Path.GetDirectoryName(ResourceClass.Assembly.Location); }
        }

        public static string KindOf(string type)
        {
            switch (type)
            {
                case "anim": return "Animation";
                default: return char.ToUpperInvariant(type[0]) + type.Substring(1);
            }
        }

        private static string FolderOf(string kind)
        {
            return kind == "Animation" ? "anim" : kind.ToLowerInvariant();
        }

        private static IEnumerable<FieldInfo> Fields(string kind)
        {
            var nested = ResourceClass.GetNestedType(kind);
            return nested == null ? Enumerable.Empty<FieldInfo>() : nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int));
        }

        /// <summary>
        /// The id of a resource; 0 when the Resource class has no such field.
        /// </summary>
        public static int FindId(string kind, string name)
        {
            var field = Fields(kind).FirstOrDefault(f => f.Name == name);
            if (field != null)
                return (int)field.GetValue(null);
            lock (gate)
            {
                return kind == "Id" && generatedIds.TryGetValue(name, out var id) ? id : 0;
            }
        }

        /// <summary>
        /// The id of "@+id/name": the Resource.Id field, or a new id kept for that name.
        /// </summary>
        public static int GetId(string name)
        {
            var id = FindId("Id", name);
            if (id != 0)
                return id;
            lock (gate)
            {
                id = nextGeneratedId++;
                generatedIds[name] = id;
                return id;
            }
        }

        public static string GetName(string kind, int id)
        {
            var field = Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id);
            if (field != null)
                return field.Name;
            lock (gate)
            {
                return kind == "Id" ? generatedIds.FirstOrDefault(kv => kv.Value == id).Key : null;
            }
        }

        public static string GetEntryName(int id)
        {
            foreach (var nested in ResourceClass.GetNestedTypes())
            {
                var name = GetName(nested.Name, id);
                if (name != null)
                    return name;
            }
            lock (gate)
            {
                return generatedIds.FirstOrDefault(kv => kv.Value == id).Key;
            }
        }

        /// <summary>
        /// Resources/&lt;folder&gt;/&lt;name&gt;.&lt;any extension&gt; for the resource id.
        /// </summary>
        public static string GetFile(string kind, int id)
        {
            var name = GetName(kind, id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind);
            return GetFile(kind, name);
        }

        public static string GetFile(string kind, string name)
        {
            var folder = global::System.IO.Path.Combine(AppDirectory, "Resources", FolderOf(kind));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => global::System.IO.Path.GetFileNameWithoutExtension(f) == name) : null;
            return file ?? throw new Resources.NotFoundException("File Resources/" + FolderOf(kind) + "/" + name + ".* not found");
        }

        /// <summary>
        /// A string from Resources/values/strings.xml.
        /// </summary>
        public static string GetString(string name)
        {
            lock (gate)
            {
                if (strings == null)
                {
                    var path = global::System.IO.Path.Combine(AppDirectory, "Resources", "values", "strings.xml");
                    strings = File.Exists(path)
                        ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                        : new Dictionary<string, string>();
                }
                return strings.TryGetValue(name, out var value) ? value : throw new Resources.NotFoundException("String resource " + name + " not found");
            }
        }
    }
}
