/*
 * Persists rendered card images under persistentDataPath/CardViewImageCache/<name>, with a
 * data.json index of slots and one JPEG per card. UpdateImage copies a RenderTexture into a new
 * Texture2D and records the version, hashes, size and resolution it came from, returning false
 * when all of them match so the render can be skipped. New pixels wait in dirtyTextures until Save
 * writes the JPEGs and then the index. GetImage hands back the live texture through a weak
 * reference or reloads it from disk, ExistImage checks both the stored fields and the file, and
 * Load discards the whole directory when the stored version differs.
 */
using IxmeZa;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Converters;
using ZenviRen.AssetBundle;
using Debug = UnityEngine.Debug;

using JsonProp = Newtonsoft.Json.JsonPropertyAttribute;
using JsonConv = Newtonsoft.Json.JsonConverterAttribute;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;

using Json = Newtonsoft.Json.JsonConvert;
using System.Runtime.InteropServices;

public partial class CardViewImageCache
{
    /// <summary>
    /// Raising this makes Load delete every existing cache directory on its next call and return
    /// null, forcing all images to be rendered again.
    /// </summary>
    const int CURRENT_VERSION = 3;

    const string DIR_PATH_FORMAT = "CardViewImageCache/{0}"; // {0}: name
    const string DATA_PATH_FORMAT = "CardViewImageCache/{0}/data.json"; // {0}: name
    const string FILE_PATH_FORMAT = "CardViewImageCache/{0}/{1}.jpg"; // {0}: name, {1}: key

    [JsonProp]
    public int Version { get; private set; }

    [JsonProp]
    public string Name { get; private set; }

    [JsonProp]
    public PointI ImageSize { get; private set; }

    [JsonProp]
    Dictionary<string, Slot> slots;

    /// <summary>
    /// Only pixels not yet written count as dirty; slot field changes alone do not, so Save does
    /// nothing unless a texture was drawn.
    /// </summary>
    [JsonIgnore]
    public bool IsDirty => dirtyTextures.Count > 0;

    public CardViewImageCache()
    {
        slots = new Dictionary<string, Slot>();
        dirtyTextures = new Dictionary<string, Texture2D>();
    }

    public void Init(string name, PointI imageSize, PointI margin)
    {
        // Existing slots are left as they are; only the header fields are set.
        Version = CURRENT_VERSION;
        Name = name;
        ImageSize = imageSize;
    }

    public static CardViewImageCache Load(string name)
    {
        string dataFilePath = PathEx.Combine(Application.persistentDataPath,
            string.Format(DATA_PATH_FORMAT, name));

        // A missing or empty index yields null, the same result as an outdated version.
        if (!System.IO.File.Exists(dataFilePath))
            return null;

        string json = FileEx.ReadAllText(dataFilePath);
        if (StringExtMethod.IsNullOrEmpty(json))
            return null;

        var cache = Json.DeserializeObject<CardViewImageCache>(json);
        if (cache.Version != CURRENT_VERSION)
        {
            // clear 
            var path = PathEx.Combine(Application.persistentDataPath,
                string.Format(DIR_PATH_FORMAT, name));
            // The whole directory goes, JPEGs included, since they belong to the discarded index.
            PathEx.DeleteDirectory(path);

            return null;
        }
        else
        {
            return cache;
        }
    }

    public void Save()
    {
        if (!IsDirty) return;

        try
        {
            string dirPath = PathEx.Combine(Application.persistentDataPath,
                string.Format(DIR_PATH_FORMAT, Name));
            PathEx.AssureDirectory(dirPath);

            // JPEGs are written before the index; since a JPEG can still fail to be written,
            // ExistImage and LoadTexture both check that the file exists.
            SaveTextures();

            string dataFilePath = PathEx.Combine(Application.persistentDataPath,
                string.Format(DATA_PATH_FORMAT, Name));

            var json = Json.SerializeObject(this);
            System.IO.File.WriteAllText(dataFilePath, json);

            Debug.Log("Cache saved... " + dataFilePath);
        }
        catch (System.IO.IOException exception)
        {
            // The low 16 bits of the HRESULT carry the system error code; only the two disk-space
            // codes are logged and swallowed, any other IO error is rethrown. If the exception
            // leaves SaveTextures early, dirtyTextures is not cleared and the next Save tries
            // again.
            var errorHresult = Marshal.GetHRForException(exception) & 0xFFFF;

            const int ERROR_DISK_FULL = 0x27;
            const int ERROR_DISK_RESOURCE_FAILURE = 0x70;

            if (errorHresult == ERROR_DISK_FULL || errorHresult == ERROR_DISK_RESOURCE_FAILURE)
            {
                Debug.Log("Not enough disk space, Don't save cache.");
            }
            else
            {
                throw;
            }
        }
    }

    public bool UpdateImage(string name, string version, int dataHash, int dataTranslateHash, int viewHash, CardDataImageResolution renderResolution, PointI sizeHash, RenderTexture texture)
    {
        Slot slot;

        if (slots.TryGetValue(name, out slot))
        {
            // All six fields must match to skip the draw, resolution included, so the same card
            // rendered at a higher resolution is drawn again.
            if (slot.Version == version
                && slot.DataHash == dataHash
                && slot.DataTranslateHash == dataTranslateHash
                && slot.ViewHash == viewHash
                && slot.SizeHash == sizeHash
                && slot.RenderResolution == renderResolution)
                return false;

            DrawTexture(slot, texture);

            slot.Version = version;
            slot.DataHash = dataHash;
            slot.DataTranslateHash = dataTranslateHash;
            slot.ViewHash = viewHash;
            slot.SizeHash = sizeHash;
            slot.RenderResolution = renderResolution;

            return true;
        }
        else
        {
            slot = new Slot()
            {
                Name = name,
                Version = version,
                Index = slots.Count,
                DataHash = dataHash,
                DataTranslateHash = dataTranslateHash,
                ViewHash = viewHash,
                SizeHash = sizeHash,
                RenderResolution = renderResolution,
            };

            slots.Add(name, slot);

            DrawTexture(slot, texture);

            return true;
        }
    }

