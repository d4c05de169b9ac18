/*
 * Tests that drive the app through the PhoneTest helpers and also call its converter, serializer
 * and highlighter directly. Each UI test first calls Store to fix the notes file and then Start to
 * reload the app, so no test depends on what an earlier one saved. The purchase flag is static and
 * is restored in a finally block, so later tests run in trial mode again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Marketplace;
using Xunit;

namespace miNotes.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests : PhoneTest
    {
        /// <summary>
        /// Each row sits one second either side of a threshold: 86399 seconds is still "23 小时前",
        /// and 86401 crosses into "昨天". The -60 row, a time in the future, is expected to read "1
        /// 秒前".
        /// </summary>
        [Theory]
        [InlineData(-60, "1 秒前")]
        [InlineData(1, "1 秒前")]
        [InlineData(3, "3 秒前")]
        [InlineData(59, "59 秒前")]
        [InlineData(61, "1 分钟前")]
        [InlineData(121, "2 分钟前")]
        [InlineData(3599, "59 分钟前")]
        [InlineData(3601, "1 小时前")]
        [InlineData(7201, "2 小时前")]
        [InlineData(86399, "23 小时前")]
        [InlineData(86401, "昨天")]
        [InlineData(2 * 86400 + 1, "2 天前")]
        [InlineData(30 * 86400 - 1, "29 天前")]
        [InlineData(30 * 86400 + 1, "上个月")]
        [InlineData(60 * 86400 + 1, "2 个月前")]
        [InlineData(365 * 86400 - 1, "12 个月前")]
        [InlineData(365 * 86400 + 1, "去年")]
        [InlineData(800 * 86400, "2 年前")]
        public void RelativeDate_EachThresholdEdge(int secondsAgo, string expected)
        {
            object shown = new Converter_RelativeDateTime().Convert(DateTime.Now.AddSeconds(-secondsAgo), typeof(string), null, CultureInfo.CurrentCulture);

            // Trimming makes the test ignore any spaces around the converter's text.
            Assert.Equal(expected, ((string)shown).Trim());
        }

        [Fact]
        public void NotesList_WrittenAndReadBackInOrder()
        {
            // The second note covers edge values: an empty title, non-ASCII text and an unset
            // DateCreated. The first note has a carriage return inside its text.
            var notes = new List<Note>
            {
                new Note { NoteTitle = "Buy milk", NoteText = "Buy milk\rEggs", DateModified = new DateTime(2026, 3, 1, 8, 30, 0), DateCreated = new DateTime(2026, 2, 1), NoteID = Guid.NewGuid() },
                new Note { NoteTitle = "", NoteText = "买牛奶", DateModified = DateTime.Now, NoteID = Guid.NewGuid() },
            };
            var stream = new MemoryStream();
            new BinaryWriter(stream).WriteList(notes);
            // Rewinding is needed because the writer leaves the position at the end, where the
            // reader would find nothing to read.
            stream.Position = 0;

            List<Note> read = new BinaryReader(stream).ReadList<Note>();

            // Comparing tuples of all five fields in sequence means both the list order and every
            // field must survive the round trip.
            Assert.Equal(notes.Select(n => (n.NoteTitle, n.NoteText, n.DateModified, n.DateCreated, n.NoteID)),
                read.Select(n => (n.NoteTitle, n.NoteText, n.DateModified, n.DateCreated, n.NoteID)));
        }

        [Fact]
        public void Header_WholeUnderTwentyElseCutAndFirstLineOnly()
        {
            // With no texts, Store deletes the file, so the app starts with no notes.
            Store();
            Start();
            phone.Tap("+");

            // The surrounding spaces are trimmed and the 19 characters are kept whole. The
            // 20-character text that follows gets "..." appended, so the cut starts at twenty.
            phone.Type("FIELD_NoteText", "  nineteen characters  ");
            Assert.Equal("nineteen characters", Text("header"));
            phone.Type("FIELD_NoteText", "twenty characters ok");
            Assert.Equal("twenty characters ok...", Text("header"));
            // Everything after the carriage return is dropped, so the header is the first line
            // only.
            phone.Type("FIELD_NoteText", "Buy milk\rEggs and bread");
            Assert.Equal("Buy milk", Text("header"));
            phone.Tap("✓");
            Assert.Equal("Buy milk", App.ViewModel.Notes[0].NoteTitle);
        }

        [Fact]
        public void BoldText_CapitalizedFallbackAndFirstMatchOnly()
        {
            var block = new TextBlock { Text = "milk, more milk" };
            // The capitalized term does not occur in the lowercase text, so the block is left as a
            // single run.
            MainPage.BoldText(ref block, "Milk", Color.FromArgb(255, 0, 0, 71));
            Assert.Single(block.Inlines);

            MainPage.BoldText(ref block, "milk", Color.FromArgb(255, 0, 0, 71));
            // Only the first "milk" is split out. The runs are an empty prefix, the bold match and
            // the unchanged rest.
            Assert.Equal(new[] { "", "milk", ", more milk" }, block.Inlines.Select(run => run.Text));
            Assert.Equal(FontWeights.Bold, block.Inlines[1].FontWeight);
        }

        [Fact]
        public void Trial_ThirdNoteAllowedFourthRefusedPlusBackAfterDelete()
        {
            // The two stored notes plus this one make three. Once the third is saved, the plus
            // button is hidden.
            Store("one", "two");
            Start();
            phone.Tap("+");
            phone.Type("FIELD_NoteText", "three");
            phone.Tap("✓");
            Assert.Equal(3, Stored().Count);
            Assert.Equal(Visibility.Collapsed, Find<StackPanel>("button_plus").Visibility);

            phone.Tap("删除");
            Assert.Equal(Visibility.Visible, Find<StackPanel>("button_plus").Visibility);
        }

        [Fact]
        public void Bought_NoLimitAndFullMode()
        {
            Store("one", "two", "three");
            LicenseInformation.Bought = true;
            try
            {
                Start();
                phone.Tap("+");
                // With three notes already stored, a bought app still opens the editor and keeps
                // the plus button.
                Assert.Equal("NoteEdit", Page);
                Assert.Equal(Visibility.Visible, Find<StackPanel>("button_plus").Visibility);
                phone.Back();
                phone.Tap("SettingsImage");
                Assert.EndsWith("完全", Text("settings_appversion").Trim());
            }
            finally
            {
                LicenseInformation.Bought = false;
            }
        }

        [Fact]
        public void Delete_LastShowsTheOneBeforeOnlyReturnsToMainPage()
        {
            Store("one", "two");
            Start();
            phone.TapItem("MainListBox", 2);
            phone.Tap("删除");
            Assert.Equal("one", Text("FIELD_NoteText"));
            Assert.Equal("0", Text("FIELD_NoteIndex"));

            // Deleting the only remaining note leaves the editor, shows the empty-list message and
            // empties the file.
            phone.Tap("删除");
            Assert.Equal("MainPage", Page);
            Assert.Equal("无笔记", Text("nonotes").Trim());
            Assert.Empty(Stored());
        }

        [Fact]
        public void Mistakes_EmptyNewNoteNotSavedSearchWithoutMatch()
        {
            Store("Buy milk");
            Start();
            phone.Tap("+");
            // Going back from a new note without typing saves nothing.
            phone.Back();
            Assert.Equal(new[] { "Buy milk" }, Stored());

            phone.Tap("SearchBox");
            // When a search matches nothing, the message is "无结果" rather than the no-notes "无笔记".
            phone.Type("SearchBox", "zzz");
            Assert.Empty(Items());
            Assert.Equal("无结果", Text("nonotes").Trim());
        }
    }
}
