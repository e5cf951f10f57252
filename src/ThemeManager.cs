using System;
using System.Windows;

namespace TouchKeyBoard
{
    /// <summary>
    /// Swaps the theme dictionary (Themes/Light.xaml or Themes/Dark.xaml) in the application's
    /// resources; the window and keys take their brushes from it by DynamicResource.
    /// </summary>
    public static class ThemeManager
    {
        public static void SwitchTheme(string themeName)
        {
            // The HTTP thread calls this too, and resources belong to the UI thread.
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                dictionaries.Clear();
                dictionaries.Add(new ResourceDictionary() { Source = new Uri($"pack://application:,,,/Themes/{themeName}.xaml") });
            });
        }
    }
}
