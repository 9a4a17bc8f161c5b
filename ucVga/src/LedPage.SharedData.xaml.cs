/*
 * Holds the page's shared lighting data: preset color arrays, an int-to-int map, a name-and-index
 * pair type and a zone enum. All fields are static, so every LedPage instance shares them.
 */
using Pattern_But_Usercontrol;
using Pattern_Args_Usercontrol;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using QuavaLor;
using System.Timers;
using System.Management;
using System.ServiceProcess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ucVga.Views
{
    /// <summary>
    /// LedPage.xaml 的交互逻辑
    /// </summary>
    public partial class LedPage : UserControl
    {
        /// <summary>
        /// One map serves all instances; Add throws on a duplicate key, while the indexer
        /// overwrites.
        /// </summary>
        static Dictionary<int, int> lstCardStyle = new Dictionary<int, int>();

        public static uint[] mColors = { 0x00ff0000, 0x00ff7200, 0x00ffff00, 0x0000ff00, 0x0000ffff, 0x000000ff, 0x00ff00ff, 0x00ff8080, };
        /// <summary>
        /// Alternates two values across eight slots, the same length as the other palettes.
        /// </summary>
        public static uint[] dazzColors = { 0x00ff00ff, 0x0000ffff, 0x00ff00ff, 0x0000ffff, 0x00ff00ff, 0x0000ffff, 0x00ff00ff, 0x0000ffff, };
        /// <summary>
        /// Same values as mColors but a separate array, so editing one leaves the other unchanged.
        /// </summary>
        public static uint[] cColors = { 0x00ff0000, 0x00ff7200, 0x00ffff00, 0x0000ff00, 0x0000ffff, 0x000000ff, 0x00ff00ff, 0x00ff8080, };
        public static int _ColorIndex = 8;
        public static uint[] dColors1 = { 0x000000ff, 0x007d00ff, 0x00ff00ff };
        public static uint[] dColors2 = { 0x00ff0000, 0x00ff7200, 0x00ffff00 };

        private class ProfileNames
        {
            public string Name { get; set; }
            public int Index { get; set; }
        }

        /// <summary>
        /// Only All is set explicitly, so the rest count up: Single 1, Lcd 2, Fan 3, AllFan 4.
        /// </summary>
        enum AREA
        {
            All = 0,
            Single, //单个
            Lcd,//Lcd备注区域 
            Fan, //单个风扇
            AllFan //全部风扇
        }
    }
}
