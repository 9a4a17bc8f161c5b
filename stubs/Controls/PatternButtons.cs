// Stand-in for the outside pattern button bar control (not vendor code): one toggle button per
// Pattern_Info of the list it is given; a click selects it and raises OnPatternChange.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pattern_But_Usercontrol
{
    public class Pattern_Info
    {
        public int PatternType { get; set; }
        public string PatternName { get; set; }
    }

    public class PatternEvent : EventArgs
    {
        public int Pattern_Type { get; set; }
    }

    public class UserControl1 : UserControl
    {
        private readonly WrapPanel panel = new WrapPanel();
        private ObservableCollection<Pattern_Info> list;
        private int selected = -1;

        public event EventHandler<PatternEvent> OnPatternChange;

        public UserControl1()
        {
            Content = panel;
        }

        /// <summary>The buttons follow the collection, also when it is cleared and refilled.</summary>
        public ObservableCollection<Pattern_Info> Pattern_List_Property
        {
            get { return list; }
            set
            {
                if (list != null) list.CollectionChanged -= List_CollectionChanged;
                list = value;
                if (list != null) list.CollectionChanged += List_CollectionChanged;
                Rebuild();
            }
        }

        /// <summary>Marks the button of this pattern type; raises no event.</summary>
        public void Set_But_Selected(int patternType)
        {
            selected = patternType;
            foreach (ToggleButton b in panel.Children)
                b.IsChecked = (int)b.Tag == selected;
        }

        private void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            panel.Children.Clear();
            if (list == null) return;
            foreach (Pattern_Info info in list)
            {
                var b = new ToggleButton { Content = info.PatternName, Tag = info.PatternType, IsChecked = info.PatternType == selected, Margin = new System.Windows.Thickness(2) };
                b.Click += Button_Click;
                panel.Children.Add(b);
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int type = (int)((ToggleButton)sender).Tag;
            Set_But_Selected(type);
            OnPatternChange?.Invoke(this, new PatternEvent { Pattern_Type = type });
        }
    }
}
