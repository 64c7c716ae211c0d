// Stand-in for Mono.Android's Android.Content.PM (package manager, configuration-change and orientation enums) and Android.Content.Res (resources, configuration).
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        UiMode = 0x200,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        readonly string packageName;
        readonly string versionName;

        public PackageManager(string packageName, string versionName)
        {
            this.packageName = packageName;
            this.versionName = versionName;
        }

        /// <summary>
        /// Unknown packages throw ArgumentException here, where Android throws
        /// PackageManager.NameNotFoundException; flags are ignored.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != this.packageName)
            {
                throw new ArgumentException("Package not found: " + packageName);
            }
            return new PackageInfo { VersionName = versionName };
        }
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        TypeNormal = 0x01,
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30
    }

    public class Configuration
    {
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;

        public int SmallestScreenWidthDp { get; set; } = 360;
    }

    public class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }
}
