// Stand-in for the outside brightness/speed slider control (not vendor code): a whole-step
// Slider that also holds the culture name the page gives it. ValueChanged is raised only for a
// change the user makes (dragging the thumb, clicking the track, keys), not for a Value set by
// markup or code.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pattern_Args_Usercontrol
{
    public class UserControl1 : Slider
    {
        private bool byUser;

        public string LocaleName { get; set; }

        public UserControl1()
        {
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e) => ByUser(() => base.OnThumbDragDelta(e));
        protected override void OnIncreaseLarge() => ByUser(base.OnIncreaseLarge);
        protected override void OnDecreaseLarge() => ByUser(base.OnDecreaseLarge);
        protected override void OnIncreaseSmall() => ByUser(base.OnIncreaseSmall);
        protected override void OnDecreaseSmall() => ByUser(base.OnDecreaseSmall);
        protected override void OnMaximizeValue() => ByUser(base.OnMaximizeValue);
        protected override void OnMinimizeValue() => ByUser(base.OnMinimizeValue);

        private void ByUser(Action change)
        {
            byUser = true;
            change();
            byUser = false;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (byUser)
                base.OnValueChanged(oldValue, newValue);
        }
    }
}
