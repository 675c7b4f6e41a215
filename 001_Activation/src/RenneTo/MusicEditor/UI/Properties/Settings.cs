namespace RenneTo.MusicEditor.UI.Properties {

    /// <summary>
    /// The program's user settings, kept per user by ApplicationSettingsBase. The defaults below
    /// apply until a value is saved.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Grid lines shown between cells.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowGridLines {
            get {
                return ((bool)(this["ShowGridLines"]));
            }
            set {
                this["ShowGridLines"] = value;
            }
        }

        /// <summary>
        /// Focus moves on after a note is typed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoTab {
            get {
                return ((bool)(this["AutoTab"]));
            }
            set {
                this["AutoTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int MaxRecentDocuments {
            get {
                return ((int)(this["MaxRecentDocuments"]));
            }
            set {
                this["MaxRecentDocuments"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentDocuments {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentDocuments"]));
            }
            set {
                this["RecentDocuments"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int MaxRecentSections {
            get {
                return ((int)(this["MaxRecentSections"]));
            }
            set {
                this["MaxRecentSections"] = value;
            }
        }

        /// <summary>
        /// JSON of the recently inserted sections.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RecentSections {
            get {
                return ((string)(this["RecentSections"]));
            }
            set {
                this["RecentSections"] = value;
            }
        }

        /// <summary>
        /// Name of the chosen shortcut expansion set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedExpansionSet {
            get {
                return ((string)(this["SelectedExpansionSet"]));
            }
            set {
                this["SelectedExpansionSet"] = value;
            }
        }

        /// <summary>
        /// JSON of the main window's WindowPositionSettings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WindowPosition {
            get {
                return ((string)(this["WindowPosition"]));
            }
            set {
                this["WindowPosition"] = value;
            }
        }

        /// <summary>
        /// The docking manager's saved layout.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DockingLayout {
            get {
                return ((string)(this["DockingLayout"]));
            }
            set {
                this["DockingLayout"] = value;
            }
        }

        /// <summary>
        /// Main window position of earlier versions, read when WindowPosition is empty.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double Top {
            get {
                return ((double)(this["Top"]));
            }
            set {
                this["Top"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double Left {
            get {
                return ((double)(this["Left"]));
            }
            set {
                this["Left"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("700")]
        public double Height {
            get {
                return ((double)(this["Height"]));
            }
            set {
                this["Height"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public double Width {
            get {
                return ((double)(this["Width"]));
            }
            set {
                this["Width"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.WindowState WindowState {
            get {
                return ((global::System.Windows.WindowState)(this["WindowState"]));
            }
            set {
                this["WindowState"] = value;
            }
        }

        /// <summary>
        /// Masked XML naming the newest available version.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AvailableVersion {
            get {
                return ((string)(this["AvailableVersion"]));
            }
            set {
                this["AvailableVersion"] = value;
            }
        }

        /// <summary>
        /// Size of the section picker.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double SectionWindowWidth {
            get {
                return ((double)(this["SectionWindowWidth"]));
            }
            set {
                this["SectionWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public double SectionWindowHeight {
            get {
                return ((double)(this["SectionWindowHeight"]));
            }
            set {
                this["SectionWindowHeight"] = value;
            }
        }

        /// <summary>
        /// Cell backgrounds by cell type and focus.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFACD")]
        public global::System.Windows.Media.Color NoteFocused {
            get {
                return ((global::System.Windows.Media.Color)(this["NoteFocused"]));
            }
            set {
                this["NoteFocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFFFF")]
        public global::System.Windows.Media.Color NoteUnfocused {
            get {
                return ((global::System.Windows.Media.Color)(this["NoteUnfocused"]));
            }
            set {
                this["NoteUnfocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFE0FFFF")]
        public global::System.Windows.Media.Color TextFocused {
            get {
                return ((global::System.Windows.Media.Color)(this["TextFocused"]));
            }
            set {
                this["TextFocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFFFF")]
        public global::System.Windows.Media.Color TextUnfocused {
            get {
                return ((global::System.Windows.Media.Color)(this["TextUnfocused"]));
            }
            set {
                this["TextUnfocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFDCDCDC")]
        public global::System.Windows.Media.Color LabelFocused {
            get {
                return ((global::System.Windows.Media.Color)(this["LabelFocused"]));
            }
            set {
                this["LabelFocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFF5F5F5")]
        public global::System.Windows.Media.Color LabelUnfocused {
            get {
                return ((global::System.Windows.Media.Color)(this["LabelUnfocused"]));
            }
            set {
                this["LabelUnfocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFDCDCDC")]
        public global::System.Windows.Media.Color BlankFocused {
            get {
                return ((global::System.Windows.Media.Color)(this["BlankFocused"]));
            }
            set {
                this["BlankFocused"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFFFF")]
        public global::System.Windows.Media.Color BlankUnfocused {
            get {
                return ((global::System.Windows.Media.Color)(this["BlankUnfocused"]));
            }
            set {
                this["BlankUnfocused"] = value;
            }
        }

        /// <summary>
        /// MIDI playback: base note (an index into MidiPlayback.GetInstrumentNames) and instrument.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int BaseNoteIndexForRender {
            get {
                return ((int)(this["BaseNoteIndexForRender"]));
            }
            set {
                this["BaseNoteIndexForRender"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MidiInstrument {
            get {
                return ((int)(this["MidiInstrument"]));
            }
            set {
                this["MidiInstrument"] = value;
            }
        }
    }
}
