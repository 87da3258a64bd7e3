// Replacement for the AndroidLib library (RegawMOD.Android): reads an APK's badging with the Android
// Asset Packaging Tool (aapt, beside the program or on PATH).
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace RegawMOD.Android
{
    public class AAPT
    {
        public AAPT()
        {
        }

        /// <summary>
        /// Runs "aapt dump badging" on the APK; throws InvalidDataException with aapt's message
        /// when aapt cannot read it.
        /// </summary>
        public Badging DumpBadging(FileInfo source)
        {
            int exit = Tool.Run("aapt", "dump badging \"" + source.FullName + "\"", out string output, out string error);
            if (exit != 0 || !output.StartsWith("package:"))
                throw new InvalidDataException(error.Trim().Length > 0 ? error.Trim() : "aapt could not read " + source.FullName);
            return new Badging(output);
        }

        public class Badging
        {
            private static readonly Regex Value = new Regex("([A-Za-z-]+)='([^']*)'");

            internal Badging(string output)
            {
                Application = new ApplicationInfo();
                Package = new PackageInfo();
                Permissions = new List<string>();
                foreach (string raw in output.Split('\n'))
                {
                    string line = raw.TrimEnd('\r');
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                        continue;
                    string key = line.Substring(0, colon);
                    string rest = line.Substring(colon + 1);
                    var values = new Dictionary<string, string>();
                    foreach (Match m in Value.Matches(rest))
                        values[m.Groups[1].Value] = m.Groups[2].Value;
                    string single = rest.Trim().Trim('\'');
                    switch (key)
                    {
                        case "package":
                            Package.Name = Get(values, "name");
                            Package.VersionCode = Get(values, "versionCode");
                            Package.VersionName = Get(values, "versionName");
                            break;
                        case "sdkVersion":
                            SdkVersion = single;
                            break;
                        case "targetSdkVersion":
                            TargetSdkVersion = single;
                            break;
                        case "uses-permission":
                            Permissions.Add(values.ContainsKey("name") ? values["name"] : single);
                            break;
                        case "application-label":
                            if (string.IsNullOrEmpty(Application.Label))
                                Application.Label = single;
                            break;
                        case "application":
                            if (Get(values, "label").Length > 0)
                                Application.Label = Get(values, "label");
                            Application.Icon = Get(values, "icon");
                            break;
                    }
                }
            }

            public ApplicationInfo Application { get; }

            public PackageInfo Package { get; }

            public string SdkVersion { get; private set; }

            public string TargetSdkVersion { get; private set; }

            public List<string> Permissions { get; }

            private static string Get(Dictionary<string, string> values, string key)
            {
                return values.TryGetValue(key, out string value) ? value : "";
            }

            public class ApplicationInfo
            {
                public string Label { get; internal set; }

                public string Icon { get; internal set; }
            }

            public class PackageInfo
            {
                public string Name { get; internal set; }

                public string VersionCode { get; internal set; }

                public string VersionName { get; internal set; }
            }
        }
    }
}
