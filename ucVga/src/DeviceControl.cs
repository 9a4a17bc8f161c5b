using QuavaLor;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ucVga
{
    /// <summary>
    /// The lighting device of each card, and the LCD state the lighting and LCD pages share.
    /// </summary>
    public static class DeviceControl
    {
        public static string AssemblyDirectory { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

        /// <summary>
        /// LCD sensor mask and mode last read from or sent to the panel; the mode is -1 until then,
        /// so the first page to show the panel (LedPage.UpdateLcdView) reads both from the card.
        /// </summary>
        public static uint uDisplay;
        public static int nLcdMode = -1;

        private static Dictionary<int, LedApi> leds = new Dictionary<int, LedApi>();

        /// <summary>
        /// The card's lighting device id from LedApi.GetVgaDevices (after LedApi.Init): bits 8-11
        /// of an id hold the card slot. 0 when the card has no lighting device.
        /// </summary>
        public static int LedId(int cardIndex)
        {
            foreach (int id in LedApi.GetVgaDevices())
            {
                if (((id & 0xF00) >> 8) == cardIndex)
                    return id;
            }
            return 0;
        }

        /// <summary>
        /// One LedApi per card, so the area settings it keeps last between calls.
        /// </summary>
        public static LedApi Led(int cardIndex)
        {
            if (!leds.ContainsKey(cardIndex))
                leds[cardIndex] = new LedApi(LedId(cardIndex));
            return leds[cardIndex];
        }

        /// <summary>
        /// Cards whose lighting type (bits 0-7 of a card lighting id, 0x1000-0x1FFF; not of a light
        /// box such as 0x4010) has panel areas in VgaLedApi carry an LCD.
        /// </summary>
        public static bool HasLcd(int cardIndex)
        {
            int id = LedId(cardIndex);
            return id >= 0x1000 && id <= 0x1FFF && new[] { 0x0C, 0x10, 0x13, 0x14 }.Contains(id & 0xFF);
        }
    }
}
