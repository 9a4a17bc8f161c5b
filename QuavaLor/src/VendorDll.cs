/*
 * Declares LED kinds as bit flags and a two-value adapter vendor choice.
 */
namespace QuavaLor
{
    /// <summary>
    /// Unlike LED_TYPE, values are powers of two, so VGA | MOUSE is 0x05.
    /// </summary>
    enum LedType
    {
        VGA = 0x01,
        KEYBOARD = 0x02,
        MOUSE = 0x04,
        COOLER = 0x08,
        POWER = 0x10,
        PERIPHERY = 0x20,
    };

    public enum VGA_TYPE
    {
        ATI = 0x01,
        NVIDIA = 0x02,
    };
}
