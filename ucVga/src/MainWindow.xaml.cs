using QuavaLor;
using System.Windows;
using System.Windows.Controls;
using ucVga.Views;

namespace ucVga
{
    /// <summary>
    /// The cards to pick from, and one tab per page of the current card (Vga_Controler), created in AddPages.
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
            cmbCards.ItemsSource = GvDisplay.Enum();
            cmbCards.SelectedIndex = Vga_Controler.CurrentId;
            AddPages();
        }

        /// <summary>
        /// Makes the picked card current and shows its pages in place of the previous card's,
        /// whose monitor timers are stopped first.
        /// </summary>
        private void cmbCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GvDisplay.VgaInfo card = cmbCards.SelectedItem as GvDisplay.VgaInfo;
            if (card == null || card.CardIndex == Vga_Controler.CurrentId)
                return;
            foreach (TabItem tab in tabPages.Items)
            {
                (tab.Content as FanPage)?.timer?.Stop();
                (tab.Content as OCPage)?.timer?.Stop();
                (tab.Content as OCPage4AMD)?.timer?.Stop();
                (tab.Content as LedPage)?.timer?.Stop();
            }
            Vga_Controler.Select(card.CardIndex);
            tabPages.Items.Clear();
            tabLighting = null;
            AddPages();
        }

        /// <summary>
        /// Adds the pages as tabs and loads those that do not load themselves when shown.
        /// </summary>
        private void AddPages()
        {
            FanPage fanPage = new FanPage();
            AddTab("Fans", fanPage);
            fanPage.LoadDevice();
            // the OC page of the card's maker; it loads the card itself when it is shown
            if (Vga_Controler.Current != null && Vga_Controler.Current.IsAmdCard)
                AddTab("OC", new OCPage4AMD());
            else
                AddTab("OC", new OCPage());
            // the lighting page for a card with a lighting device
            if (DeviceControl.LedId(Vga_Controler.CurrentId) != 0)
            {
                LedPage ledPage = new LedPage();
                tabLighting = AddTab("Lighting", ledPage);
                ledPage.LoadDevice();
            }
            // the LCD page only for a card with a panel; it loads the panel itself when it is shown
            if (DeviceControl.HasLcd(Vga_Controler.CurrentId))
                AddTab("LCD", new LcdPage());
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
