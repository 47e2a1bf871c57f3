// Stand-in for Xamarin.Essentials 1.8.1: the camera (writes a small one-colour PNG to CacheDirectory)
// and permissions that the phone's user has all granted.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        private static readonly byte[] _photo = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mO4MTsLK2IYWhIAs/p3QTIxnCsAAAAASUVORK5CYII=");

        private static int _count;

        /// <summary>
        /// The options are ignored and the same fixed image is written on each call, so the result
        /// is never null, unlike the real picker, which returns null when the user cancels.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            string path;
            do
            {
                path = Path.Combine(FileSystem.CacheDirectory, $"photo-{Interlocked.Increment(ref _count)}.png");
            }
            while (File.Exists(path));
            File.WriteAllBytes(path, _photo);
            Console.WriteLine("[phone] camera " + path);
            return Task.FromResult(new FileResult(path));
        }
    }

    public class MediaPickerOptions
    {
    }

    public abstract class FileBase
    {
        internal FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }

    public static class Permissions
    {
        /// <summary>
        /// Granted for every permission, without asking the platform.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public abstract class BasePermission
        {
        }

        public class BasePlatformPermission : BasePermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted,
    }
}