    public bool GetImage(string name, out Texture2D texture)
    {
        Slot slot;

        if (slots.TryGetValue(name, out slot))
        {
            // Slots hold only a weak reference and Unity unloads textures nothing else uses, so a
            // collected or unloaded texture is reloaded from its JPEG.
            if (slot.Texture == null || !slot.Texture.IsAlive)
                texture = LoadTexture(slot);
            else
                texture = slot.Texture.Target;

            // True whenever a slot exists, even when reloading failed and texture is null.
            return true;
        }
        else
        {
            texture = null;
            return false;
        }
    }

    /// <summary>
    /// Resolution is not compared here; IsHigherOrEqualResolutionTo checks it separately.
    /// </summary>
    public bool ExistImage(string name, string version, int dataHash, int dataTranslateHash, int viewHash, PointI sizeHash)
    {
        Slot slot;

        if (slots.TryGetValue(name, out slot))
        {
            bool dataDirty = slot.Version != version
                || slot.DataHash != dataHash
                || slot.DataTranslateHash != dataTranslateHash
                || slot.ViewHash != viewHash
                || slot.SizeHash != sizeHash;

            if (dataDirty == false)
            {
                var filePath = PathEx.Combine(Application.persistentDataPath,
                    string.Format(FILE_PATH_FORMAT, Name, slot.Name));

                return System.IO.File.Exists(filePath);
            }
        }

        return false;
    }

    public bool IsHigherOrEqualResolutionTo(string name, CardDataImageResolution imageResolution)
    {
        // Compares the enum's underlying values, so the result depends on the declared order of
        // CardDataImageResolution.
        return slots.TryGetValue(name, out var slot) && slot.RenderResolution >= imageResolution;
    }

    public partial class Slot
    {
        [JsonProp]
        public string Name;

        [JsonProp]
        public string Version;

        [JsonProp]
        public int Index;

        [JsonProp]
        public int DataHash;

        [JsonProp]
        public int DataTranslateHash;

        [JsonProp]
        public int ViewHash;

        [JsonProp]
        public PointI SizeHash;

        /// <summary>
        /// Stored in JSON as the enum member's name rather than its number.
        /// </summary>
        [JsonProp, JsonConv(typeof(StringEnumConverter))]
        public CardDataImageResolution RenderResolution;
    }

    Texture2D LoadTexture(Slot slot)
    {
        // HideAndDontSave without DontUnloadUnusedAsset keeps the texture out of the scene and
        // saved assets while still letting Unity unload it once nothing references it.
        var texture = new Texture2D(ImageSize.X, ImageSize.Y, TextureFormat.RGB24, mipChain: false, linear: false) 
        { 
            hideFlags = HideFlags.HideAndDontSave & ~HideFlags.DontUnloadUnusedAsset 
        };

        slot.Texture = new IxmeZa.WeakReference<Texture2D>(texture);

        // The fact that texture exists doesn't mean its cache does.
        // Sometimes the app is quitted before the caching has completed.

        var filePath = PathEx.Combine(Application.persistentDataPath,
            string.Format(FILE_PATH_FORMAT, Name, slot.Name));

        if (!System.IO.File.Exists(filePath))
        {
            // The slot keeps its entry and stays listed, so later GetImage calls retry the load
            // and return null again.
            Debug.LogErrorFormat("Fail load textures... name = {0}, card = {1}", Name, slot.Name);
            slot.Texture = null;
            return null;
        }

        var bytes = System.IO.File.ReadAllBytes(filePath);
        // markNonReadable frees the CPU-side copy after upload, since the cache only reads pixels
        // back from textures drawn this session.
        texture.LoadImage(bytes, markNonReadable: true);

        return texture;
    }

    void DrawTexture(Slot slot, RenderTexture renderTexture)
    {
        var texture = new Texture2D(ImageSize.X, ImageSize.Y, TextureFormat.RGB24, mipChain: false, linear: false) 
        { 
            hideFlags = HideFlags.HideAndDontSave & ~HideFlags.DontUnloadUnusedAsset 
        };

        slot.Texture = new IxmeZa.WeakReference<Texture2D>(texture);

        // ReadPixels copies from the active render target, a rect of ImageSize starting at (0,0),
        // so the render texture must be at least that large.
        RenderTexture.active = renderTexture;
        {
            texture.ReadPixels(new Rect(0, 0, ImageSize.X, ImageSize.Y), 0, 0, false);
            // The texture stays readable here because SaveTextures must still encode it to JPEG.
            texture.Apply(false, false);

            // Drawing the same card twice before Save replaces the pending texture, so only the
            // newest render is written.
            dirtyTextures.AddOrUpdate(slot.Name, texture);
        }
    }

    void SaveTextures()
    {
        foreach (var pair in dirtyTextures)
        {
            var filePath = PathEx.Combine(Application.persistentDataPath,
                string.Format(FILE_PATH_FORMAT, Name, pair.Key));

            var texture = pair.Value;
            try
            {
                // If encoding throws a UnityException the card is skipped silently, yet it is
                // still removed from the pending list by the Clear below.
                var bytes = texture.EncodeToJPG();
                System.IO.File.WriteAllBytes(filePath, bytes);

                // Hint: Release texture buffer.
                texture.Apply(updateMipmaps: false, makeNoLongerReadable: true);
            }
            catch (UnityException)
            {
            }
        }

        dirtyTextures.Clear();
    }
}
