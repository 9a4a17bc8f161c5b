using QuavaLor;
using System.Collections.Generic;

namespace ucVga
{
    /// <summary>
    /// The card the pages work on, filled by the start before the pages load.
    /// </summary>
    public static class Vga_Controler
    {
        public static GvDisplay Current;
        /// <summary>
        /// Card index of Current.
        /// </summary>
        public static int CurrentId;
        /// <summary>
        /// The profile store of Current; pages may open their own store with ProfileId beside it.
        /// </summary>
        public static Profile Profile;
        /// <summary>
        /// "en-US", "zh-CN" or "zh-TW".
        /// </summary>
        public static string sCurrent_lang = "en-US";
        public static MainWindow Main;

        /// <summary>
        /// Profile id per card, so that each card keeps its own profiles.
        /// </summary>
        public static string ProfileId { get { return "VGA" + CurrentId; } }

        /// <summary>
        /// One GvDisplay per card, made when the card is first picked (making one resets an AMD card's tuning).
        /// </summary>
        private static Dictionary<int, GvDisplay> displays = new Dictionary<int, GvDisplay>();

        /// <summary>
        /// Makes the card current with its profile store, its panel mode not read yet (the start, and a pick in the main window).
        /// </summary>
        public static void Select(int cardIndex)
        {
            CurrentId = cardIndex;
            Current = Card(cardIndex);
            Profile = new Profile(ProfileId);
            DeviceControl.nLcdMode = -1;
        }

        /// <summary>
        /// The GvDisplay of a card, made at its first use (the lighting page's monitoring reads each card through it).
        /// </summary>
        public static GvDisplay Card(int cardIndex)
        {
            if (!displays.ContainsKey(cardIndex))
                displays[cardIndex] = new GvDisplay(cardIndex);
            return displays[cardIndex];
        }

        /// <summary>
        /// A card whose lighting follows another source is left alone by the monitoring colours;
        /// this program puts no card's lighting under another's sync.
        /// </summary>
        public static bool IsSyncDevice(int cardIndex)
        {
            return false;
        }
    }
}
