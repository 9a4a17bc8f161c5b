/*
 * Stores a fan table as fifteen X/Y integer pairs in private fields and exposes each one through a
 * public get/set property that WPF bindings can read and write. The setters only store values.
 * Change notification is separate: code that changes a value calls OnPropertyChange with the
 * property name, which raises PropertyChanged to any listeners. No ordering, clamping or range
 * checks are applied to any pair.
 */
using System.ComponentModel;

namespace ucVga.ViewModels
{
    public class FanTableViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields default to zero, so an untouched table reads as fifteen (0, 0)
        /// points.
        /// </summary>
        private int _myX;
        private int _myY;
        private int _myX2;
        private int _myY2;
        private int _myX3;
        private int _myY3;
        private int _myX4;
        private int _myY4;
        private int _myX5;
        private int _myY5;
        private int _myX6;
        private int _myY6;
        private int _myX7;
        private int _myY7;
        private int _myX8;
        private int _myY8;
        private int _myX9;
        private int _myY9;
        private int _myX10;
        private int _myY10;
        private int _myX11;
        private int _myY11;
        private int _myX12;
        private int _myY12;
        private int _myX13;
        private int _myY13;
        private int _myX14;
        private int _myY14;
        private int _myX15;
        private int _myY15;

        /// <summary>
        /// MyX and MyY form the first pair. Later pairs carry the suffixes 2 through 15, and each
        /// MyXn goes with the MyYn that has the same n.
        /// </summary>
        public int MyX
        {
            get { return _myX; }
            // When the value differs it is stored; when it is equal the field is left unchanged.
            // Neither path raises PropertyChanged.
            set { if (_myX != value) { _myX = value; } }
        }

        public int MyY
        {
            get { return _myY; }
            set { if (_myY != value) { _myY = value; } }
        }
        /// <summary>
        /// Second pair. Like every setter here it accepts any int, including negative values,
        /// without validation.
        /// </summary>
        public int MyX2
        {
            get { return _myX2; }
            set { if (_myX2 != value) { _myX2 = value; } }
        }

        public int MyY2
        {
            get { return _myY2; }
            set { if (_myY2 != value) { _myY2 = value; } }
        }
        public int MyX3
        {
            get { return _myX3; }
            set { if (_myX3 != value) { _myX3 = value; } }
        }

        public int MyY3
        {
            get { return _myY3; }
            set { if (_myY3 != value) { _myY3 = value; } }
        }
        public int MyX4
        {
            get { return _myX4; }
            set { if (_myX4 != value) { _myX4 = value; } }
        }

        public int MyY4
        {
            get { return _myY4; }
            set { if (_myY4 != value) { _myY4 = value; } }
        }
        public int MyX5
        {
            get { return _myX5; }
            set { if (_myX5 != value) { _myX5 = value; } }
        }

        public int MyY5
        {
            get { return _myY5; }
            set { if (_myY5 != value) { _myY5 = value; } }
        }
        public int MyX6
        {
            get { return _myX6; }
            set { if (_myX6 != value) { _myX6 = value; } }
        }

        public int MyY6
        {
            get { return _myY6; }
            set { if (_myY6 != value) { _myY6 = value; } }
        }
        /// <summary>
        /// Seventh pair. It follows the same store-only setter pattern as every other pair.
        /// </summary>
        public int MyX7
        {
            get { return _myX7; }
            set { if (_myX7 != value) { _myX7 = value; } }
        }

        public int MyY7
        {
            get { return _myY7; }
            set { if (_myY7 != value) { _myY7 = value; } }
        }
        public int MyX8
        {
            get { return _myX8; }
            set { if (_myX8 != value) { _myX8 = value; } }
        }

        public int MyY8
        {
            get { return _myY8; }
            set { if (_myY8 != value) { _myY8 = value; } }
        }
        public int MyX9
        {
            get { return _myX9; }
            set { if (_myX9 != value) { _myX9 = value; } }
        }

        public int MyY9
        {
            get { return _myY9; }
            set { if (_myY9 != value) { _myY9 = value; } }
        }
        public int MyX10
        {
            get { return _myX10; }
            set { if (_myX10 != value) { _myX10 = value; } }
        }

        public int MyY10
        {
            get { return _myY10; }
            set { if (_myY10 != value) { _myY10 = value; } }
        }
        public int MyX11
        {
            get { return _myX11; }
            set { if (_myX11 != value) { _myX11 = value; } }
        }

        public int MyY11
        {
            get { return _myY11; }
            set { if (_myY11 != value) { _myY11 = value; } }
        }
        public int MyX12
        {
            get { return _myX12; }
            set { if (_myX12 != value) { _myX12 = value; } }
        }

        public int MyY12
        {
            get { return _myY12; }
            set { if (_myY12 != value) { _myY12 = value; } }
        }
        public int MyX13
        {
            get { return _myX13; }
            set { if (_myX13 != value) { _myX13 = value; } }
        }

        public int MyY13
        {
            get { return _myY13; }
            set { if (_myY13 != value) { _myY13 = value; } }
        }
        public int MyX14
        {
            get { return _myX14; }
            set { if (_myX14 != value) { _myX14 = value; } }
        }

        public int MyY14
        {
            get { return _myY14; }
            set { if (_myY14 != value) { _myY14 = value; } }
        }
        public int MyX15
        {
            get { return _myX15; }
            set { if (_myX15 != value) { _myX15 = value; } }
        }

        /// <summary>
        /// Fifteenth and last pair. Code that walks the table by index has to stop at suffix 15.
        /// </summary>
        public int MyY15
        {
            get { return _myY15; }
            set { if (_myY15 != value) { _myY15 = value; } }
        }


        /// <summary>
        /// This stays null until a listener such as a WPF binding subscribes. It is raised only
        /// through OnPropertyChange.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is passed through as given and is not checked against the real property names.
        /// For example, after setting MyY3 a caller passes "MyY3" so that controls bound to MyY3
        /// read it again.
        /// </summary>
        public void OnPropertyChange(string propertyName)
        {
            // With no subscribers the delegate is null, and invoking it would throw
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        } 
    }
}
