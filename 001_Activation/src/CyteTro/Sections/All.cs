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

namespace CyteTro.Sections
{
  #pragma warning disable 1591

  internal sealed partial class EditSectionWindow : Window, IComponentConnector, IStyleConnector
  {
    private static readonly Dictionary<string, MusicSection> _generalSections;
    private static readonly Dictionary<string, MusicSection> _basicSections;
    private static readonly Dictionary<string, MusicSection> _chapuSections;
    private static readonly Dictionary<string, MusicSection> _allSections;
    private static readonly EditSectionWindow.SectionName[] _allNames;
    private static StringBuilder BadFiles;
    private TJU _viewModel;
    private EditSectionWindow.SectionTab _selectedTab;
    private MusicSection _musicSection;
    private bool _contentLoaded;

    internal TabControl GeneralBasicChapuAllTabControl;
    internal ListView GeneralTabSectionsListView;
    internal ComboBox FirstComboBox;
    internal ComboBox SecondComboBox;
    internal ComboBox ThirdComboBox;
    internal CheckBox MantraCheckBox;
    internal CheckBox MizhavuCheckBox;
    internal ListView ChapuTabChapuListView;
    internal TabItem AllTabTabItem;
    internal TextBox AllNamesSearchTextBox;
    internal ListView AllNamesListView;
    internal ListView RecentNamesListView;
    internal StackPanel Preview;
    internal Button OkButton;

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
      FileUtility.WriteToFile(string.Format(GJU.J(1456), (object) flag, (object) str1), false);
      if (flag)
      {
        EditSectionWindow.LoadSections(str1 + "\\General", EditSectionWindow._generalSections);
        EditSectionWindow.LoadSections(str1 + GJU.J(1532), EditSectionWindow._chapuSections);
        EditSectionWindow.LoadBasicSections(str1);
        if (!EditSectionWindow._generalSections.ContainsKey("blankline"))
        {
          MusicSection blankLineSection = new MusicSection("blankline", 1, new[] { 1d });
          MusicCell blankLineCell = new MusicCell();
          blankLineCell.CellType = MusicCellType.Note;
          blankLineCell.Alignment = HorizontalAlignment.Center;
          PZU.J(blankLineCell, true);
          XZU.J(blankLineCell, true);
          TZU.J(blankLineSection, blankLineCell, WJU.J(428), WJU.J(432));
          EditSectionWindow._generalSections.Add(blankLineSection.Name, blankLineSection);
        }
        if (0 == EditSectionWindow.BadFiles.Length)
          EditSectionWindow.BadFiles = null;
        else
          FileUtility.WriteToFile(GJU.J(1577) + EditSectionWindow.BadFiles.ToString(), false);
      }
      EditSectionWindow._allNames = EditSectionWindow._allSections.Keys.Select(name => new EditSectionWindow.SectionName(name)).ToArray();
    }

