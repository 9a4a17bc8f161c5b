using QuavaLor;
using System;
using System.Globalization;
using System.Windows;

namespace ucVga
{
    public partial class App : Application
    {
        /// <summary>
        /// Opens the card and lighting libraries, takes the first card as Vga_Controler.Current
        /// with its profile store, merges the language dictionary the pages look keys up in, and
        /// shows the main window.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            GvDisplay.Init();
            LedApi.Init();
            GvDisplay.VgaInfo[] cards = GvDisplay.Enum();
            if (cards.Length > 0)
                Vga_Controler.Select(cards[0].CardIndex);
            else
                Vga_Controler.Profile = new Profile(Vga_Controler.ProfileId);

            string lang = CultureInfo.CurrentUICulture.Name;
            Vga_Controler.sCurrent_lang = lang == "zh-CN" || lang == "zh-TW" ? lang : "en-US";
            string src = lang == "zh-CN" ? "chs.xaml" : lang == "zh-TW" ? "cht.xaml" : "eng.xaml";
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri($"pack://application:,,,/ucVga;component/Lang/{src}", UriKind.Absolute) });

            Vga_Controler.Main = new MainWindow();
            Vga_Controler.Main.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            GvDisplay.Free();
        }
    }
}
