/*
 * Checks the Ini class against real files in a temporary folder that Dispose removes. It covers
 * typed reads that fill a ref variable and return success, and the plain string read with its
 * 1023-character buffer and empty result for a missing key. It also checks the LastError text left
 * by a failed conversion, writes that create the file and its sections, and the list of section
 * names. FileWith writes t.ini afresh on each call and returns an Ini on it, so each test reads
 * exactly the text it gives.
 */
using System;
using System.IO;
using QuavaLor.common;
using Xunit;

namespace QuavaLor.Tests
{
    public class IniTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "initest-" + Guid.NewGuid().ToString("N"));

        public IniTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        Ini FileWith(string text)
        {
            var path = Path.Combine(_dir, "t.ini");
            File.WriteAllText(path, text);
            return new Ini(path);
        }

        [Fact]
        public void ReadGivesEachTypedValueOfItsKey()
        {
            // The value -12 is read into short, int and long, and 65535 into ushort and uint, so
            // the same text must parse at every width. The key big holds ulong.MaxValue, which is
            // past long's range.
            var ini = FileWith("[S]\ns=some text\nb=True\nn=-12\nu=65535\nbig=18446744073709551615\n" +
                               "f=1.5\nd=-2.25\nt=2026-12-18 10:30:00\n");
            string s = null; bool b = false; short i16 = 0; int i32 = 0; long i64 = 0;
            ushort u16 = 0; uint u32 = 0; ulong u64 = 0; float f = 0; double d = 0; DateTime t = default;

            Assert.Equal("some text", ini.Read("S", "s"));
            Assert.True(ini.Read("S", "s", ref s));
            Assert.True(ini.Read("S", "b", ref b));
            Assert.True(ini.Read("S", "n", ref i16));
            Assert.True(ini.Read("S", "n", ref i32));
            Assert.True(ini.Read("S", "n", ref i64));
            Assert.True(ini.Read("S", "u", ref u16));
            Assert.True(ini.Read("S", "u", ref u32));
            Assert.True(ini.Read("S", "big", ref u64));
            Assert.True(ini.Read("S", "f", ref f));
            Assert.True(ini.Read("S", "d", ref d));
            Assert.True(ini.Read("S", "t", ref t));

            Assert.Equal(("some text", true, (short)-12, -12, -12L), (s, b, i16, i32, i64));
            Assert.Equal(((ushort)65535, 65535u, ulong.MaxValue, 1.5f, -2.25), (u16, u32, u64, f, d));
            Assert.Equal(new DateTime(2026, 12, 18, 10, 30, 0), t);
        }

        [Fact]
        public void ReadOfAMissingKeyGivesEmpty()
        {
            Assert.Equal("", FileWith("[S]\nk=1\n").Read("S", "none"));
        }

        [Fact]
        public void ReadOfAStringStopsAtItsBufferOf1023Characters()
        {
            // Of the 2000 characters written, only the first 1023 come back, and the read reports
            // no error.
            Assert.Equal(new string('x', 1023), FileWith("[S]\nk=" + new string('x', 2000) + "\n").Read("S", "k"));
        }

        /// <summary>
        /// Each row holds text its type can't take. The text 1 is not a bool word, 40000 overflows
        /// short and 4294967296 overflows uint. Negative numbers don't fit the unsigned types, and
        /// null means the key is absent altogether.
        /// </summary>
        [Theory]
        [InlineData("bool", "1", "bool")]
        [InlineData("short", "40000", "Int16")]
        [InlineData("int", "12a", "Int32")]
        [InlineData("long", null, "Int64")]
        [InlineData("ushort", "-1", "UInt16")]
        [InlineData("uint", "4294967296", "UInt32")]
        [InlineData("ulong", "-5", "UInt64")]
        [InlineData("float", "abc", "float")]
        [InlineData("double", "1.2.3", "double")]
        [InlineData("DateTime", "not a date", "DateTime")]
        public void ReadOfABadValueReturnsFalseAndSaysWhy(string type, string value, string typeInError)
        {
            var ini = FileWith(value == null ? "[S]\n" : "[S]\nk=" + value + "\n");
            bool b = true; short i16 = 1; int i32 = 1; long i64 = 1; ushort u16 = 1; uint u32 = 1; ulong u64 = 1;
            float f = 1; double d = 1; DateTime t = default;
            bool ok;
            switch (type)
            {
                case "bool": ok = ini.Read("S", "k", ref b); break;
                case "short": ok = ini.Read("S", "k", ref i16); break;
                case "int": ok = ini.Read("S", "k", ref i32); break;
                case "long": ok = ini.Read("S", "k", ref i64); break;
                case "ushort": ok = ini.Read("S", "k", ref u16); break;
                case "uint": ok = ini.Read("S", "k", ref u32); break;
                case "ulong": ok = ini.Read("S", "k", ref u64); break;
                case "float": ok = ini.Read("S", "k", ref f); break;
                case "double": ok = ini.Read("S", "k", ref d); break;
                default: ok = ini.Read("S", "k", ref t); break;
            }

            Assert.False(ok);
            // After the fixed prefix comes the type name as the code spells it: bool, float,
            // double and DateTime in their C# form, and the integer types as Int16 to UInt64. A
            // comma and the cause follow.
            Assert.StartsWith("字符串轉" + typeInError + "錯誤, ", ini.LastError);
        }

        [Fact]
        public void WriteOfEachTypeCreatesTheFileAndSectionAndReadsBack()
        {
            // The file doesn't exist yet, so the first Write creates it with [S]. Keys keep their
            // first-written order and [T] is added after S. Writing s a second time replaces its
            // value in place instead of adding a line.
            var path = Path.Combine(_dir, "new.ini");
            var ini = new Ini(path);
            var t = new DateTime(2026, 12, 18, 10, 30, 0);

            ini.Write("S", "s", "text");
            ini.Write("S", "b", true);
            ini.Write("S", "i16", (short)-12);
            ini.Write("S", "i32", -70000);
            ini.Write("S", "i64", long.MinValue);
            ini.Write("S", "u16", (ushort)65535);
            ini.Write("S", "u32", uint.MaxValue);
            ini.Write("S", "u64", ulong.MaxValue);
            ini.Write("S", "f", 1.5f);
            ini.Write("S", "d", -2.25);
            ini.Write("T", "t", t);
            ini.Write("S", "s", "replaced");

            // The expected lines use the process's own string conversions, so bool appears as True
            // and numbers and the date in their default form. Reading t back must give the
            // identical value.
            Assert.Equal(new[] { "[S]", "s=replaced", "b=True", "i16=-12", "i32=-70000", "i64=" + long.MinValue,
                                 "u16=65535", "u32=" + uint.MaxValue, "u64=" + ulong.MaxValue, "f=" + 1.5f, "d=" + (-2.25),
                                 "[T]", "t=" + t },
                         File.ReadAllLines(path));
            DateTime back = default;
            Assert.True(ini.Read("T", "t", ref back));
            Assert.Equal(t, back);
        }

        [Fact]
        public void ReadSectionListsTheSectionNamesInOrder()
        {
            var ini = FileWith("[Result]\nType=1\n[Item0]\n[設定]\nkey=1\n");
            // Names come back in file order, including non-ASCII names and sections with no keys,
            // such as Item0.
            Assert.Equal(new[] { "Result", "Item0", "設定" }, ini.ReadSection());
        }
    }
}
