using System.Windows;

// Themes/Generic.xaml in this assembly holds the default template of CloseableTabItem.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
