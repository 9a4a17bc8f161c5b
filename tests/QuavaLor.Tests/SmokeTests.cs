using Xunit;

namespace QuavaLor.Tests
{
    public class CommonTests
    {
        [Fact]
        public void GetStringsCutsEachFieldAtItsFirstNul()
        {
            var buf = new char[8];
            "ab\0\0cdef".CopyTo(0, buf, 0, 8);
            Assert.Equal(new[] { "ab", "cdef" }, Common.getStrings(buf, 4, 2));
        }
    }
}