    public EditSectionWindow(TJU viewModel)
    {
      if (EditSectionWindow.BadFiles != null && EditSectionWindow.BadFiles.Length > 0)
      {
        EditSectionWindow.BadFiles.Insert(0, GJU.J(1612));
        string badFiles = EditSectionWindow.BadFiles.ToString();
        EditSectionWindow.BadFiles = null;
        MessageBox.Show(this, badFiles, GJU.J(1711), MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      this.InitializeComponent();
      this.DataContext = (object) viewModel;
      this._viewModel = viewModel;
      ZAU.J(this, DZU.J(VAU.J(UAU.J()), AAU.J(this)));
      QZU.J(this, DZU.J(FAU.J(UAU.J()), JAU.J(this)));
    }

    private static void LoadSections(string folder, Dictionary<string, MusicSection> sections)
    {
      foreach (string file in Directory.EnumerateFiles(folder, GJU.J(1045), SearchOption.TopDirectoryOnly))
      {
        try
        {
          MusicSection section = XMZ.J<MusicSection>(file);
          sections.Add(section.Name, section);
          EditSectionWindow._allSections.Add(section.Name, section);
        }
        catch (Exception ex)
        {
          EditSectionWindow.BadFiles.AppendLine(file);
          FileUtility.WriteToFile(file, ex);
        }
      }
    }

    private static void LoadBasicSections(string folder)
    {
      Regex regex = new Regex(GJU.J(1056), RegexOptions.IgnoreCase);
      foreach (string file in Directory.EnumerateFiles(folder + GJU.J(1222), GJU.J(1045), SearchOption.TopDirectoryOnly))
      {
        try
        {
          MusicSection section = XMZ.J<MusicSection>(file);
          string fileName = Path.GetFileNameWithoutExtension(file);
          Match match = regex.Match(fileName);
          if (match.Success)
          {
            GroupCollection groups = match.Groups;
            string key = groups[GJU.J(1247)].Value;
            string name = groups[GJU.J(1270)].Value;
            section.Name = name;
            EditSectionWindow._basicSections.Add(key, section);
            EditSectionWindow._allSections.Add(name, section);
          }
        }
        catch (Exception ex)
        {
          EditSectionWindow.BadFiles.AppendLine(file);
          FileUtility.WriteToFile(file, ex);
        }
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      FVU.J(UAU.J(), UVU.J(this));
      DAU.J(UAU.J(), JVU.J(this));
      QAU.J(UAU.J());
      base.OnClosing(e);
    }

    private void HandleOkClick(object sender, RoutedEventArgs e)
    {
      if (this._selectedTab == EditSectionWindow.SectionTab.Basic)
        this.MusicSection = VVU.J(this.GetSelectedBasicSection(), true);
      else
        this.MusicSection = VVU.J(this.GetSelectedSection(), true);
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
      EditSectionWindow.FillList(this.RecentNamesListView, this._viewModel.co.Select(section => section.Name), true);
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
      this.Preview.Children.Add(PDF.aru(section));
    }

    private void HandleListSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.ShowPreview(this.GetSelectedSection());
    }

    private void HandleListMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Left)
        return;
      this.MusicSection = VVU.J(this.GetSelectedSection(), true);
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
          musicSection = this._viewModel.co.Find(section => string.Equals(section.Name, selectedName, StringComparison.CurrentCultureIgnoreCase));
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
      args[2] = this.MantraCheckBox.IsChecked.Value ? WJU.J(208) : WJU.J(204);
      args[3] = ((ContentControl) this.ThirdComboBox.SelectedItem).Content;
      args[4] = this.MizhavuCheckBox.IsChecked.Value ? WJU.J(220) : WJU.J(216);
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
      this.arm();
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
      this.arm();
    }

