using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Xunit;

namespace miNotes.Tests
{
    /// <summary>
    /// One test for each job of the app, run as the phone runs it.
    /// </summary>
    public class JobTests : PhoneTest
    {
        [Fact]
        public void Start_ShowsSplashThenEmptyList()
        {
            Store();
            Start();

            Assert.Equal("MainPage", Page);
            Assert.Equal("笔记", Text("header").Trim());
            Assert.Equal("无笔记", Text("nonotes").Trim());
            // The animated splash screen opens as a popup over the main page and is gone after
            // phone.Wait(3).
            Assert.IsType<AnimatedSplashScreen>(Popup.Opened.Single().Child);
            phone.Wait(3);
            Assert.Empty(Popup.Opened);
        }

        [Fact]
        public void NewNote_SavedFirstInListAndFile()
        {
            Store("Old note");
            Start();

            phone.Tap("+");
            Assert.Equal("NoteEdit", Page);
            phone.Type("FIELD_NoteText", "Buy milk");
            // While editing, the page header mirrors the typed text.
            Assert.Equal("Buy milk", Text("header"));
            phone.Tap("✓");
            Assert.Equal(new[] { "Buy milk", "Old note" }, Stored());
            phone.Back();
            // The note count in the header is padded to four characters: 2 notes give "(   2)".
            Assert.Equal("笔记 (   2)", Text("header"));
            Assert.Equal(new[] { "Buy milk", "Old note" }, Items());

            phone.Tap("+");
            phone.Type("FIELD_NoteText", "Call mom");
            // Tapping the header saves the draft and returns to the main page, and the new note
            // goes first in storage, ahead of the earlier ones.
            phone.Tap("header");
            Assert.Equal("MainPage", Page);
            Assert.Equal(new[] { "Call mom", "Buy milk", "Old note" }, Stored());
        }

        [Fact]
        public void OpenAndEdit_ReplacesNoteAsFirst()
        {
            Store("Buy milk", "Call mom");
            Start();
            // Notes[1] is the second note, "Call mom", which TapItem below opens as position 2.
            Note original = App.ViewModel.Notes[1];

            phone.TapItem("MainListBox", 2);
            Assert.Equal("Call mom", Text("FIELD_NoteText"));
            // A freshly stored note reads "1 秒前" in the age field.
            Assert.Equal("1 秒前", Text("dateAgo").Trim());
            Assert.Equal(string.Format("{0:M}", DateTime.Now), Text("dateCreated"));
            phone.Type("FIELD_NoteText", "Call dad");
            phone.Tap("✓");

            Assert.Equal("Call dad", Text("header"));
            Assert.Equal(new[] { "Call dad", "Buy milk" }, Stored());

            // Edited again on the same page and saved by back, then by the header: still the same note.
            phone.Type("FIELD_NoteText", "Call dad again");
            // Back also saves. The edited note is now first, which is why TapItem then opens it as
            // position 1.
            phone.Back();
            Assert.Equal(new[] { "Call dad again", "Buy milk" }, Stored());
            phone.TapItem("MainListBox", 1);
            phone.Type("FIELD_NoteText", "Call dad at six");
            phone.Tap("header");
            var stored = new MainViewModel();
            stored.LoadData();
            Assert.Equal(new[] { "Call dad at six", "Buy milk" }, stored.Notes.Select(note => note.NoteText));
            // A new MainViewModel reads the file from scratch, so matching ID and creation date
            // show the edits replaced the note instead of adding new ones.
            Assert.Equal((original.NoteID, original.DateCreated), (stored.Notes[0].NoteID, stored.Notes[0].DateCreated));
        }

        [Fact]
        public void OpenAndEdit_EmptiedTextDeletesNote()
        {
            Store("Buy milk", "Call mom");
            Start();

            phone.TapItem("MainListBox", 1);
            phone.Type("FIELD_NoteText", "Buy");
            // Typing and then clearing leaves empty text, and saving empty text deletes the note
            // instead of storing it.
            phone.Type("FIELD_NoteText", "");
            phone.Tap("✓");

            Assert.Equal("MainPage", Page);
            Assert.Equal(new[] { "Call mom" }, Items());
            Assert.Equal(new[] { "Call mom" }, Stored());
        }

