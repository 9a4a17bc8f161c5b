/*
 * Modal window code-behind whose close button ends the dialog with a positive result.
 */
using System.Windows;
using System.Windows.Controls;

namespace ucVga.Views
{
    /// <summary>
    /// ERPMsgDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ERPMsgDialog : Window
    {
        public ERPMsgDialog()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window and makes ShowDialog return true; valid only when the window was
            // opened through ShowDialog.
            DialogResult = true;
        }
    }
}
