namespace QuavaLor
{
    public static class DeviceDefs
    {
        // Card lighting types: bits 0-7 of a card's lighting id (LedId & 0xff), as VgaLedApi routes them;
        // NVIDIA_4090_NIXEB is compared with the whole id.
        public enum LgId
        {
            N30_Master = 0x01,          // GvLedSave (V1)
            RX590_N30 = 0x08,           // GvLedSave (V1)
            N30_Series = 0x0C,          // GvVGAN30LedSet, panel areas 6-8
            N30 = 0x0D,                 // GvVGAN20LedSet, one setting for the card
            N30WO_Master = 0x0E,        // GvN30WATERLedSet
            N30WC_Master = 0x0F,        // GvN30WATERLedSet
            N307_Series = 0x10,         // GvN307AorusLedSet, panel areas 5-7
            N3Ring = 0x12,              // three rings and the back
            N40_Series = 0x13,          // GvCommLedSet, panel areas 5-7
            N407TAM_Series = 0x14,      // GvCommLedSet, panel areas 4-6
            N407TAE_Series = 0x15,      // GvCommLedSet
            N3R_with_BK = 0x16,         // three rings, the back and two more
            NVIDIA_4090_NIXEB = (int)DEVICE_ID.X_4090IXEB,
        }
    }
}
