// Replacement for the AndroidLib library (RegawMOD.Android): signs update zips with the JDK's
// jarsigner and a key that keytool makes once (kept in the user's application data folder).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;

namespace RegawMOD.Android
{
    public static class Signer
    {
        private const string Alias = "updatezip";
        private const string Password = "updatezip";
        private static readonly object keyLock = new object();

        /// <summary>
        /// Signs the zip into "&lt;name&gt;_signed.zip" beside it; true on success.
        /// </summary>
        public static bool SignUpdateZip(string updateZipPath)
        {
            if (!File.Exists(updateZipPath))
                return false;
            string keyStore = KeyStore();
            if (keyStore == null)
                return false;
            string signed = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(updateZipPath)),
                Path.GetFileNameWithoutExtension(updateZipPath) + "_signed.zip");
            // The zip's old signature files would not match the new one, so they are left out before signing.
            using (ZipFile zip = ZipFile.Read(updateZipPath))
            {
                zip.RemoveEntries(zip.Entries.Where(e => Regex.IsMatch(e.FileName, @"^META-INF/(MANIFEST\.MF|[^/]+\.(SF|RSA|DSA))$")).ToList());
                zip.Save(signed);
            }
            int exit = Tool.Run("jarsigner", string.Format("-keystore \"{0}\" -storepass {1} -keypass {1} \"{2}\" {3}",
                keyStore, Password, signed, Alias), out _, out _);
            return exit == 0 && File.Exists(signed);
        }

        private static string KeyStore()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RegawMOD.Android");
            string keyStore = Path.Combine(dir, "updatezip.keystore");
            lock (keyLock)
            {
                if (File.Exists(keyStore))
                    return keyStore;
                Directory.CreateDirectory(dir);
                string made = keyStore + "." + Guid.NewGuid().ToString("N");
                int exit = Tool.Run("keytool", string.Format("-genkeypair -keystore \"{0}\" -storepass {1} -keypass {1} -alias {2} " +
                    "-keyalg RSA -keysize 2048 -validity 10000 -dname \"CN=Update Zip Signer\"", made, Password, Alias), out _, out _);
                if (exit != 0 || !File.Exists(made))
                    return null;
                try
                {
                    File.Move(made, keyStore);
                }
                catch (IOException)
                {
                    File.Delete(made);
                }
                return keyStore;
            }
        }
    }
}