        [Fact]
        public void Browse_ArrowsAndFlicksMoveBetweenNotes()
        {
            Store("one", "two", "three");
            Start();
            phone.TapItem("MainListBox", 1);
            var previous = (Microsoft.Phone.Shell.ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0];
            var next = (Microsoft.Phone.Shell.ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[3];
            // On the first note the previous button is disabled; on the last, next is disabled.
            Assert.False(previous.IsEnabled);

            phone.Tap("下一个");
            Assert.Equal("two", Text("FIELD_NoteText"));
            // A negative flick velocity moves to the next note and a positive one to the previous.
            // A flick of 900 does not move, so 900 is below the threshold and 1500 is above it.
            phone.Flick(-1500);
            Assert.Equal("three", Text("FIELD_NoteText"));
            Assert.False(next.IsEnabled);
            phone.Flick(900);
            Assert.Equal("three", Text("FIELD_NoteText"));
            // This flick goes back from "three" to "two", so the previous button then reaches
            // "one".
            phone.Flick(1500);
            phone.Tap("上一个");
            Assert.Equal("one", Text("FIELD_NoteText"));
        }

        [Fact]
        public void Delete_AsksThenRemovesFromEditAndFromList()
        {
            Store("one", "two", "three");
            Start();

            phone.TapItem("MainListBox", 1);
            // phone.Answer supplies the user's reply to the confirmation box. Cancel keeps all
            // three notes; OK deletes the shown note and shows the following one, "two".
            phone.Answer = () => MessageBoxResult.Cancel;
            phone.Tap("删除");
            Assert.Equal(3, Stored().Count);
            phone.Answer = () => MessageBoxResult.OK;
            phone.Tap("删除");
            Assert.Equal("two", Text("FIELD_NoteText"));
            Assert.Equal(new[] { "two", "three" }, Stored());

            phone.Back();
            // After the first deletion the list is "two", "three", so holding position 2 opens the
            // context menu for "three".
            phone.Hold("MainListBox", 2);
            phone.Tap("删除");
            Assert.Equal(new[] { "two" }, Items());
            Assert.Equal(new[] { "two" }, Stored());
        }

        [Fact]
        public void Share_ByEmailAndSms()
        {
            Store("Buy milk", "Call mom");
            Start();

            phone.Hold("MainListBox", 2);
            phone.Tap("邮件");
            // An e-mail share has no recipient and uses the note text as both subject and body.
            Assert.Equal("e-mail to:  | subject: Call mom | body: Call mom", phone.Shown.Last());
            phone.Hold("MainListBox", 2);
            phone.Tap("短信");
            Assert.Equal("SMS: Call mom", phone.Shown.Last());

            phone.TapItem("MainListBox", 1);
            phone.Tap("邮件");
            Assert.Equal("e-mail to:  | subject: Buy milk | body: Buy milk", phone.Shown.Last());
            phone.Tap("短信");
            Assert.Equal("SMS: Buy milk", phone.Shown.Last());

            // Back from the task, the page still shows the note it was paged to.
            phone.Tap("下一个");
            // Sharing must not reset the paging: after moving to "Call mom", the page still shows
            // it when the share returns.
            phone.Tap("邮件");
            Assert.Equal("Call mom", Text("FIELD_NoteText"));
        }

        [Fact]
        public void Search_FiltersIgnoringCaseAndBoldsMatch()
        {
            Store("Buy milk", "Call mom", "buy bread");
            Start();

            phone.Tap("SearchBox");
            // Focusing the search box collapses the layout's first row to height 0.
            Assert.Equal(0, Find<RowDefinition>("LayoutRoot_Row0").Height.Value);
            phone.Type("SearchBox", "buy");
            Assert.Equal(new[] { "Buy milk", "buy bread" }, Items());
            var first = Find<ListBox>("MainListBox").Items[0].Tree().OfType<TextBlock>().First();
            // A search for "buy" matches "Buy" ignoring case. The first item's text is split into
            // runs for before, match and after, here "", "Buy", " milk", with the middle run bold.
            Assert.Equal(new[] { "", "Buy", " milk" }, first.Inlines.Select(run => run.Text));
            Assert.Equal(FontWeights.Bold, first.Inlines[1].FontWeight);

            // The ✓ button ends the search: all three notes come back and the watermark is shown
            // again.
            phone.Tap("✓");
            Assert.Equal(3, Items().Count);
            Assert.Equal("Search", Text("SearchBoxWatermark"));
        }

        [Fact]
        public void Settings_ShowsAppAndDeletesAll()
        {
            Store("one");
            Start();

            phone.Tap("SettingsImage");
            Assert.Equal("miNotes", Text("settings_appname"));
            Assert.Equal("版本:      1.0.0.0 模式:   试用", Text("settings_appversion").Trim());
            Assert.EndsWith(" " + DateTime.Now.Year, Text("settings_appcopyright"));
            phone.Tap("settings_appsupport");
            Assert.Equal("e-mail to: " + Application.Current.Resources["Global_SupportEmail"] + " | subject: miNotes:  | body: ", phone.Shown.Last());
            phone.Tap("settings_appreview");
            Assert.Equal("store page: miNotes", phone.Shown.Last());
            phone.Tap("header_panel");
            Assert.Equal("MainPage", Page);

            phone.Tap("SettingsImage");
            phone.Tap("删除");
            Assert.Equal("MainPage", Page);
            Assert.Empty(Items());
            Assert.False(System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication().FileExists(App.Filename_Notes1));
        }

        [Fact]
        public void Trial_ThreeNotesOfferTheStoreAndHidePlus()
        {
            Store("one", "two", "three");
            Start();

            // With three notes in trial mode, + stays on the main page, shows a trial message and
            // then opens the store page.
            phone.Tap("+");
            Assert.Equal("MainPage", Page);
            Assert.StartsWith("message box: 试用模式:", phone.Shown[0]);
            Assert.Equal("store page: miNotes", phone.Shown[1]);

            phone.TapItem("MainListBox", 1);
            // In trial mode the edit page's plus button is collapsed.
            Assert.Equal(Visibility.Collapsed, Find<StackPanel>("button_plus").Visibility);
        }

        [Fact]
        public void Restart_ReadsSavedNotesBack()
        {
            Store();
            Start();
            phone.Tap("+");
            phone.Type("FIELD_NoteText", "Buy milk");
            // Back alone saves the draft, so the second Start reads one note back.
            phone.Back();

            Start();
            Assert.Equal("笔记 (   1)", Text("header"));
            Assert.Equal(new[] { "Buy milk" }, Items());
        }

        [Fact]
        public void Tombstoning_KeepsDraftFocusAndScroll()
        {
            Store("Buy milk", "Call mom");
            Start();
            Find<ScrollViewer>("noteList").ScrollToVerticalOffset(120);
            phone.Tap("SearchBox");
            // Tombstone recreates the app state. The main page must keep its scroll offset and the
            // focused search box.
            phone.Tombstone();
            Assert.Equal(120, Find<ScrollViewer>("noteList").VerticalOffset);
            Assert.Same(phone.Page.FindName("SearchBox"), FocusManager.GetFocusedElement());

            phone.Back();
            phone.TapItem("MainListBox", 2);
            phone.Type("FIELD_NoteText", "Call dad");
            var before = phone.Page;
            phone.Tombstone();
            // After tombstoning, the edit page is a new object, yet it restores the draft text,
            // the focus, and the note's zero-based index: "Call mom" at position 2 gives "1".
            Assert.NotSame(before, phone.Page);
            Assert.Equal("Call dad", Text("FIELD_NoteText"));
            Assert.Equal("1", Text("FIELD_NoteIndex"));
            Assert.Same(phone.Page.FindName("FIELD_NoteText"), FocusManager.GetFocusedElement());
            phone.Tap("✓");
            Assert.Equal(new[] { "Call dad", "Buy milk" }, Stored());

            // New notes drafted when tombstoned stay new, the first one too.
            Store();
            Start();
            phone.Tap("+");
            phone.Type("FIELD_NoteText", "Buy milk");
            phone.Tombstone();
            phone.Tap("✓");
            // After the first ✓ the edit page stays open, so button_plus starts the second note.
            // Both drafts survive tombstoning as separate new notes instead of overwriting each
            // other.
            phone.Tap("button_plus");
            phone.Type("FIELD_NoteText", "Call mom");
            phone.Tombstone();
            phone.Tap("✓");
            Assert.Equal(new[] { "Call mom", "Buy milk" }, Stored());
        }

        [Fact]
        public void Rotation_ResizesNoteEditAndSettings()
        {
            Store("one");
            Start();
            phone.TapItem("MainListBox", 1);

            // Landscape sets the text box to 355 and the grid to 430; portrait restores 575 and
            // 700.
            phone.Rotate(PageOrientation.LandscapeLeft);
            Assert.Equal(355, Find<TextBox>("FIELD_NoteText").Height);
            Assert.Equal(430, Find<Grid>("ContentGrid").Height);
            phone.Rotate(PageOrientation.PortraitUp);
            Assert.Equal(575, Find<TextBox>("FIELD_NoteText").Height);
            Assert.Equal(700, Find<Grid>("ContentGrid").Height);

            phone.Back();
            phone.Tap("SettingsImage");
            phone.Rotate(PageOrientation.LandscapeRight);
            // Rotating on the settings page shows an orientation message, and the scroller keeps a
            // height of 700.
            Assert.Equal("message box: : Orientation [ok]", phone.Shown.Last());
            Assert.Equal(700, Find<ScrollViewer>("scroller").Height);
        }

        [Fact]
        public void Quit_BackOnEmptyMainPageWithPagesBehind()
        {
            Store();
            Start();
            phone.Tap("+");
            phone.Type("FIELD_NoteText", "x");
            phone.Type("FIELD_NoteText", "");
            phone.Tap("✓");
            Assert.Equal("MainPage", Page);

            // Back from the main page here closes the app instead of returning to an earlier page.
            phone.Back();
            Assert.True(phone.Closed);
        }
    }
}
