using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using DroidManager.Core;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// The device manager's build.prop preset lists: built-in Build.prop and user Build.prop-New,
    /// here in a temp folder of the test's own.
    /// </summary>
    public class BuildpropTests
    {
        static void Set(object o, string field, object value) =>
            typeof(BuildpropManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        /// <summary>
        /// What the constructor and RefreshLists do, minus their WPF error boxes (no WPF under Mono):
        /// point at the folder, start empty lists and parse both files with CreateList.
        /// </summary>
        static BuildpropManager Load(string folder)
        {
            var manager = (BuildpropManager)FormatterServices.GetUninitializedObject(typeof(BuildpropManager));
            Set(manager, "Built_in_Values", folder);
            Set(manager, "User_BuildProp_ValueList", Path.Combine(folder, "Build.prop-New"));
            foreach (string list in new[] { "lstKey", "lstValue", "lstNewKeys", "lstNewValues" })
                Set(manager, list, new List<string>());
            typeof(BuildpropManager).GetMethod("CreateList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] {
                new List<StringReader> { new StringReader(File.ReadAllText(Path.Combine(folder, "Build.prop-New"))),
                                         new StringReader(File.ReadAllText(Path.Combine(folder, "Build.prop"))) } });
            return manager;
        }

        [Fact]
        public void EditedPresetsReplaceTheirValuesAndAreSavedForTheNextStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dm-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "Build.prop"), "a:1\nk:x\nk:y\nb:2\n");
                File.WriteAllText(Path.Combine(folder, "Build.prop-New"), "u:1\nn:p\nv:2\n");
                BuildpropManager manager = Load(folder);
                // KeyExists matches "K" by case; the edit is refused, not thrown, and changes nothing.
                Assert.False(manager.EditExisting("K", "w"));
                // As the Edit panel's Save does: EditExisting, then SaveValues().
                Assert.True(manager.EditExisting("k", "z"));
                manager.SaveValues();
                Assert.True(manager.EditExisting("n", "r\ns"));
                manager.SaveValues();

                BuildpropManager next = Load(folder);
                Assert.Equal("1\n", next.getSpecificValue("a"));
                Assert.Equal("z\n", next.getSpecificValue("k"));
                Assert.Equal("2\n", next.getSpecificValue("b"));
                Assert.Equal("1\n", next.getSpecificValue("u"));
                Assert.Equal("r\ns\n", next.getSpecificValue("n"));
                Assert.Equal("2\n", next.getSpecificValue("v"));
                Assert.Equal(new[] { "u:1", "n:r", "n:s", "v:2" }, File.ReadAllLines(Path.Combine(folder, "Build.prop-New")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
