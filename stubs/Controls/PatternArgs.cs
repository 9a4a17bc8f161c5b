// Stand-in for the outside brightness/speed slider control (not vendor code): a whole-step
// Slider that also holds the culture name the page gives it.
using System.Windows.Controls;

namespace Pattern_Args_Usercontrol
{
    public class UserControl1 : Slider
    {
        public string LocaleName { get; set; }

        public UserControl1()
        {
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
        }
    }
}
