// Stand-in for the outside brightness/speed slider control (not vendor code): a whole-step
// Slider that also holds the culture name the page gives it. The value its markup starts it at
// is no change: ValueChanged is raised once the control is initialised.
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

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (IsInitialized)
                base.OnValueChanged(oldValue, newValue);
        }
    }
}
