using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using RenneTo.MusicEditor.Core;
using RenneTo.MusicEditor.UI.Properties;

namespace CyteTro.Sections
{
  #pragma warning disable 1591

  internal sealed partial class EditSectionWindow : Window
  {
    private static readonly Dictionary<string, MusicSection> _generalSections;
    private static readonly Dictionary<string, MusicSection> _basicSections;
    private static readonly Dictionary<string, MusicSection> _chapuSections;
    private static readonly Dictionary<string, MusicSection> _allSections;
    private static readonly EditSectionWindow.SectionName[] _allNames;
    private static StringBuilder BadFiles;
    private MainWindow _mainWindow;
    private EditSectionWindow.SectionTab _selectedTab;
    private MusicSection _musicSection;


    public static MusicSection BlankLine
    {
      get
      {
        return EditSectionWindow._generalSections["blankline"];
      }
    }

    public MusicSection MusicSection
    {
      get
      {
        return this._musicSection;
      }
      protected set
      {
        this._musicSection = value;
      }
    }

    static EditSectionWindow()
    {
      _generalSections = new Dictionary<string, MusicSection>();
      _basicSections = new Dictionary<string, MusicSection>();
      _chapuSections = new Dictionary<string, MusicSection>();
      _allSections = new Dictionary<string, MusicSection>();
      BadFiles = new StringBuilder();
      string procedure = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      if (procedure == null)
        procedure = string.Empty;
      string str1 = procedure + "\\Sections";
      bool flag = Directory.Exists(str1);
      AppLogger.DebugMasked(string.Format(StringPool.Get(1456), (object) flag, (object) str1), false);
      if (flag)
      {
        EditSectionWindow.LoadSections(str1 + "\\General", EditSectionWindow._generalSections);
        EditSectionWindow.LoadSections(str1 + StringPool.Get(1532), EditSectionWindow._chapuSections);
        EditSectionWindow.LoadBasicSections(str1);
      }
      if (!EditSectionWindow._generalSections.ContainsKey("blankline"))
      {
        MusicSection blankLineSection = new MusicSection("blankline", 1, new[] { 1d });
        MusicCell blankLineCell = new MusicCell();
        blankLineCell.CellType = MusicCellType.Note;
        blankLineCell.Alignment = HorizontalAlignment.Center;
        blankLineCell.AllowAutoTab = true;
        blankLineCell.TabToSameCellType = true;
        blankLineSection.AddCell(blankLineCell, ConstantPool.ReadInt32(428), ConstantPool.ReadInt32(432));
        EditSectionWindow._generalSections.Add(blankLineSection.Name, blankLineSection);
      }
      if (flag)
      {
        if (0 == EditSectionWindow.BadFiles.Length)
          EditSectionWindow.BadFiles = null;
        else
          AppLogger.DebugMasked(StringPool.Get(1577) + EditSectionWindow.BadFiles.ToString(), false);
      }
      EditSectionWindow._allNames = EditSectionWindow._allSections.Keys.Select(name => new EditSectionWindow.SectionName(name)).ToArray();
    }