    private void HandleBasicCheckboxChecked(object sender, RoutedEventArgs e)
    {
      this.arm();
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

    private void HandleAllTabIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!this.AllTabTabItem.IsVisible)
        return;
      this.Dispatcher.BeginInvoke((Delegate) new Action(this.FocusSearchBox), DispatcherPriority.SystemIdle, new object[0]);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent((object) this, new Uri("/CyteTro;component/sections/editsectionwindow.xaml", UriKind.Relative));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          ((Window) target).Loaded += new RoutedEventHandler(this.Window_Loaded);
          break;
        case 2:
          this.GeneralBasicChapuAllTabControl = (TabControl) target;
          break;
        case 3:
          ((UIElement) target).AddHandler(Selector.SelectedEvent, (Delegate) new RoutedEventHandler(this.HandleGeneralTabSelected));
          break;
        case 4:
          this.GeneralTabSectionsListView = (ListView) target;
          ((Control) target).MouseDoubleClick += new MouseButtonEventHandler(this.HandleListMouseDoubleClick);
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleListSelectionChanged);
          break;
        case 6:
          ((UIElement) target).AddHandler(Selector.SelectedEvent, (Delegate) new RoutedEventHandler(this.HandleBasicThalamsTabSelected));
          break;
        case 7:
          this.FirstComboBox = (ComboBox) target;
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleBasicComboBoxChanged);
          break;
        case 8:
          this.SecondComboBox = (ComboBox) target;
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleBasicComboBoxChanged);
          break;
        case 9:
          this.ThirdComboBox = (ComboBox) target;
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleBasicComboBoxChanged);
          break;
        case 10:
          this.MantraCheckBox = (CheckBox) target;
          ((ToggleButton) target).Checked += new RoutedEventHandler(this.HandleBasicCheckboxChecked);
          ((ToggleButton) target).Unchecked += new RoutedEventHandler(this.HandleBasicCheckboxChecked);
          break;
        case 11:
          this.MizhavuCheckBox = (CheckBox) target;
          ((ToggleButton) target).Checked += new RoutedEventHandler(this.HandleBasicCheckboxChecked);
          ((ToggleButton) target).Unchecked += new RoutedEventHandler(this.HandleBasicCheckboxChecked);
          break;
        case 12:
          ((UIElement) target).AddHandler(Selector.SelectedEvent, (Delegate) new RoutedEventHandler(this.HandleChapuTabSelected));
          break;
        case 13:
          this.ChapuTabChapuListView = (ListView) target;
          ((Control) target).MouseDoubleClick += new MouseButtonEventHandler(this.HandleListMouseDoubleClick);
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleListSelectionChanged);
          break;
        case 15:
          this.AllTabTabItem = (TabItem) target;
          ((UIElement) target).AddHandler(Selector.SelectedEvent, (Delegate) new RoutedEventHandler(this.HandleAllTabSelected));
          ((UIElement) target).IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.HandleAllTabIsVisibleChanged);
          break;
        case 16:
          this.AllNamesSearchTextBox = (TextBox) target;
          ((TextBoxBase) target).TextChanged += new TextChangedEventHandler(this.HandleAllSearchBoxTextChanged);
          break;
        case 17:
          this.AllNamesListView = (ListView) target;
          ((Control) target).MouseDoubleClick += new MouseButtonEventHandler(this.HandleListMouseDoubleClick);
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleListSelectionChanged);
          break;
        case 19:
          ((UIElement) target).AddHandler(Selector.SelectedEvent, (Delegate) new RoutedEventHandler(this.HandleRecentTabSelected));
          break;
        case 20:
          this.RecentNamesListView = (ListView) target;
          ((Control) target).MouseDoubleClick += new MouseButtonEventHandler(this.HandleListMouseDoubleClick);
          ((Selector) target).SelectionChanged += new SelectionChangedEventHandler(this.HandleListSelectionChanged);
          break;
        case 22:
          this.Preview = (StackPanel) target;
          break;
        case 23:
          this.OkButton = (Button) target;
          ((ButtonBase) target).Click += new RoutedEventHandler(this.HandleOkClick);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [DebuggerNonUserCode]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IStyleConnector.Connect(int connectionId, object target)
    {
      if (connectionId != 5 && connectionId != 14 && connectionId != 18 && connectionId != 21)
        return;
      EventSetter eventSetter = new EventSetter();
      eventSetter.Event = UIElement.PreviewMouseRightButtonDownEvent;
      eventSetter.Handler = new MouseButtonEventHandler(this.OnListViewItemPreviewMouseRightButtonDown);
      ((Style) target).Setters.Add(eventSetter);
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

  internal sealed class ResourceAssemblyLoader
  {
    private static readonly Assembly _resourceAssembly;

    static ResourceAssemblyLoader()
    {
      AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(ResourceAssemblyLoader.ResolveResource);
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResourceAssemblyLoader.ResolveAssembly);
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string str = ResourceAssemblyLoader.GetResourceAssemblyName(executingAssembly);
      ResourceAssemblyLoader._resourceAssembly = Assembly.Load(str);
    }

    public ResourceAssemblyLoader()
    {
    }

    internal static void Initialize()
    {
    }

    private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string str1 = ResourceAssemblyLoader.GetResourceAssemblyName(executingAssembly);
      if (string.Equals(args.Name, str1))
      {
        Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(str1);
        byte[] numArray = HJU.J(97L, manifestResourceStream);
        return Assembly.Load(numArray);
      }
      return (Assembly) null;
    }

    private static string GetResourceAssemblyName(Assembly assembly)
    {
      string name = assembly.FullName;
      int length = name.IndexOf(',');
      if (length >= 0)
        name = name.Substring(0, length);
      return name + '&';
    }

    private static Assembly ResolveResource(object sender, ResolveEventArgs args)
    {
      if (ResourceAssemblyLoader._resourceAssembly == null)
        return ResourceAssemblyLoader._resourceAssembly;
      foreach (string resourceName in ResourceAssemblyLoader._resourceAssembly.GetManifestResourceNames())
      {
        if (resourceName == args.Name)
          return ResourceAssemblyLoader._resourceAssembly;
      }
      return (Assembly) null;
    }
  }
#pragma warning restore 1591
}
