using System.Windows;
using System.Windows.Controls;
using ucVga.Views;

namespace ucVga
{
    /// <summary>
    /// One tab per page of the current card (Vga_Controler), created in AddPages.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The lighting tab that NavRGBPage selects.
        /// </summary>
        private TabItem tabLighting;

        public MainWindow()
        {
            InitializeComponent();
            AddPages();
        }

        /// <summary>
        /// Adds the pages as tabs and loads each with the current card.
        /// </summary>
        private void AddPages()
        {
            FanPage fanPage = new FanPage();
            AddTab("Fans", fanPage);
            fanPage.LoadDevice();
        }

        private TabItem AddTab(string header, UIElement page)
        {
            TabItem tab = new TabItem { Header = header, Content = page };
            tabPages.Items.Add(tab);
            return tab;
        }

        /// <summary>
        /// Switches to the lighting tab (the LCD page calls it).
        /// </summary>
        public void NavRGBPage()
        {
            if (tabLighting != null)
                tabPages.SelectedItem = tabLighting;
        }
    }
}
