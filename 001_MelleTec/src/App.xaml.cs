/*
 * Loads the English or Chinese string dictionary at startup, chosen by the saved Language setting,
 * and makes it the application's only merged resource dictionary.
 */
using System;
using System.Windows;

namespace MelleTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            String language;
            // Any other value, including an empty string, selects the Chinese dictionary.
            if (MelleTec.Properties.Settings.Default.Language == "english")
                language = "Language.xaml";
            else
                language = "LanguageChinese.xaml";
            ResourceDictionary rd = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Flow Health;component/Dictionaries/" + language) };
            // Clearing first leaves only the chosen language dictionary merged.
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(rd);
        }
    }
}