    public EditSectionWindow(MainWindow mainWindow)
    {
      if (EditSectionWindow.BadFiles != null && EditSectionWindow.BadFiles.Length > 0)
      {
        EditSectionWindow.BadFiles.Insert(0, StringPool.Get(1612));
        string badFiles = EditSectionWindow.BadFiles.ToString();
        EditSectionWindow.BadFiles = null;
        MessageBox.Show(this, badFiles, StringPool.Get(1711), MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      this.InitializeComponent();
      this.DataContext = mainWindow;
      this._mainWindow = mainWindow;
      this.Width = Math.Max(Settings.Default.SectionWindowWidth, this.MinWidth);
      this.Height = Math.Max(Settings.Default.SectionWindowHeight, this.MinHeight);
    }

    private static void LoadSections(string folder, Dictionary<string, MusicSection> sections)
    {
      foreach (string file in Directory.EnumerateFiles(folder, StringPool.Get(1045), SearchOption.TopDirectoryOnly))
      {
        try
        {
          MusicSection section = HashedFileStore.LoadFromFile<MusicSection>(file);
          sections.Add(section.Name, section);
          EditSectionWindow._allSections.Add(section.Name, section);
        }
        catch (Exception ex)
        {
          EditSectionWindow.BadFiles.AppendLine(file);
          AppLogger.DebugException(file, ex);
        }
      }
    }

    private static void LoadBasicSections(string folder)
    {
      Regex regex = new Regex(StringPool.Get(1056), RegexOptions.IgnoreCase);
      foreach (string file in Directory.EnumerateFiles(folder + StringPool.Get(1222), StringPool.Get(1045), SearchOption.TopDirectoryOnly))
      {
        try
        {
          MusicSection section = HashedFileStore.LoadFromFile<MusicSection>(file);
          string fileName = Path.GetFileNameWithoutExtension(file);
          Match match = regex.Match(fileName);
          if (match.Success)
          {
            GroupCollection groups = match.Groups;
            string key = groups[StringPool.Get(1247)].Value;
            string name = groups[StringPool.Get(1270)].Value;
            section.Name = name;
            EditSectionWindow._basicSections.Add(key, section);
            EditSectionWindow._allSections.Add(name, section);
          }
        }
        catch (Exception ex)
        {
          EditSectionWindow.BadFiles.AppendLine(file);
          AppLogger.DebugException(file, ex);
        }
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      Settings.Default.SectionWindowWidth = this.Width;
      Settings.Default.SectionWindowHeight = this.Height;
      Settings.Default.Save();
      base.OnClosing(e);
    }

    private void HandleOkClick(object sender, RoutedEventArgs e)
    {
      if (this._selectedTab == EditSectionWindow.SectionTab.Basic)
        this.MusicSection = this.GetSelectedBasicSection().Clone(true);
      else
        this.MusicSection = this.GetSelectedSection().Clone(true);
      this.DialogResult = new bool?(true);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      EditSectionWindow.FillList(this.GeneralTabSectionsListView, EditSectionWindow._generalSections.Keys.OrderBy(name => name), true);
      EditSectionWindow.FillList(this.ChapuTabChapuListView, EditSectionWindow._chapuSections.Keys.OrderBy(name => name), true);
      ListView namesListView = this.AllNamesListView;
      IEnumerable<string> keys = (IEnumerable<string>) EditSectionWindow._allSections.Keys;
      IOrderedEnumerable<string> orderedEnumerable = keys.OrderBy(name => name);
      EditSectionWindow.FillList(namesListView, (IEnumerable<string>) orderedEnumerable, true);
      EditSectionWindow.FillList(this.RecentNamesListView, this._mainWindow.openFiles.Select(section => section.Name), true);
      this.GeneralBasicChapuAllTabControl.SelectedIndex = 0;
    }

    private static void FillList(ListView listView, IEnumerable<string> names, bool clear = false)
    {
      ItemCollection items = listView.Items;
      if (clear && items.Count > 0)
        items.Clear();
      foreach (string name in names)
      {
        items.Add((object) name);
      }
      listView.SelectedIndex = items.Count > 0 ? 0 : -1;
    }

    private void ShowPreview(MusicSection section)
    {
      this.Preview.Children.Clear();
      if (section == null)
        return;
      this.Preview.Children.Add(section.BuildGridElement(new SectionGridBuilder.GridBuildOptions()));
    }

    private void HandleListSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleListMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Left)
        return;
      this.MusicSection = this.GetSelectedSection().Clone(true);
      this.DialogResult = new bool?(true);
    }

    private MusicSection GetSelectedSection()
    {
      MusicSection musicSection = null;
      switch (this._selectedTab)
      {
        case EditSectionWindow.SectionTab.General:
          if (this.GeneralTabSectionsListView.SelectedIndex < 0)
            return (MusicSection) null;
          string key1 = this.GeneralTabSectionsListView.SelectedItem.ToString();
          musicSection = EditSectionWindow._generalSections[key1];
          break;
        case EditSectionWindow.SectionTab.Chapu:
          if (this.ChapuTabChapuListView.SelectedIndex < 0)
            return (MusicSection) null;
          string key2 = this.ChapuTabChapuListView.SelectedItem.ToString();
          musicSection = EditSectionWindow._chapuSections[key2];
          break;
        case EditSectionWindow.SectionTab.Recent:
          if (this.RecentNamesListView.SelectedIndex < 0)
            return (MusicSection) null;
          string selectedName = this.RecentNamesListView.SelectedItem.ToString();
          musicSection = this._mainWindow.openFiles.Find(section => string.Equals(section.Name, selectedName, StringComparison.CurrentCultureIgnoreCase));
          break;
        case EditSectionWindow.SectionTab.All:
          if (this.AllNamesListView.SelectedIndex < 0)
            return (MusicSection) null;
          string key3 = this.AllNamesListView.SelectedItem.ToString();
          musicSection = EditSectionWindow._allSections[key3];
          break;
      }
      return musicSection;
    }

    private MusicSection GetSelectedBasicSection()
    {
      if (this.FirstComboBox.SelectedIndex < 0 || this.SecondComboBox.SelectedIndex < 0 || this.ThirdComboBox.SelectedIndex < 0)
        return (MusicSection) null;
      object[] args = new object[5];
      args[0] = ((ContentControl) this.FirstComboBox.SelectedItem).Content;
      args[1] = ((ContentControl) this.SecondComboBox.SelectedItem).Content;
      args[2] = this.MantraCheckBox.IsChecked.Value ? ConstantPool.ReadInt32(208) : ConstantPool.ReadInt32(204);
      args[3] = ((ContentControl) this.ThirdComboBox.SelectedItem).Content;
      args[4] = this.MizhavuCheckBox.IsChecked.Value ? ConstantPool.ReadInt32(220) : ConstantPool.ReadInt32(216);
      string key = string.Format("{0}-{1}{2}-{3}{4}", args);
      MusicSection musicSection;
      if (!EditSectionWindow._basicSections.TryGetValue(key, out musicSection))
        return (MusicSection) null;
      return musicSection;
    }

    private void OnListViewItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;
    }

