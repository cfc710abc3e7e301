// Stand-in for the NativeGallery plugin (the device's photo gallery): a plain stand-in; there is no gallery here, so nothing is saved.
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Granted
    }

    public delegate void MediaSaveCallback(bool success, string path);

    public static Permission CheckPermission(bool readPermissionOnly)
    {
        return Permission.Granted;
    }

    public static Permission RequestPermission(bool readPermissionOnly)
    {
        return Permission.Granted;
    }

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback)
    {
        Debug.Log("[NativeGallery] SaveImageToGallery " + album + "/" + filename);
        callback?.Invoke(false, null);
        return Permission.Granted;
    }
}
