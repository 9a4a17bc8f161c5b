/*
 * Runs each Profile job against a temp store and checks the result by reading back through List
 * and Get. Names live in an ordered list per group with a selected index, and data is kept per
 * name and per group. A second Profile with the same id shares both. xUnit builds a new class
 * instance for every test, so each test starts from an empty folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using static QuavaLor.GvDisplay;

namespace QuavaLor.Tests
{
    // The profile jobs through Profile as the pages call it (FanPage: group "Fans" with FanSetting[]),
    // with the per-user folder pointed at a temp folder.
    public class ProfileTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in declaration order, so Profile.Folder already points at this
        /// test's folder when the profile field is created.
        /// </summary>
        readonly ProfileFolder folder = new ProfileFolder();
        readonly Profile profile = new Profile("VGA0");

        public void Dispose() => folder.Dispose();

        /// <summary>
        /// Builds two settings with speeds of speed and speed + 1; the first has a two-point curve
        /// so nested fields make the round trip. Fans(45) gives 45 and 46.
        /// </summary>
        static FanSetting[] Fans(int speed) => new[]
        {
            new FanSetting { Mode = FanSetting.FanMode.Custom, Speed = speed, Stop = true,
                Curve = new FanCurve { curve = new[] { new FanPoint(30, 1000, 40), new FanPoint(80, 2500, 75) } } },
            new FanSetting { Mode = FanSetting.FanMode.Manual, Speed = speed + 1, Curve = new FanCurve(3) }
        };

        /// <summary>
        /// Reads the names of a group and writes the stored selection into current.
        /// </summary>
        static List<string> Names(Profile p, ref int current, string group = "Fans")
        {
            var names = new List<string>();
            p.List(ref names, ref current, group);
            return names;
        }

        [Fact]
        public void ListGivesOneDefaultEntryAndKeepsIt()
        {
            // current starts at 5 to show that List overwrites it. An empty store yields one
            // "Profile 1" at index 0, and a second call neither adds nor renames it.
            int current = 5;
            Assert.Equal(new[] { "Profile 1" }, Names(profile, ref current));
            Assert.Equal(0, current);
            Assert.Equal(new[] { "Profile 1" }, Names(profile, ref current));
        }

        [Fact]
        public void SetThenGetGivesTheFanSettingsBack()
        {
            profile.Set(Fans(45), "Quiet");
            var read = new FanSetting[2];
            Assert.True(profile.Get(ref read, "Quiet"));
            Assert.Equal(new[] { FanSetting.FanMode.Custom, FanSetting.FanMode.Manual }, new[] { read[0].Mode, read[1].Mode });
            Assert.Equal(new[] { 45, 46 }, new[] { read[0].Speed, read[1].Speed });
            Assert.True(read[0].Stop);
            Assert.Equal(2500, read[0].Curve.curve[1].Rpm);
            Assert.Equal(75, read[0].Curve.curve[1].Temperature);
        }

        [Fact]
        public void UpdateListKeepsOrderAndSelection()
        {
            // The list keeps the given order rather than sorting, and index 2 (C) comes back as
            // the selection.
            profile.UpdateList(new List<string> { "B", "A", "C" }, 2, "Fans");
            int current = 0;
            Assert.Equal(new[] { "B", "A", "C" }, Names(profile, ref current));
            Assert.Equal(2, current);
        }

        [Fact]
        public void RenameMovesNameAndData()
        {
            profile.UpdateList(new List<string> { "A", "Old" }, 1, "Fans");
            profile.Set(Fans(50), "Old");
            // Rename takes the old name, the group and the new name; the entry keeps its position
            // 1.
            profile.Rename("Old", "Fans", "New");
            int current = 0;
            Assert.Equal(new[] { "A", "New" }, Names(profile, ref current));
            var read = new FanSetting[2];
            Assert.False(profile.Get(ref read, "Old"));
            Assert.True(profile.Get(ref read, "New"));
            Assert.Equal(50, read[0].Speed);
        }

        // current index after removing one of A, B, C
        [Theory]
        [InlineData("A", 1, 0)]   // a name before the selection: the selection follows its item
        [InlineData("C", 1, 1)]   // a name after it: unchanged
        [InlineData("C", 2, 1)]   // the selected last name: the one before it
        public void RemoveDropsNameAndDataAndKeepsTheSelectionValid(string removed, int current, int expected)
        {
            profile.UpdateList(new List<string> { "A", "B", "C" }, current, "Fans");
            profile.Set(Fans(60), removed);
            profile.Remove(removed, "Fans");
            // Starts at -1 so the assertion sees the value List writes. Removing A with B selected
            // gives B, C with index 0, which is still B.
            int now = -1;
            var names = Names(profile, ref now);
            Assert.DoesNotContain(removed, names);
            Assert.Equal(2, names.Count);
            Assert.Equal(expected, now);
            var read = new FanSetting[2];
            Assert.False(profile.Get(ref read, removed));
        }

        [Fact]
        public void NewProfileNameIsTheFirstUnusedNumber()
        {
            profile.UpdateList(new List<string> { "Profile 1", "Profile 3" }, 0, "Fans");
            // Profile 2 is the lowest number not taken in Fans; Leds has no names, so it starts at
            // Profile 1.
            Assert.Equal("Profile 2", profile.NewProfileName("Fans"));
            Assert.Equal("Profile 1", profile.NewProfileName("Leds"));
        }

        [Fact]
        public void ExportThenImportGivesTheSettingsBack()
        {
            // Uses a unique temp name, deleted in finally even when an assertion fails; Export and
            // Import are static and take no Profile.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vfan.dat");
            try
            {
                Profile.Export(Fans(70), file);
                var read = new FanSetting[2];
                Profile.Import(ref read, file);
                Assert.Equal(new[] { 70, 71 }, new[] { read[0].Speed, read[1].Speed });
                Assert.Equal(1000, read[0].Curve.curve[0].Rpm);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ASecondInstanceWithTheSameIdSeesTheData()
        {
            profile.UpdateList(new List<string> { "X" }, 0, "Fans");
            profile.Set(Fans(80), "X");
            var other = new Profile("VGA0");
            int current = 0;
            Assert.Equal(new[] { "X" }, Names(other, ref current));
            var read = new FanSetting[2];
            Assert.True(other.Get(ref read, "X"));
            Assert.Equal(80, read[0].Speed);
            // A different id sees none of VGA0's data.
            Assert.False(new Profile("VGA1").Get(ref read, "X"));
        }

        [Fact]
        public void AnUnknownNameReturnsFalseAndLeavesTheData()
        {
            var read = Fans(10);
            // The array passed in keeps speed 10, so a failed Get leaves the caller's values.
            Assert.False(profile.Get(ref read, "Nothing"));
            Assert.Equal(10, read[0].Speed);
        }

        [Fact]
        public void GroupsKeepTheirOwnDataUnderTheSameName()
        {
            profile.Set(Fans(20), "Profile 1");
            // Set takes no group. The LedCfg array ends up in Leds: renaming there moves it to
            // Glow, while the fan data stays under Profile 1.
            profile.Set(new[] { new LedCfg { Style = 7 } }, "Profile 1");
            profile.Rename("Profile 1", "Leds", "Glow");
            var fans = new FanSetting[2];
            Assert.True(profile.Get(ref fans, "Profile 1"));
            Assert.Equal(20, fans[0].Speed);
            var leds = new LedCfg[1];
            Assert.True(profile.Get(ref leds, "Glow"));
            Assert.Equal(7, leds[0].Style);
        }
    }
}
