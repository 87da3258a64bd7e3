/*
 * Holds the program's persistent user settings and exposes them through one shared instance,
 * AppSettings.Default. Each property reads and writes the base class's indexer under a key equal
 * to its own name, so the value is typed, stored and saved as that property's setting. Values
 * start from the DefaultSettingValue strings, which the base class converts to the property's
 * type. Before every save, OnSettingsSaving turns values still at their default into explicit
 * values, so the saved file carries them. Other code, such as the WiFi window, reads paths like
 * PullDirectory from Default and has to handle the "-1" default itself.
 */
using System.ComponentModel;
using System.Configuration;

namespace DroidManager
{
    /// <summary>
    /// The program's settings, laid out like a settings-designer class. Every setting is user-scoped,
    /// so what one start saves the next one reads. "-1" in a path setting means it is not set yet.
    /// </summary>
    internal sealed class AppSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Created once when the type is first used; the cast back to AppSettings works because
        /// Synchronized returns the instance it is given, now marked for synchronized access, so
        /// every caller shares this one object.
        /// </summary>
        private static AppSettings defaultInstance = (AppSettings)Synchronized(new AppSettings());

        public static AppSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings file writes a value still at its default as empty, which the next start
        /// reads back instead of the default; giving such values explicitly saves the default itself.
        /// </summary>
        protected override void OnSettingsSaving(object sender, CancelEventArgs e)
        {
            // The self-assignment is not a no-op: the PropertyValue setter clears
            // UsingDefaultValue and marks the value dirty, so the provider writes the default out
            // like any changed value.
            foreach (SettingsPropertyValue value in PropertyValues)
                if (value.UsingDefaultValue) value.PropertyValue = value.PropertyValue;
            // Runs last so that SettingsSaving handlers see the values already made explicit, and
            // a handler that cancels the save still stops it.
            base.OnSettingsSaving(sender, e);
        }

        /// <summary>
        /// The indexer key must match the property name exactly, because the base class registers
        /// each setting under its property's name; a misspelled key fails at run time, not at
        /// compile time.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int AdbConnectionMode
        {
            // An unboxing cast: it works because the stored value takes the property's type, here
            // int, converted from the default "0".
            get { return (int)this["AdbConnectionMode"]; }
            set { this["AdbConnectionMode"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AlertonNandroidFinish
        {
            get { return (bool)this["AlertonNandroidFinish"]; }
            set { this["AlertonNandroidFinish"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoCheckforUpdates
        {
            get { return (bool)this["AutoCheckforUpdates"]; }
            set { this["AutoCheckforUpdates"] = value; }
        }

        /// <summary>
        /// Defaults to an empty string, unlike ItemTitle below, whose default is "-1".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string BackupTitle
        {
            get { return (string)this["BackupTitle"]; }
            set { this["BackupTitle"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public int BatteryStatesRefreshTime
        {
            get { return (int)this["BatteryStatesRefreshTime"]; }
            set { this["BatteryStatesRefreshTime"] = value; }
        }

        /// <summary>
        /// "-1" is the not-set marker that the class summary describes, so callers have to check
        /// for it before using this as a path.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public string ChangeLogFile
        {
            get { return (string)this["ChangeLogFile"]; }
            set { this["ChangeLogFile"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CheckRoot
        {
            get { return (bool)this["CheckRoot"]; }
            set { this["CheckRoot"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ContinueMake
        {
            get { return (bool)this["ContinueMake"]; }
            set { this["ContinueMake"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CustomMessage
        {
            get { return (string)this["CustomMessage"]; }
            set { this["CustomMessage"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public string DefaultAPPBackupDir
        {
            get { return (string)this["DefaultAPPBackupDir"]; }
            set { this["DefaultAPPBackupDir"] = value; }
        }

        /// <summary>
        /// Defaults to "/", a real path, rather than the "-1" marker that the other path settings
        /// use.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("/")]
        public string DefaultDirectory
        {
            get { return (string)this["DefaultDirectory"]; }
            set { this["DefaultDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("en")]
        public string DefaultLanguage
        {
            get { return (string)this["DefaultLanguage"]; }
            set { this["DefaultLanguage"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableAnimation
        {
            get { return (bool)this["EnableAnimation"]; }
            set { this["EnableAnimation"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableTracking
        {
            get { return (bool)this["EnableTracking"]; }
            set { this["EnableTracking"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Executable_Path
        {
            get { return (string)this["Executable_Path"]; }
            set { this["Executable_Path"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ExportDir
        {
            get { return (string)this["ExportDir"]; }
            set { this["ExportDir"] = value; }
        }

        /// <summary>
        /// The int defaults to 0 because "0" is converted to the property's type; the name is kept
        /// as it stands, since it is also the stored key.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ExtractionChoise
        {
            get { return (int)this["ExtractionChoise"]; }
            set { this["ExtractionChoise"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool isCustomMessageSet
        {
            get { return (bool)this["isCustomMessageSet"]; }
            set { this["isCustomMessageSet"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool isInitDone
        {
            get { return (bool)this["isInitDone"]; }
            set { this["isInitDone"] = value; }
        }

        /// <summary>
        /// Uses the "-1" default of the path settings even though it is a title, so an unset value
        /// is "-1" rather than empty.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public string ItemTitle
        {
            get { return (string)this["ItemTitle"]; }
            set { this["ItemTitle"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NavigateToLogFolder
        {
            get { return (bool)this["NavigateToLogFolder"]; }
            set { this["NavigateToLogFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool OpenPullDirectory
        {
            get { return (bool)this["OpenPullDirectory"]; }
            set { this["OpenPullDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ParentDir
        {
            get { return (string)this["ParentDir"]; }
            set { this["ParentDir"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Permissions
        {
            get { return (string)this["Permissions"]; }
            set { this["Permissions"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ProjectTitle
        {
            get { return (string)this["ProjectTitle"]; }
            set { this["ProjectTitle"] = value; }
        }

        /// <summary>
        /// The WiFi window opens this folder at load only if Directory.Exists accepts it; "-1" is
        /// checked as a relative path and normally does not exist, so the drive list is shown
        /// instead.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public string PullDirectory
        {
            get { return (string)this["PullDirectory"]; }
            set { this["PullDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RememberExtractionChoise
        {
            get { return (bool)this["RememberExtractionChoise"]; }
            set { this["RememberExtractionChoise"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RunAtStartup
        {
            get { return (bool)this["RunAtStartup"]; }
            set { this["RunAtStartup"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowHiddenFiles
        {
            get { return (bool)this["ShowHiddenFiles"]; }
            set { this["ShowHiddenFiles"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowParentDir
        {
            get { return (bool)this["ShowParentDir"]; }
            set { this["ShowParentDir"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SortBySize
        {
            get { return (bool)this["SortBySize"]; }
            set { this["SortBySize"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TarExtractDir
        {
            get { return (string)this["TarExtractDir"]; }
            set { this["TarExtractDir"] = value; }
        }

        /// <summary>
        /// Default "0"; like every int setting here, the getter's cast relies on the value having
        /// been stored as an int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int UpdateChannel
        {
            get { return (int)this["UpdateChannel"]; }
            set { this["UpdateChannel"] = value; }
        }

        /// <summary>
        /// Keeps the "-1" not-set marker until some code assigns a folder.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public string WorkingDirectory
        {
            get { return (string)this["WorkingDirectory"]; }
            set { this["WorkingDirectory"] = value; }
        }
    }
}
