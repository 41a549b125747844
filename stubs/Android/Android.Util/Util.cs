// Stand-in for the Android platform (not Mono.Android): logcat, display metrics, units and attribute sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Util
{
    /// <summary>
    /// Writes logcat lines to the console, as "D/tag: message".
    /// </summary>
    public static class Log
    {
        private static readonly object consoleLock = new object();

        public static int Debug(string tag, string msg)
        {
            return Write('D', tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return Write('I', tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return Write('E', tag, msg);
        }

        private static int Write(char level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            lock (consoleLock)
            {
                Console.WriteLine(line);
            }
            // Returns the character count of the console line; Android returns the number of bytes
            // written to the log.
            return line.Length;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    /// <summary>
    /// The stand-in's screen: landscape, 1280x720 px at density 2.0 (xhdpi).
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1280;

        public int HeightPixels { get; set; } = 720;

        public float Density { get; set; } = 2.0f;

        public float ScaledDensity { get; set; } = 2.0f;

        public float Xdpi { get; set; } = 320f;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                // Any other unit, not only Px, returns the value unchanged; Android returns 0 for
                // a unit it does not know.
                default:
                    return value;
            }
        }
    }

    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>
    /// The attributes of one layout XML element; the android: ones are read by name, and
    /// resource references (@id, @drawable, @string, dimensions) are resolved on demand.
    /// </summary>
    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private readonly List<(string Namespace, string Name, string Value)> attributes;

        public AttributeSet(List<(string Namespace, string Name, string Value)> attributes)
        {
            this.attributes = attributes;
        }

        public int AttributeCount
        {
            get { return attributes.Count; }
        }

        public string GetAttributeName(int index)
        {
            return attributes[index].Name;
        }

        public string GetAttributeValue(int index)
        {
            return attributes[index].Value;
        }

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var attribute in attributes)
            {
                if (attribute.Name == name && (namespaceUri == null || attribute.Namespace == namespaceUri))
                    return attribute.Value;
            }
            return null;
        }

        /// <summary>
        /// An android: attribute, with @string references replaced by their text.
        /// </summary>
        public string Get(string name)
        {
            var value = GetAttributeValue(AndroidNamespace, name);
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
                return Content.Res.ResourceTable.GetString(value.Substring(8));
            return value;
        }

        public bool Has(string name)
        {
            return GetAttributeValue(AndroidNamespace, name) != null;
        }

        public int GetDimension(string name, int defaultValue)
        {
            var value = Get(name);
            return value == null ? defaultValue : ParseDimension(value);
        }

        public float GetFloat(string name, float defaultValue)
        {
            var value = Get(name);
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(string name, int defaultValue)
        {
            var value = Get(name);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool GetBool(string name, bool defaultValue)
        {
            var value = Get(name);
            return value == null ? defaultValue : value == "true";
        }

        /// <summary>
        /// "@+id/name", "@id/name" or "@android:id/name" to an id; -1 when absent.
        /// </summary>
        public int GetId(string name)
        {
            var value = Get(name);
            if (value == null)
                return -1;
            if (value.StartsWith("@android:id/", StringComparison.Ordinal))
                return (int)typeof(Android.Resource.Id).GetField(char.ToUpperInvariant(value[12]) + value.Substring(13)).GetValue(null);
            return Content.Res.ResourceTable.GetId(value.Substring(value.IndexOf('/') + 1));
        }

        public Views.GravityFlags GetGravity(string name, Views.GravityFlags defaultValue)
        {
            var value = Get(name);
            if (value == null)
                return defaultValue;
            Views.GravityFlags gravity = 0;
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "top": gravity |= Views.GravityFlags.Top; break;
                    case "bottom": gravity |= Views.GravityFlags.Bottom; break;
                    case "left": case "start": gravity |= Views.GravityFlags.Left; break;
                    case "right": case "end": gravity |= Views.GravityFlags.Right; break;
                    case "center": gravity |= Views.GravityFlags.Center; break;
                    case "center_vertical": gravity |= Views.GravityFlags.CenterVertical; break;
                    case "center_horizontal": gravity |= Views.GravityFlags.CenterHorizontal; break;
                    case "fill": gravity |= Views.GravityFlags.Fill; break;
                    case "fill_vertical": gravity |= Views.GravityFlags.FillVertical; break;
                    case "fill_horizontal": gravity |= Views.GravityFlags.FillHorizontal; break;
                }
            }
            return gravity;
        }

        public static int ParseDimension(string value)
        {
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return Views.ViewGroup.LayoutParams.MatchParent;
                case "wrap_content":
                    return Views.ViewGroup.LayoutParams.WrapContent;
            }

            var metrics = Content.Res.Resources.System.DisplayMetrics;
            var unit = ComplexUnitType.Px;
            var number = value;
            foreach (var (suffix, suffixUnit) in new[] { ("dip", ComplexUnitType.Dip), ("dp", ComplexUnitType.Dip), ("sp", ComplexUnitType.Sp), ("px", ComplexUnitType.Px), ("pt", ComplexUnitType.Pt), ("in", ComplexUnitType.In), ("mm", ComplexUnitType.Mm) })
            {
                if (value.EndsWith(suffix, StringComparison.Ordinal))
                {
                    unit = suffixUnit;
                    number = value.Substring(0, value.Length - suffix.Length);
                    break;
                }
            }
            // Math.Round rounds halves to even, so 2.5 px gives 2 and 0.5 px gives 0; Android's
            // dimension-to-pixel conversion rounds halves away from zero (2.5 gives 3) and keeps a
            // nonzero size at least 1 px, or -1 px when negative.
            return (int)Math.Round(TypedValue.ApplyDimension(unit, float.Parse(number, CultureInfo.InvariantCulture), metrics));
        }
    }
}
