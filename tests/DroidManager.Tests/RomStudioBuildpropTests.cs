using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DroidManager.Custom_Rom_Studio.Core.BuildProp;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// The ROM studio's build.prop preset lists: built-in Build.prop and user Build.prop-New, here in
    /// a temp folder of the test's own.
    /// </summary>
    public class RomStudioBuildpropTests
    {
        static void Set(object o, string field, object value) =>
            typeof(BuildpropManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        static StringReader Read(string file) => new StringReader(File.Exists(file) ? File.ReadAllText(file) : "");

        /// <summary>
        /// What the constructor and RefreshLists do, minus their WPF error boxes (no WPF under Mono):
        /// point at the folder, start empty lists and parse both files with CreateList.
        /// </summary>
        static BuildpropManager Load(string folder)
        {
            var manager = (BuildpropManager)FormatterServices.GetUninitializedObject(typeof(BuildpropManager));
            Set(manager, "userValuesPath", Path.Combine(folder, "Build.prop-New"));
            Set(manager, "builtInValuesPath", Path.Combine(folder, "Build.prop"));
            foreach (string list in new[] { "lstKey", "lstValue", "lstNewKeys", "lstNewValues" })
                Set(manager, list, new List<string>());
            typeof(BuildpropManager).GetMethod("CreateList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] {
                new List<StringReader> { Read(Path.Combine(folder, "Build.prop-New")), Read(Path.Combine(folder, "Build.prop")) } });
            return manager;
        }

        [Fact]
        public void NewEditedAndDeletedPresetsAreLookedUpAndLastIntoTheNextStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dm-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Empty folder, as the constructor leaves it on a fresh PC.
                BuildpropManager manager = Load(folder);
                // New Value's Save: KeyExists, then SaveValues(key, value).
                Assert.False(manager.KeyExists("General Performance"));
                Assert.True(manager.SaveValues("General Performance", "debug.sf.hw=1\ndalvik.vm.heapsize=48m"));
                Assert.True(manager.SaveValues("Tcp", "net.a=1"));
                Assert.True(manager.SaveValues("Last", "x=1"));
                Assert.True(manager.KeyExists("Tcp"));
                // Edit Value's Save: EditExisting, then SaveValues(); Delete Value: DeleteKey.
                Assert.True(manager.EditExisting("Tcp", "net.b=2\nnet.c=3\n"));
                manager.SaveValues();
                manager.DeleteKey("Last");
                Assert.False(manager.EditExisting("Missing", "y=1"));

                BuildpropManager next = Load(folder);
                Assert.Equal("debug.sf.hw=1\ndalvik.vm.heapsize=48m\n", next.getSpecificValue("General Performance"));
                Assert.Equal("net.b=2\nnet.c=3\n", next.getSpecificValue("Tcp"));
                Assert.False(next.KeyExists("Last"));

                // Built-in presets: an edit replaces the key's values where the key is, and is saved.
                File.WriteAllText(Path.Combine(folder, "Build.prop"), "a:1\nk:x\nk:y\nb:2\n");
                next = Load(folder);
                // KeyExists matches "K" by case; the edit is refused, not thrown, and changes nothing.
                Assert.False(next.EditExisting("K", "w\n"));
                Assert.True(next.EditExisting("k", "z\n"));
                next.SaveValues();
                BuildpropManager third = Load(folder);
                Assert.Equal("1\n", third.getSpecificValue("a"));
                Assert.Equal("z\n", third.getSpecificValue("k"));
                Assert.Equal("2\n", third.getSpecificValue("b"));
                Assert.Equal("net.b=2\nnet.c=3\n", third.getSpecificValue("Tcp"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