    private void HandleGeneralTabSelected(object sender, RoutedEventArgs e)
    {
      this.OkButton.IsEnabled = true;
      this._selectedTab = EditSectionWindow.SectionTab.General;
      if (this.GeneralTabSectionsListView.SelectedIndex == -1)
        this.GeneralTabSectionsListView.SelectedIndex = this.GeneralTabSectionsListView.Items.Count <= 0 ? -1 : 0;
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleBasicThalamsTabSelected(object sender, RoutedEventArgs e)
    {
      this._selectedTab = EditSectionWindow.SectionTab.Basic;
      if (this.FirstComboBox.SelectedIndex == -1)
        this.FirstComboBox.SelectedIndex = 0;
      if (this.SecondComboBox.SelectedIndex == -1)
        this.SecondComboBox.SelectedIndex = 3;
      if (this.ThirdComboBox.SelectedIndex == -1)
        this.ThirdComboBox.SelectedIndex = 2;
      this.ShowBasicSelection();
    }

    private void HandleChapuTabSelected(object sender, RoutedEventArgs e)
    {
      this.OkButton.IsEnabled = true;
      this._selectedTab = EditSectionWindow.SectionTab.Chapu;
      if (this.ChapuTabChapuListView.SelectedIndex == -1)
        this.ChapuTabChapuListView.SelectedIndex = this.ChapuTabChapuListView.Items.Count <= 0 ? -1 : 0;
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleRecentTabSelected(object sender, RoutedEventArgs e)
    {
      this.OkButton.IsEnabled = true;
      this._selectedTab = EditSectionWindow.SectionTab.Recent;
      if (this.RecentNamesListView.SelectedIndex == -1)
        this.RecentNamesListView.SelectedIndex = this.RecentNamesListView.Items.Count <= 0 ? -1 : 0;
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleAllTabSelected(object sender, RoutedEventArgs e)
    {
      this.OkButton.IsEnabled = true;
      this._selectedTab = EditSectionWindow.SectionTab.All;
      if (this.AllNamesListView.SelectedIndex == -1)
        this.AllNamesListView.SelectedIndex = this.AllNamesListView.Items.Count <= 0 ? -1 : 0;
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleBasicComboBoxChanged(object sender, SelectionChangedEventArgs e)
    {
      this.ShowBasicSelection();
    }

    private void HandleBasicCheckboxChecked(object sender, RoutedEventArgs e)
    {
      this.ShowBasicSelection();
    }

    private void HandleAllSearchBoxTextChanged(object sender, TextChangedEventArgs e)
    {
      string searchText = this.AllNamesSearchTextBox.Text.ToLower();
      ListView namesListView = this.AllNamesListView;
      IEnumerable<EditSectionWindow.SectionName> matches = EditSectionWindow._allNames.Where(entry => entry.LowerName.Contains(searchText));
      IEnumerable<string> enumerable1 = matches.Select(entry => entry.Name);
      IOrderedEnumerable<string> orderedEnumerable = enumerable1.OrderBy(name => name);
      EditSectionWindow.FillList(namesListView, (IEnumerable<string>) orderedEnumerable, true);
    }

    /// <summary>
    /// The basic tab's choice: its preview, and OK only when the chosen combination exists.
    /// </summary>
    private void ShowBasicSelection()
    {
      MusicSection section = this.GetSelectedBasicSection();
      this.OkButton.IsEnabled = section != null;
      this.ShowPreview(section);
    }

    private void HandleAllTabIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!this.AllTabTabItem.IsVisible)
        return;
      this.Dispatcher.BeginInvoke((Delegate) new Action(this.FocusSearchBox), DispatcherPriority.SystemIdle, new object[0]);
    }

    private void FocusSearchBox()
    {
      this.AllNamesSearchTextBox.Focus();
    }

    private sealed class SectionName
    {
      private string _name;
      private string _lowerName;

      public string Name
      {
        get
        {
          return this._name;
        }
        private set
        {
          this._name = value;
        }
      }

      public string LowerName
      {
        get
        {
          return this._lowerName;
        }
        private set
        {
          this._lowerName = value;
        }
      }

      public SectionName(string name)
      {
        this.Name = name;
        this.LowerName = name.ToLower();
      }
    }

    private enum SectionTab
    {
      General,
      Basic,
      Chapu,
      Recent,
      All,
    }
  }
}
