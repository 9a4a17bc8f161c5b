/*
 * Defines LED API result codes, where 0 means success, and LED device kinds.
 */
namespace QuavaLor
{
    public enum GVLED_RESULT : uint
    {
        GV_LED_API_OK = 0,
        GV_LED_API_FAIL,
        GV_LED_API_DEVICE_NOT_AVAILABLE,
    }

    public enum LED_TYPE
    {
        /// <summary>
        /// UNKNOWN is -1, so VGA is 0 and a default LED_TYPE reads as VGA.
        /// </summary>
        UNKNOWN = -1,
        VGA,
        KEYBOARD,
        MOUSE,
        POWER,
        CASE,
        COOLER,
        SINGLE,
    };
}
