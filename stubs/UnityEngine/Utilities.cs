// Stand-in for Unity's small utility classes: ColorUtility, RectTransformUtility, JsonUtility,
// GUIUtility, ScreenCapture, SystemInfo, QualitySettings and TouchScreenKeyboard (a device with no
// on-screen keyboard and nothing on screen to capture).
using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ColorUtility
    {
        static readonly string[] s_Names = { "red", "cyan", "blue", "darkblue", "lightblue", "purple", "yellow", "lime", "fuchsia", "white", "silver", "grey", "black", "orange", "brown", "maroon", "green", "olive", "navy", "teal", "aqua", "magenta" };
        static readonly uint[] s_Values = { 0xFF0000FF, 0x00FFFFFF, 0x0000FFFF, 0x0000A0FF, 0xADD8E6FF, 0x800080FF, 0xFFFF00FF, 0x00FF00FF, 0xFF00FFFF, 0xFFFFFFFF, 0xC0C0C0FF, 0x808080FF, 0x000000FF, 0xFFA500FF, 0xA52A2AFF, 0x800000FF, 0x008000FF, 0x808000FF, 0x000080FF, 0x008080FF, 0x00FFFFFF, 0xFF00FFFF };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1f, 1f, 1f, 1f);
            if (string.IsNullOrEmpty(htmlString))
                return false;
            if (htmlString[0] != '#')
            {
                int index = Array.IndexOf(s_Names, htmlString.ToLowerInvariant());
                if (index < 0)
                    return false;
                color = FromRgba(s_Values[index]);
                return true;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = string.Empty;
                foreach (char c in hex)
                    wide += new string(c, 2);
                hex = wide;
            }
            if (hex.Length == 6)
                hex += "FF";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint rgba))
                return false;
            color = FromRgba(rgba);
            return true;
        }

        static Color FromRgba(uint v)
        {
            return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }
    }

    public sealed class RectTransformUtility
    {
        // A screen-space overlay canvas (no camera) has its world space in screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            // Where the ray meets the rect's plane.
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
                return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.GetPoint(t);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
                return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public static class JsonUtility
    {
        // The fields Unity serializes, as JSON.
        sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new System.Collections.Generic.List<MemberInfo>();
                foreach (FieldInfo f in SerializedDefaults.SerializedFields(objectType))
                {
                    // Fields holding a UnityEngine.Object are left out of the JSON here. Unity
                    // writes such a reference by recording the referenced object's instance ID.
                    if (!typeof(Object).IsAssignableFrom(f.FieldType))
                        members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return string.Empty;
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
    }

    public class GUIUtility
    {
        // The clipboard of the stand-in's process.
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public class ScreenCapture
    {
        // Nothing is drawn: the capture is a clear texture of the screen's size.
        public static Texture2D CaptureScreenshotAsTexture() { return CaptureScreenshotAsTexture(1); }

        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int s = Math.Max(1, superSize);
            return new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false);
        }
    }

    public enum NPOTSupport
    {
        None = 0,
        Restricted = 1,
        Full = 2,
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// Each value is fixed in this stub. Unity reports the running device's model, identifier
        /// and capabilities.
        /// </summary>
        public static string deviceModel { get { return "Program"; } }
        public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static bool supports3DTextures { get { return true; } }
        public static bool supportsGyroscope { get { return false; } }
    }

    public sealed class QualitySettings
    {
        /// <summary>
        /// Only stored. Setting it changes no frame pacing, unlike Unity, where it sets how many
        /// vertical blanks pass between frames.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }

    public sealed class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
        public static bool isSupported { get { return false; } }
    }
}
