// Stand-in for the NativeGallery plug-in (outside code): saving media into the phone's gallery.
// The gallery is the folder Gallery/<album> under Application.persistentDataPath. Built into the
// game's assembly beside the plug-in's own NGPermissionCallbackAndroid (src/NativeGalleryNamespace),
// as Unity builds a plug-in's scripts together: on Android a save first asks for the storage permission
// through that callback, answered by the Android permission stand-in on another thread.
using System;
using System.IO;
using System.Threading;
using NativeGalleryNamespace;
using UnityEngine;

public static class NativeGallery
{
    /// <summary>Gets null when the file was saved, else the error text.</summary>
    public delegate void MediaSaveCallback(string error);

    const string WritePermission = "android.permission.WRITE_EXTERNAL_STORAGE";

    public static void SaveImageToGallery(byte[] mediaBytes, string album, string filename, MediaSaveCallback callback = null)
    {
        string error = null;
        if (Application.platform == RuntimePlatform.Android && RequestPermission() != 1)
        {
            error = "Permission not granted";
        }
        else
        {
            try
            {
                string folder = Path.Combine(Application.persistentDataPath, "Gallery", album);
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, filename), mediaBytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        if (callback != null)
        {
            callback(error);
        }
    }

    /// <summary>1 granted, 0 denied: waits on the lock until the phone's answer reaches the callback.</summary>
    static int RequestPermission()
    {
        object threadLock = new object();
        lock (threadLock)
        {
            NGPermissionCallbackAndroid nativeCallback = new NGPermissionCallbackAndroid(threadLock);
            new Thread(() => AndroidPermissionsManager.RequestPermission(new[] { WritePermission }, new AndroidPermissionCallback(
                granted => nativeCallback.OnPermissionResult(1), denied => nativeCallback.OnPermissionResult(0)))).Start();
            while (nativeCallback.Result == -1)
            {
                Monitor.Wait(threadLock);
            }
            return nativeCallback.Result;
        }
    }
}
