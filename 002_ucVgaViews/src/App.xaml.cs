using System.Windows;

namespace ucVga
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }
    }
}
