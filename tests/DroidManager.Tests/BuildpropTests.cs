using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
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
        /// point at the folder, start empty lists and queue CreateList on the thread pool to parse
        /// both files; the manager is returned while CreateList may still be running.
        /// </summary>
        static BuildpropManager Load(string folder)
        {
            var manager = (BuildpropManager)FormatterServices.GetUninitializedObject(typeof(BuildpropManager));
            Set(manager, "Built_in_Values", folder);
            Set(manager, "User_BuildProp_ValueList", Path.Combine(folder, "Build.prop-New"));
            Set(manager, "listsReady", new ManualResetEvent(false));
            foreach (string list in new[] { "lstKey", "lstValue", "lstNewKeys", "lstNewValues" })
                Set(manager, list, new List<string>());
            MethodInfo createList = typeof(BuildpropManager).GetMethod("CreateList", BindingFlags.NonPublic | BindingFlags.Instance);
            ThreadPool.QueueUserWorkItem(readers => createList.Invoke(manager, new[] { readers }),
                new List<StringReader> { new StringReader(File.ReadAllText(Path.Combine(folder, "Build.prop-New"))),
                                         new StringReader(File.ReadAllText(Path.Combine(folder, "Build.prop"))) });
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

        [Fact]
        public void KeysAskedForWhileTheFilesAreStillBeingReadAreFound()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dm-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var builtIn = new List<string>();
                for (int i = 0; i < 50000; i++)
                    builtIn.Add("key" + i + ":" + i);
                File.WriteAllLines(Path.Combine(folder, "Build.prop"), builtIn);
                File.WriteAllText(Path.Combine(folder, "Build.prop-New"), "");
                // As the device window does on opening: the lists are asked for straight after
                // the constructor has queued their reading.
                BuildpropManager manager = Load(folder);
                Assert.Equal("49999\n", manager.getSpecificValue("key49999"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
