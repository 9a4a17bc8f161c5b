/*
 * The temperature curve dialog: shows the five points of GvDisplay.ToCurve, the two ends fixed,
 * lets the user edit the three middle points and, on OK, leaves them in tfs for the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuavaLor;

namespace ucVga.Views
{
    public partial class TemperaturePage : Window
    {
        /// <summary>
        /// The three edited points, filled on OK.
        /// </summary>
        public TempClockPoint[] tfs = new TempClockPoint[Define.GVDISP_TFPT_MAXNUM];

        public TemperaturePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the five points: the ends as text, the middle three in the boxes.
        /// </summary>
        public void SetPoint(GVDISP_THERMAL_TFPTS tf)
        {
            tb_Temp0.Text = tf.value[0].nTemperature.ToString();
            tb_Clock0.Text = tf.value[0].nClock.ToString();
            TextBox[] temps = { txt_Temp1, txt_Temp2, txt_Temp3 };
            TextBox[] clocks = { txt_Clock1, txt_Clock2, txt_Clock3 };
            for (int i = 0; i < Define.GVDISP_TFPT_MAXNUM; i++)
            {
                temps[i].Text = tf.value[i + 1].nTemperature.ToString();
                clocks[i].Text = tf.value[i + 1].nClock.ToString();
            }
            tb_Temp4.Text = tf.value[4].nTemperature.ToString();
            tb_Clock4.Text = tf.value[4].nClock.ToString();
        }

        /// <summary>
        /// Reads the three boxes into tfs and ends the dialog with true; text that is no number
        /// keeps the dialog open.
        /// </summary>
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            TextBox[] temps = { txt_Temp1, txt_Temp2, txt_Temp3 };
            TextBox[] clocks = { txt_Clock1, txt_Clock2, txt_Clock3 };
            TempClockPoint[] points = new TempClockPoint[Define.GVDISP_TFPT_MAXNUM];
            try
            {
                for (int i = 0; i < Define.GVDISP_TFPT_MAXNUM; i++)
                {
                    points[i] = new TempClockPoint();
                    points[i].Temp = Convert.ToInt32(temps[i].Text);
                    points[i].Clock = Convert.ToInt32(clocks[i].Text);
                }
            }
            catch
            {
                return;
            }
            tfs = points;
            DialogResult = true;
        }
    }
}
