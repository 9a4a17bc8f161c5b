/*
 * Plain fields describing one update entry, with no behaviour of their own.
 */
namespace QuavaLor
{
    public class UpdateInfo
    {
        public string Name;
        public string Version;
        public string Url;
        public ulong FileSize;
        public string ReleasedDate;
        public string Descriptions;
        public string OS;
    }
}
