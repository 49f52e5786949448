// Stands in for Xamarin.Essentials: Platform, FileSystem, Permissions, Browser and Accelerometer.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// The app's private files folder: a folder of the host's. Essentials has no setter; the stand-in
    /// has one so the console and the tests choose the folder (before the app first reads it).
    /// </summary>
    public static class FileSystem
    {
        private static string appDataDirectory = Path.Combine(Path.GetTempPath(), "AndroidHost", "files");

        public static string AppDataDirectory
        {
            get
            {
                Directory.CreateDirectory(appDataDirectory);
                return appDataDirectory;
            }
            set
            {
                appDataDirectory = value;
            }
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
    }

    /// <summary>The phone holds every permission, so each is granted.</summary>
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    /// <summary>Opening a page is recorded by the host and shown on its screen.</summary>
    public static class Browser
    {
        public static Task OpenAsync(Uri uri)
        {
            AndroidHost.Host.Current?.BrowserOpened(uri.ToString());
            return Task.CompletedTask;
        }
    }

    public enum SensorSpeed
    {
        UI = 1,
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    /// <summary>
    /// The accelerometer: monitoring is started and stopped by the app; the host's `shake` raises
    /// ShakeDetected while it is monitoring.
    /// </summary>
    public static class Accelerometer
    {
        public static event EventHandler ShakeDetected;

        public static bool IsMonitoring { get; private set; }

        public static void Start(SensorSpeed sensorSpeed)
        {
            if (IsMonitoring)
            {
                throw new InvalidOperationException("Accelerometer has already been started.");
            }
            IsMonitoring = true;
        }

        public static void Stop()
        {
            IsMonitoring = false;
        }

        /// <summary>Raises ShakeDetected if monitoring; true when it did.</summary>
        internal static bool Shake()
        {
            if (!IsMonitoring)
            {
                return false;
            }
            ShakeDetected?.Invoke(null, EventArgs.Empty);
            return true;
        }

        /// <summary>A new app process starts with the sensor off and no listeners.</summary>
        internal static void Reset()
        {
            IsMonitoring = false;
            ShakeDetected = null;
        }
    }
}
