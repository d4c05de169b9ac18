/*
 * Runs the note editing page: it shows one note from App.ViewModel.Notes by position, creates new
 * notes, saves edits, deletes notes and steps to neighbouring notes with app bar buttons or
 * flicks. Page state lives in four text controls used as string flags (note text, new, changed,
 * index). OnNavigatedFrom stores them in the page State, and OnNavigatedTo reads them back when a
 * fresh instance is built after the app was suspended. The index field and FIELD_NoteIndex must
 * agree, because every lookup, save, delete and arrow update reads index. Focus changes shrink and
 * then restore the text box and content grid heights for the current orientation.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Media;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.ComponentModel;
using System.Globalization;


namespace miNotes
{
    public partial class NoteEdit : PhoneApplicationPage
    {
        /// <summary>
        /// Set only in the constructor and cleared in OnNavigatedFrom; true means this object was
        /// just built, so a PreservingPageState key found in State marks a return after the app was
        /// suspended.
        /// </summary>
        bool newPageInstance = false;
        /// <summary>
        /// Number of trimmed characters the header title keeps before "..." is appended in
        /// FIELD_NoteText_KeyUp.
        /// </summary>
        int titleLength = 20;
        /// <summary>
        /// Position of the shown note in App.ViewModel.Notes, mirrored as text in FIELD_NoteIndex
        /// so it can be kept in the page State.
        /// </summary>
        int index;
        /// <summary>
        /// Receives the query value; TryGetValue sets it to null when the query has no
        /// selectedIndex, which OnPageLoaded reads as a new note.
        /// </summary>
        string selectedIndex = "";
        /// <summary>
        /// Heights used when the text box has no focus; the focused layout in
        /// FIELD_NoteText_GotFocus uses smaller fixed values instead.
        /// </summary>
        const int textboxPortraitHeight = 575;
        const int contentGridPortraitHeight = 700;
        const int textboxLandscapeHeight = 355;
        const int contentGridLandscapeHeight = 430;

        public NoteEdit()
        {
            InitializeComponent();
            newPageInstance = true;
            // Orientation changes always apply the unfocused heights, whether or not the text box
            // has focus at the time.
            OrientationChanged += OnOrientationChanged;
        }


        /// <summary>
        /// Chooses between two arrivals: after suspension it reads back the flag controls and
        /// index, otherwise it opens the note named by the selectedIndex query or starts a blank
        /// new note.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Loaded += OnPageLoaded;

            // Restore view model and UI state if necessary
            if (newPageInstance && this.State.ContainsKey("PreservingPageState"))
            {
                // Every flag control is restored before index is parsed, and an empty restored
                // index falls back to position 0.
                StateUtils.RestoreState(this.State, FIELD_NoteText, "");
                StateUtils.RestoreState(this.State, FIELD_NoteNew, "");
                StateUtils.RestoreState(this.State, FIELD_NoteChanged, "");
                StateUtils.RestoreState(this.State, FIELD_NoteIndex, "");
                if (FIELD_NoteIndex.Text == "") { index = 0; }
                else
                { index = int.Parse(FIELD_NoteIndex.Text); }
                // Focus runs GotFocus, which writes index into FIELD_NoteIndex, so it comes after the
                // index is read back.
                StateUtils.RestoreFocusState(this.State, FIELD_NoteText);
                
                // A new note being drafted is not looked up, so it stays new and needs no note in
                // the list. An edit throws if the list holds fewer notes than the restored index.
                Note selectedNote = FIELD_NoteNew.Text == "true" ? null : App.ViewModel.Notes[index];
                if (selectedNote != null)
                {
                    this.header.Text = selectedNote.NoteTitle;
                    // Only an edit of Notes[index] comes here, so the new-note flag stays clear.
                    FIELD_NoteNew.Text = "";
                    // Both date labels come from DateModified, one as relative wording and one as
                    // month and day through the "{0:M}" pattern.
                    Converter_RelativeDateTime relativeDateTimeConverter = new Converter_RelativeDateTime();
                    dateAgo.Text = relativeDateTimeConverter.Convert(selectedNote.DateModified, typeof(string), null, CultureInfo.CurrentCulture).ToString();
                    Converter_FormatString formatStringConverter = new Converter_FormatString();
                    dateCreated.Text = formatStringConverter.Convert(selectedNote.DateModified, typeof(string), "{0:M}", CultureInfo.CurrentCulture).ToString();
                }
            }

            else
            {
                // A normal arrival starts clean; FIELD_NoteText_KeyUp is the only handler that
                // sets this flag to "true".
                FIELD_NoteChanged.Text = "false";
                App app = (App)Application.Current;
                if (app.isTrial == true)
                {
                    // In trial mode the add button is hidden once three or more notes exist;
                    // trash_Completed shows it again below three.
                    if (App.ViewModel.Notes.Count > 2)
                    { button_plus.Visibility = Visibility.Collapsed; }
                }

                // A page returned to (from a task, say) while it shows a saved note shows that note
                // again, not the one its query first named.
                if (!newPageInstance && FIELD_NoteNew.Text != "true" && FIELD_NoteText.Text != "")
                    NavigationContext.QueryString["selectedIndex"] = index.ToString();

                // Start new note creation if no selectedIndex
                if (NavigationContext.QueryString.TryGetValue("selectedIndex", out selectedIndex))
                {
                    // int.Parse throws on a value that is not a number; only the list lookup
                    // further down sits inside the try.
                    index = int.Parse(selectedIndex);
                    FIELD_NoteIndex.Text = index.ToString();
                    appbar_arrowvisibility();

                    // A negative index binds nothing. An out-of-range lookup that throws is caught
                    // and ignored, so the page keeps whatever DataContext it had.
                    if (index >= 0)
                    {
                        try
                        {
                            Note selectedNote = App.ViewModel.Notes[index];
                            if (selectedNote != null)
                            {
                                // The note becomes the page DataContext; the done button stays
                                // hidden until the text box gets focus and GotFocus shows it.
                                this.DataContext = selectedNote;
                                button_done.Visibility = Visibility.Collapsed;
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    // New-note setup: clearing DataContext drops any shown note, the app bar hides
                    // while typing, and FIELD_NoteNew set to "true" makes later saves insert a
                    // note with a new ID.
                    this.DataContext = null;
                    this.header.Text = "新建笔记    ";
                    button_done.Visibility = Visibility.Visible;
                    ApplicationBar.IsVisible = false;
                    dateAgo.Text = "今天   ";
                    // The created label is the day and abbreviated month followed by the short
                    // time, both taken from the current clock.
                    dateCreated.Text = DateTime.Today.ToString("dd MMM") + " " + DateTime.Now.ToShortTimeString();
                    FIELD_NoteText.Text = "";
                    FIELD_NoteText.Focus();
                    FIELD_NoteNew.Text = "true";
                }

            }

        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Each flag control is saved so that OnNavigatedTo can rebuild the page if this
            // instance is discarded while the user is away.
            StateUtils.PreserveState(this.State, FIELD_NoteText);
            StateUtils.PreserveState(this.State, FIELD_NoteChanged);
            StateUtils.PreserveState(this.State, FIELD_NoteNew);
            StateUtils.PreserveState(this.State, FIELD_NoteIndex);
            StateUtils.PreserveFocusState(this.State, FIELD_NoteText);

            // Cleared so that a return to this same instance takes the fresh-navigation branch,
            // even though the State key is present; that branch then shows the current index.
            newPageInstance = false;
            this.State["PreservingPageState"] = true;
        }

        void OnPageLoaded(object sender, RoutedEventArgs args)
        {
            // Focus on the text control only when a new page instance starts
            // and we have a state to preserve. In this case the page has
            // just reloaded so we need to focus on the control manually.
            if (newPageInstance && this.State.ContainsKey("PreservingPageState"))
            {
                if (FIELD_NoteChanged.Text == "true") FIELD_NoteText.Focus();
            }
            else
            {
                // New note created
                if (string.IsNullOrEmpty(selectedIndex))
                { FIELD_NoteText.Focus(); }
            }
        }

        /// <summary>
        /// LandscapeLeft and LandscapeRight get the landscape heights; every other orientation
        /// value, None included, gets the portrait heights.
        /// </summary>
        protected void OnOrientationChanged(object sender, OrientationChangedEventArgs args)
        {
            if (args.Orientation == PageOrientation.LandscapeLeft)
            {
                    FIELD_NoteText.Height = textboxLandscapeHeight;
                    ContentGrid.Height = contentGridLandscapeHeight;
            }

            else if (args.Orientation == PageOrientation.LandscapeRight)
            {
                FIELD_NoteText.Height = textboxLandscapeHeight;
                ContentGrid.Height = contentGridLandscapeHeight;
            }

            else
            {
                FIELD_NoteText.Height = textboxPortraitHeight;
                ContentGrid.Height = contentGridPortraitHeight;
            }
        }

        /// <summary>
        /// Picks heights by orientation name; an orientation of None matches neither test, so the
        /// heights stay as they are.
        /// </summary>
        void resizeNoteText(object sender, System.EventArgs e)
        {
            if (this.Orientation.ToString() == "Portrait" || this.Orientation.ToString() == "PortraitUp" || this.Orientation.ToString() == "PortraitDown")
            {
                FIELD_NoteText.Height = textboxPortraitHeight;
                ContentGrid.Height = contentGridPortraitHeight;
            }
            else if (this.Orientation.ToString() == "Landscape" || this.Orientation.ToString() == "LandscapeLeft" || this.Orientation.ToString() == "LandscapeRight")
            {
                FIELD_NoteText.Height = textboxLandscapeHeight;
                ContentGrid.Height = contentGridLandscapeHeight;
            }
        }


        private void FIELD_NoteText_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// On each key release while the trimmed text is non-empty, marks the note changed and
        /// rebuilds the header title; text that is empty or only whitespace changes nothing.
        /// </summary>
        private void FIELD_NoteText_KeyUp(object sender, KeyEventArgs e)
        {
            String title = "";
            if (FIELD_NoteText.Text.Trim().Length > 0)
            {
                // Releasing Escape does not mark the note changed.
                if (e.Key.ToString() != "未知     " && e.Key.ToString() != "Escape")
                {
                    FIELD_NoteChanged.Text = "true";
                }

                // With titleLength 20, "Shopping" stays "Shopping" and a 30-character text keeps
                // its first 20 characters plus "...". Text of exactly 20 characters also gets
                // "..." because the test is strictly less than.
                if (FIELD_NoteText.Text.Trim().Length < titleLength)
                    title = FIELD_NoteText.Text.Trim().Substring(0, FIELD_NoteText.Text.Trim().Length);
                else
                    title = FIELD_NoteText.Text.Trim().Substring(0, titleLength) + "...";

                // The title is cut at the first carriage return so only the first line shows, e.g.
                // "Buy milk\rEggs" becomes "Buy milk".
                if (title.IndexOf("\r") > -1)
                {
                    title = title.Substring(0, title.IndexOf("\r"));
                }

                header.Text = title;
            }
        }

        /// <summary>
        /// Enters the editing layout: hides the app bar, shows the done button, collapses the top
        /// grid row to 0 and sets smaller box and grid heights. button_done_Click undoes all of
        /// these; LostFocus restores only the heights.
        /// </summary>
        private void FIELD_NoteText_GotFocus(object sender, RoutedEventArgs e)
        {
            ApplicationBar.IsVisible = false;
            // Keeps the index control in step with index, so the right position is preserved if
            // the page is left while editing.
            FIELD_NoteIndex.Text = index.ToString();
            button_done.Visibility = Visibility.Visible;
            ContentGrid_Row0.Height = new GridLength(0);
                
            if (this.Orientation.ToString() == "Portrait" || this.Orientation.ToString() == "PortraitUp" || this.Orientation.ToString() == "PortraitDown")
            {
                FIELD_NoteText.Height = 240;
                ContentGrid.Height = 295;
            }
            else if (this.Orientation.ToString() == "Landscape" || this.Orientation.ToString() == "LandscapeLeft" || this.Orientation.ToString() == "LandscapeRight")
            {
                FIELD_NoteText.Height = 50;
                ContentGrid.Height = 125;
            }
        }

        /// <summary>
        /// Restores only the unfocused heights; the hidden app bar, the visible done button and the
        /// collapsed top row stay until button_done_Click resets them.
        /// </summary>
        private void FIELD_NoteText_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Orientation.ToString() == "Portrait" || this.Orientation.ToString() == "PortraitUp" || this.Orientation.ToString() == "PortraitDown")
            {
                FIELD_NoteText.Height = textboxPortraitHeight;
                ContentGrid.Height = contentGridPortraitHeight;
            }
            else if (this.Orientation.ToString() == "Landscape" || this.Orientation.ToString() == "LandscapeLeft" || this.Orientation.ToString() == "LandscapeRight")
            {
                FIELD_NoteText.Height = textboxLandscapeHeight;
                ContentGrid.Height = contentGridLandscapeHeight;
            }
        }


        /// <summary>
        /// Only flicks faster than 1000 in either horizontal direction count. A leftward flick
        /// (negative velocity) moves to index + 1 and a rightward one to index - 1, with the same
        /// bounds checks as the app bar buttons.
        /// </summary>
        private void OnFlick(object sender, FlickGestureEventArgs e)
        {
            if (e.HorizontalVelocity > 1000 || e.HorizontalVelocity < -1000)
            {
                if (e.HorizontalVelocity < 0) { appbar_up_Click(null, null); }
                else { appbar_down_Click(null, null); }
            }
        }

        /// <summary>
        /// Shows an indeterminate white progress bar in place of the header, saves a changed
        /// non-empty note, then lets the back navigation go ahead, since e.Cancel is never set.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            header.Visibility = System.Windows.Visibility.Collapsed;
            header_info.Text = "正在返回...     ";
            ProgressBar progress_bar = new ProgressBar();
            progress_bar.IsIndeterminate = true;
            SolidColorBrush solidColorBrushWhite = new SolidColorBrush();
            solidColorBrushWhite.Color = Color.FromArgb(255, 255, 255, 255);
            progress_bar.Foreground = solidColorBrushWhite;
            header_panel.Children.Add(progress_bar);

            // Back key: a dirty new note is inserted with a fresh ID. A dirty existing note is
            // removed at index and saved again with its ID and creation date, so editing replaces
            // the old entry instead of adding a second one.
            if (FIELD_NoteChanged.Text == "true")
            {
                if (FIELD_NoteNew.Text == "true")
                {
                    // A new note whose text is empty is not saved; the page navigates to the main
                    // page instead.
                    if (FIELD_NoteText.Text != "")
                    {
                        var note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = DateTime.Now,
                            NoteID = Guid.NewGuid(),
                        };
                        note.Save();
                        FIELD_NoteNew.Text = "";
                        header.Text = note.NoteTitle;
                    }
                    else
                    {
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    }
                }
                else
                {
                    // On this path an existing note whose text was cleared stays in the list
                    // unchanged, whereas button_done_Click deletes it.
                    if (FIELD_NoteText.Text != "")
                    {
                        var note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = App.ViewModel.Notes[index].DateCreated,
                            NoteID = App.ViewModel.Notes[index].NoteID,
                        };
                        App.ViewModel.Notes.RemoveAt(index);
                        note.Save();
                        header.Text = note.NoteTitle;
                        FIELD_NoteNew.Text = "";
                    }
                }
            }

            base.OnBackKeyPress(e);
        }


        /// <summary>
        /// Saves the same way OnBackKeyPress does, then goes back to the previous page, or opens
        /// the main page when there is no back stack.
        /// </summary>
        private void button_notes_Click(object sender, EventArgs e)
        {
            header.Visibility = System.Windows.Visibility.Collapsed;
            ProgressBar progress_bar = new ProgressBar();
            progress_bar.IsIndeterminate = true;
            SolidColorBrush solidColorBrushWhite = new SolidColorBrush();
            solidColorBrushWhite.Color = Color.FromArgb(255, 255, 255, 255);
            progress_bar.Foreground = solidColorBrushWhite;
            header_panel.Children.Add(progress_bar);

            if (FIELD_NoteChanged.Text == "true")
            {
                // The status line says saving only when the changed flag is set; otherwise it says
                // returning.
                header_info.Text = "保存中...   ";


                if (FIELD_NoteNew.Text == "true")
                {
                    if (FIELD_NoteText.Text != "")
                    {
                        var note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = DateTime.Now,
                            NoteID = Guid.NewGuid(),
                        };
                        note.Save();
                    }
                }
                else
                {
                    if (FIELD_NoteText.Text != "")
                    {
                        var note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = App.ViewModel.Notes[index].DateCreated,
                            NoteID = App.ViewModel.Notes[index].NoteID,
                        };
                        App.ViewModel.Notes.RemoveAt(index);
                        note.Save();
                    }
                }

            }
            else
            {
                header_info.Text = "正在返回...     ";
            }


            if (NavigationService.CanGoBack)
            { 
                NavigationService.GoBack();
            }
            else
            {
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }

        }





        /// <summary>
        /// Starts a blank new note in place. In trial mode with three or more notes it shows a
        /// message instead, and any exception during setup is caught and reported in a message box.
        /// </summary>
        void button_plus_Click(object sender, EventArgs e)
        {
            try
            {
                App app = (App)Application.Current;
                if (app.isTrial == true)
                {
                    if (App.ViewModel.Notes.Count > 2)
                    {
                        MessageBox.Show("试用模式      ");
                    }
                    else
                    {
                        this.DataContext = null;
                        // Arrow state is refreshed with the current index, since starting a new
                        // note does not change index.
                        appbar_arrowvisibility();
                        this.header.Text = "新建笔记    ";
                        button_done.Visibility = Visibility.Visible;
                        ApplicationBar.IsVisible = false;
                        dateAgo.Text = "今天   ";
                        dateCreated.Text = DateTime.Today.ToString("dd MMM") + " " + DateTime.Now.ToShortTimeString();
                        FIELD_NoteText.Text = "";
                        FIELD_NoteText.Focus();
                        FIELD_NoteNew.Text = "true";
                    }
                }
                else
                {
                    this.DataContext = null;
                    appbar_arrowvisibility();
                    this.header.Text = "新建笔记    ";
                    button_done.Visibility = Visibility.Visible;
                    ApplicationBar.IsVisible = false;
                    dateAgo.Text = "今天   ";
                    dateCreated.Text = DateTime.Today.ToString("dd MMM") + " " + DateTime.Now.ToShortTimeString();
                    FIELD_NoteText.Text = "";
                    FIELD_NoteText.Focus();
                    FIELD_NoteNew.Text = "true";
                }
            }
            catch { MessageBox.Show("错误: 无法添加新笔记.              "); }
        }


        //  !! done button with raw text field !!
        private void button_done_Click(object sender, EventArgs e)
        {
            // Commits the edit: a changed new note is inserted, a changed existing note is
            // replaced, and an existing note emptied of text is deleted and the list written to
            // storage. After any of these, the editing layout is reset.
            if (FIELD_NoteChanged.Text == "true")
            {
                Note note = null;
                if (FIELD_NoteNew.Text == "true")
                {
                    if (FIELD_NoteText.Text != "")
                    {
                        note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = DateTime.Now,
                            NoteID = Guid.NewGuid(),
                        };
                        note.Save();
                        index = 0;
                        FIELD_NoteIndex.Text = index.ToString();
                        appbar_arrowvisibility();
                        // Adding a note may reach the trial limit, so the add button is hidden
                        // once the list holds three or more notes.
                        App app = (App)Application.Current;
                        if (app.isTrial == true)
                        {
                            if (App.ViewModel.Notes.Count > 2)
                            { button_plus.Visibility = Visibility.Collapsed; }
                        }
                        header.Text = note.NoteTitle;
                        FIELD_NoteNew.Text = "";
                        // The date labels are filled only when blank; labels that already show
                        // dates are kept.
                        if (dateAgo.Text == "") dateAgo.Text = "今天   ";
                        if (dateCreated.Text == "") dateCreated.Text = DateTime.Today.ToString("dd MMM") + " " + DateTime.Now.ToShortTimeString();
                    }
                    else
                    {
                        NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    }
                }

                else
                {
                    if (FIELD_NoteText.Text != "")
                    {
                        note = new Note
                        {
                            NoteTitle = "",
                            NoteText = FIELD_NoteText.Text,
                            DateModified = DateTime.Now,
                            DateCreated = App.ViewModel.Notes[index].DateCreated,
                            NoteID = App.ViewModel.Notes[index].NoteID,
                        };
                        // DateCreated and NoteID were read before RemoveAt, because after the
                        // removal Notes[index] is a different note or out of range.
                        App.ViewModel.Notes.RemoveAt(index);
                        note.Save();
                        // The saved note is now first, so the page shows index 0.
                        index = 0;
                        FIELD_NoteIndex.Text = index.ToString();
                        appbar_arrowvisibility();
                        header.Text = note.NoteTitle;
                        FIELD_NoteNew.Text = "";
                        if (dateAgo.Text == "") dateAgo.Text = "今天   ";
                        if (dateCreated.Text == "") dateCreated.Text = DateTime.Today.ToString("dd MMM") + " " + DateTime.Now.ToShortTimeString();
                    }
                    else
                    {
                        // Text emptied on an existing note deletes it, with the same removal,
                        // trash animation and full-list write as appbar_delete_Click, then a step
                        // back when the back stack allows.
                        App.ViewModel.Notes.RemoveAt(index);
                        FIELD_NoteChanged.Text = "false";
                        appbar_arrowvisibility();
                        trash.Begin();

                        IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                        // FileMode.Create replaces any existing file, so the stored file holds
                        // just the list as it stands after the removal.
                        using (IsolatedStorageFileStream stream = isf.OpenFile(App.Filename_Notes1, FileMode.Create, FileAccess.Write))
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream))
                            {
                                writer.WriteList(App.ViewModel.Notes.ToList<Note>());
                                stream.Close();
                            }
                        }

                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                }

            }
            else
            {
            }

            // Resets what GotFocus set: the app bar returns, the done button hides, both flags are
            // cleared and the top row goes back to 50.
            ApplicationBar.IsVisible = true;
            button_done.Visibility = Visibility.Collapsed;
            FIELD_NoteChanged.Text = "";
            FIELD_NoteNew.Text = "";
                

            ContentGrid_Row0.Height = new GridLength(50);
            if (this.Orientation.ToString() == "Portrait" || this.Orientation.ToString() == "PortraitUp" || this.Orientation.ToString() == "PortraitDown")
            {
                FIELD_NoteText.Height = textboxPortraitHeight;
                ContentGrid.Height = contentGridPortraitHeight;
            }
            else if (this.Orientation.ToString() == "Landscape" || this.Orientation.ToString() == "LandscapeLeft" || this.Orientation.ToString() == "LandscapeRight")
            {
                FIELD_NoteText.Height = textboxLandscapeHeight;
                ContentGrid.Height = contentGridLandscapeHeight;
            }
        }


        /// <summary>
        /// Steps to the previous note and does nothing at index 0; the actual move happens in
        /// note_slideout_right_Completed once the slide-out animation ends.
        /// </summary>
        private void appbar_down_Click(object sender, EventArgs e)
        {
            if (index > 0)
            {
                note_slideout_right.Begin();
            }
        }

        /// <summary>
        /// After the slide-out, index and FIELD_NoteIndex drop by one, the arrows refresh, the note
        /// is bound, the changed flag resets so the next note starts clean, and the slide-in plays;
        /// any exception is swallowed.
        /// </summary>
        private void note_slideout_right_Completed(object sender, EventArgs e)
        {
            try
            {
                index = index - 1;
                FIELD_NoteIndex.Text = index.ToString();
                appbar_arrowvisibility();
                Note note = App.ViewModel.Notes[index];
                this.DataContext = note;
                FIELD_NoteChanged.Text = "false";
                note_slidein_right.Begin();
            }
            catch { }
        }


        /// <summary>
        /// Steps to the next note only when one exists after index; note_slideout_left_Completed
        /// does the move.
        /// </summary>
        private void appbar_up_Click(object sender, EventArgs e)
        {
            if (index < App.ViewModel.Notes.Count - 1)
            {
                note_slideout_left.Begin();
            }
        }

        /// <summary>
        /// Mirror of note_slideout_right_Completed that moves to index + 1 and plays the left
        /// slide-in.
        /// </summary>
        private void note_slideout_left_Completed(object sender, EventArgs e)
        {
            try
            {
                index = index + 1;
                FIELD_NoteIndex.Text = index.ToString();
                appbar_arrowvisibility();
                Note note = App.ViewModel.Notes[index];
                this.DataContext = note;
                FIELD_NoteChanged.Text = "false";
                note_slidein_left.Begin();
            }
            catch { }
        }

        /// <summary>
        /// Uses the stored Notes[index], so text typed but not yet saved is not part of what is
        /// sent.
        /// </summary>
        private void appbar_email_Click(object sender, EventArgs e)
        {
            Note note = App.ViewModel.Notes[index];
            note.sendEmail();
        }

        private void appbar_sms_Click(object sender, EventArgs e)
        {
            Note note = App.ViewModel.Notes[index];
            note.sendSMS();
        }

        /// <summary>
        /// Confirms by title, removes the note, writes the remaining list to isolated storage and
        /// plays the trash animation; trash_Completed then chooses which note to show.
        /// </summary>
        private void appbar_delete_Click(object sender, EventArgs e)
        {
            if (index < App.ViewModel.Notes.Count)
            {
                MessageBoxResult result = MessageBox.Show("你确定要删除 '                         "
                    + App.ViewModel.Notes[index].NoteTitle + "'?",
                    "删除笔记       ", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    App.ViewModel.Notes.RemoveAt(index);
                    FIELD_NoteChanged.Text = "false";
                    appbar_arrowvisibility();
                    trash.Begin();

                    IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                    using (IsolatedStorageFileStream stream = isf.OpenFile(App.Filename_Notes1, FileMode.Create, FileAccess.Write))
                    {
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            writer.WriteList(App.ViewModel.Notes.ToList<Note>());
                            stream.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no notes left the main page opens; if the removed note was the last one, index
        /// steps back by one. Example: deleting index 2 of three leaves Count 2, so index becomes
        /// 1, while deleting index 0 of three keeps index 0, which now holds the former second
        /// note.
        /// </summary>
        private void trash_Completed(object sender, EventArgs e)
        {
            if (App.ViewModel.Notes.Count == 0)
            {
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
            else
            {

                if (index == App.ViewModel.Notes.Count)
                {
                    index = index - 1;
                    FIELD_NoteIndex.Text = index.ToString();
                }
                else
                {
                }
               
                Note note = App.ViewModel.Notes[index];
                if (note == null)
                {
                    NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                }
                else
                {
                    this.DataContext = note;
                    FIELD_NoteChanged.Text = "false";
                    App app = (App)Application.Current;
                    if (app.isTrial == true)
                    {
                        // A deletion may bring a trial user back under the limit, so the add
                        // button shows again below three notes.
                        if (App.ViewModel.Notes.Count < 3)
                        { button_plus.Visibility = Visibility.Visible; }
                    }
                    trash_next.Begin();
                }
            }
        }

        /// <summary>
        /// Sets the previous (Buttons[0]) and next (Buttons[3]) app bar buttons. Both are off with
        /// fewer than two notes; previous is off at index 0; next is off at the last index or at
        /// Count itself, which happens just after the last note is deleted. Example: five notes at
        /// index 4 give previous on and next off.
        /// </summary>
        private void appbar_arrowvisibility()
        {
            ApplicationBarIconButton appbar_down = (ApplicationBarIconButton)this.ApplicationBar.Buttons[0];
            ApplicationBarIconButton appbar_up = (ApplicationBarIconButton)this.ApplicationBar.Buttons[3];
            if (App.ViewModel.Notes.Count < 2)
            {
                appbar_down.IsEnabled = false;
                appbar_up.IsEnabled = false;
            }
            else
            {
                appbar_down.IsEnabled = true;
                appbar_up.IsEnabled = true;
            }

            if (index == 0)
            { appbar_down.IsEnabled = false; }
            if (index == App.ViewModel.Notes.Count - 1 || index == App.ViewModel.Notes.Count)
            { appbar_up.IsEnabled = false; }

        }


    }
}
