/*
 * Runs the main note list page: it shows the app's notes, filters them as the user types in a
 * search box, and starts the edit, settings and delete actions. The page's DataContext is swapped
 * between the full App.ViewModel.Notes collection and the filtered NotesSearch list, and the
 * search-mode flag decides whether the back key leaves search or leaves the page. On first load a
 * splash popup covers the page for two seconds. Deleting a note rewrites the whole notes file, and
 * navigation events save and restore list and search box state for tombstoning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Threading;

namespace miNotes
{
    public partial class MainPage : AutoRotatePage
    {

        /// <summary>
        /// Set true by the constructor and false on navigating away, so OnNavigatedTo can tell a
        /// freshly built page from the same instance coming back.
        /// </summary>
        private Boolean newPageInstance = false;                    //支持Windows Phone 7.5  “Tombstoning”
        /// <summary>
        /// True while the search UI is open; the back key and the done button clear it.
        /// </summary>
        private Boolean searchEnabled = false;

        /// <summary>
        /// Snapshot list of notes shown while searching; it is rebuilt on load and on each search
        /// text change, not when a note is deleted.
        /// </summary>
        private List<Note> NotesSearch;

        private BackgroundWorker backgroundWorker;
        private Popup myPopup;

        public MainPage()
        {
            InitializeComponent();

            // The splash popup and its timer are only created before the notes are first loaded,
            // so a page built later in a running app skips them.
            if (!App.ViewModel.IsDataLoaded)
            {
                myPopup = new Popup();
                myPopup.IsOpen = true;
                AnimatedSplashScreen splashscreen = new AnimatedSplashScreen();
                myPopup.Child = splashscreen;

                backgroundWorker = new BackgroundWorker();

                RunBackgroundWorker();
            }
            newPageInstance = true;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            OrientationChanged += new
                EventHandler<OrientationChangedEventArgs>(OnOrientationChanged);
            
        }

       
        
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                
                // This runs after the constructor has opened the splash popup, so the popup is
                // already showing while the notes load.
                App.ViewModel.LoadData();
            }

            this.DataContext = App.ViewModel.Notes;

            if (App.ViewModel.Notes.Count > 0)
            {
                nonotes.Visibility = Visibility.Collapsed;
                // Row 1 of the layout gets 59 pixels only when there are notes, and 0 when the
                // list is empty.
                LayoutRoot_Row1.Height = new GridLength(59);
            }
            else
            {
                nonotes.Text = "无笔记     ";
                nonotes.Visibility = Visibility.Visible;
                LayoutRoot_Row1.Height = new GridLength(0);
            }

            // The list ends up bound to a copy of this snapshot, not to Notes itself, replacing
            // the DataContext set above.
            NotesSearch = App.ViewModel.Notes.ToList();
            this.DataContext = NotesSearch.ToList();

            // Non-empty search text re-runs the filter here; passing null arguments works because
            // SearchBox_TextChanged uses neither.
            if (SearchBox.Text != "")
            {
                SearchGrid_Col1.Width = new GridLength(0);
                LayoutRoot_Row0.Height = new GridLength(0);
                SearchBox_TextChanged(null, null);
                SearchBox.Focus();
            }
            else if (!searchEnabled)
            {
                SearchGrid_Col1.Width = new GridLength(0);
            }

            if (App.ViewModel.Notes.Count == 0)
            {
                header.Text = "笔记   "; 
            }
            else
            {
                header.Text = "笔记 (   " + App.ViewModel.Notes.Count + ")";
            }
        }


        /// <summary>
        /// Both handlers are attached before RunWorkerAsync starts the worker. DoWork only sleeps
        /// two seconds on a worker thread, giving the splash its display time, and the completion
        /// handler closes the popup through the Dispatcher.
        /// </summary>
        private void RunBackgroundWorker()
        {
            backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((s, args) =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(2));

            });

            //close pop up window after our background job is done
            backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((s, args) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
               {
                   myPopup.IsOpen = false;
               }));
            });
            backgroundWorker.RunWorkerAsync();
        }


    protected void OnOrientationChanged(object sender,
        OrientationChangedEventArgs args)
    {
        if ((this.Orientation.ToString() == "Portrait") || (this.Orientation.ToString() == "PortraitUp")
            || (this.Orientation.ToString() == "PortraitDown"))
        {
           
        }
        else if ((this.Orientation.ToString() == "Landscape") || (this.Orientation.ToString() == "LandscapeLeft") 
            || (this.Orientation.ToString() == "LandscapeRight"))
        {
            

        }
    }
           
        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// The button's Tag carries its Note; the query string uses the note's index in the full
        /// Notes collection, not in the filtered list, so the edit page gets the same note while
        /// searching.
        /// </summary>
        private void ListItemButton_Click(object sender, RoutedEventArgs e)
        {
          
            Note selectedNote = (sender as System.Windows.Controls.Button).Tag as Note;
            this.NavigationService.Navigate(new Uri("/NoteEdit.xaml?selectedIndex=" + App.ViewModel.Notes.IndexOf(selectedNote).ToString(), UriKind.Relative));
            
        }

        /// <summary>
        /// While searching, the back key only leaves search mode and is cancelled. Otherwise, with
        /// no notes and a page to go back to, navigation is cancelled and the app quits instead.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            if (searchEnabled)
            {
                searchEnabled = false;
                SearchGrid_Col1.Width = new GridLength(0);
                LayoutRoot_Row0.Height = new GridLength(69);
                SearchBox.Text = "";
                SearchBoxWatermark.Text = "Search";
                DataContext = App.ViewModel.Notes;
                e.Cancel = true;
            }
            else if (NavigationService.CanGoBack && App.ViewModel.Notes.Count == 0)
            {
                e.Cancel = true;
                App.Quit();
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Matches the lower-cased query as a substring of the lower-cased note text, so 'Milk'
            // finds 'buy milk'; an empty query matches every note.
            NotesSearch = App.ViewModel.Notes.Where(x => x.NoteText.ToLower().Contains(SearchBox.Text.ToLower())).ToList();
            if (NotesSearch.Count == 0)
            {
                nonotes.Text = "无结果       ";
                nonotes.Visibility = Visibility.Visible;
            }
            else
            {
                nonotes.Visibility = Visibility.Collapsed;
            }

            this.DataContext = NotesSearch;
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {

            // Entering the box switches to search mode: column 1 opens to 76 pixels and row 0
            // collapses; the DataContext moves to NotesSearch, which may still hold the previous
            // filter's result.
            searchEnabled = true;
            SearchGrid_Col1.Width = new GridLength(76);
            LayoutRoot_Row0.Height = new GridLength(0);
            SearchBoxWatermark.Text = "";
            this.DataContext = NotesSearch;

        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void button_plus_Click(object sender, EventArgs e)
        {
            App app = (Application.Current as App);

            // In trial mode adding is blocked once three or more notes exist (Count > 2); OK on
            // the prompt opens the Marketplace detail page, Cancel does nothing.
            if (app.isTrial && (App.ViewModel.Notes.Count > 2))
            {
                MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.Resources["Global_TrialModeMessage"] as string, "试用模式      ", MessageBoxButton.OKCancel);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    var marketplaceDetailTask = new MarketplaceDetailTask();
                    marketplaceDetailTask.Show();
                }
            }
            else
            {
                this.NavigationService.Navigate(new Uri("/NoteEdit.xaml", UriKind.Relative));
            }
        }

        private void button_settings_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/settings.xaml", UriKind.Relative));
        }

        private void button_done_Click(object sender, EventArgs e)
        {

            // Same reset as the search branch of OnBackKeyPress; a change to one should be
            // mirrored in the other.
            searchEnabled = false;
            SearchGrid_Col1.Width = new GridLength(0);
            LayoutRoot_Row0.Height = new GridLength(69);
            SearchBox.Text = "";
            SearchBoxWatermark.Text = "Search";
            DataContext = App.ViewModel.Notes;

        }

        private void Context_ItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // The note comes from the menu item's DataContext, set by the list item it belongs to.
            Note thisNote = (sender as MenuItem).DataContext as Note;
            MessageBoxResult messageBoxResult = MessageBox.Show("你确定要删除 '                         " + thisNote.NoteTitle + "'?", "删除笔记       ", MessageBoxButton.OKCancel);
            if (messageBoxResult == MessageBoxResult.OK)
            {
                App.ViewModel.Notes.Remove(thisNote);
                this.DataContext = App.ViewModel.Notes;

                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

                // The whole file is recreated after removal: FileMode.Create truncates it, and
                // WriteList writes the count then each note, the layout ReadList reads back.
                using (IsolatedStorageFileStream fsNotes = isolatedStorage.OpenFile(App.Filename_Notes1, FileMode.Create, FileAccess.Write))
                using (var fsw = new BinaryWriter(fsNotes))
                {
                    fsw.WriteList(App.ViewModel.Notes.ToList());

                    fsNotes.Close();
                }

               
            }
        }

        private void Context_SendEmail_Click(object sender, RoutedEventArgs e)
        {
            Note thisNote = (sender as MenuItem).DataContext as Note;
            thisNote.sendEmail();
        }

        private void Context_SendSMS_Click(object sender, RoutedEventArgs e)
        {
            Note thisNote = (sender as MenuItem).DataContext as Note;
            thisNote.sendSMS();
        }

        private void OnFlick(object sender, FlickGestureEventArgs e)
        {
            
          
        }

        private void ListTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock control = (sender as TextBlock);

            // Each list text block highlights the current query as it loads, bold and dark blue;
            // an empty query or empty text leaves it untouched, which also keeps BoldText from
            // indexing the first character of an empty query.
            if (SearchBox.Text.Length > 0 && control.Text.Length > 0)
            {
                BoldText(ref control, SearchBox.Text, Color.FromArgb(255, 0, 0, 71));
            }
        }

        /// <summary>
        /// Updates tb's text, [Bolding] partToBold in the process.  
        /// All details are handled in this function
        /// </summary>
        /// <param name="tb">TextBlock object to update</param>
        /// <param name="partToBold">Substring of tb's Text to bold.  Cannot be null, and is case sensitive</param>
        public static void BoldText(ref TextBlock tb, string partToBold, Color color)
        {
            string strFull = tb.Text;

            // The filter is case-insensitive but highlighting is not: it tries the query as typed,
            // then with its first letter upper-cased, so 'milk' highlights 'Milk' but not 'MILK'.
            if (strFull.IndexOf(partToBold) < 0)
            {
                // Check capitalized version
                char[] chars = partToBold.ToCharArray();
                chars[0] = Char.ToUpper(chars[0]);
                partToBold = new string(chars);
            }
            // Only the first occurrence is emphasised: 'buy milk now' with 'milk' becomes the runs
            // 'buy ', 'milk' in bold colour, and ' now'. Clearing Inlines drops the plain text
            // before the runs are added.
            if (strFull.IndexOf(partToBold) >= 0)
            {
                tb.Inlines.Clear();

                Run runNormal = new Run();
                runNormal.Text = strFull.Substring(0, strFull.IndexOf(partToBold));
                tb.Inlines.Add(runNormal);
                Run runBold = new Run();
                runBold.Text = partToBold;
                runBold.FontWeight = FontWeights.Bold;
                runBold.Foreground = new SolidColorBrush(color);
                tb.Inlines.Add(runBold);
                Run runNormal2 = new Run();
                runNormal2.Text = strFull.Substring(strFull.IndexOf(partToBold) + partToBold.Length,
                        strFull.Length - (strFull.IndexOf(partToBold) + partToBold.Length));
                tb.Inlines.Add(runNormal2);
            }
        }


        #region For supporting Windows Phone 7.5 app page lifecycle: Tombstoning
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Hands the list and both search text boxes to StateUtils with the page State
            // dictionary, then marks State so OnNavigatedTo knows something was saved.
            base.OnNavigatedFrom(e);

            //Save scroll position
            StateUtils.PreserveState(State, noteList);
            StateUtils.PreserveFocusState(State, SearchBox);
            StateUtils.PreserveFocusState(State, SearchBoxWatermark);
 
            newPageInstance = false;

            //Save a flag to indicate that State has been persisted since this is needed to restore state
            State["PreservingPageState"] = true;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Restores only when the constructor ran since the last navigation away, meaning the
            // page was rebuilt, and saved state exists; an instance kept in memory keeps its
            // controls as they were.
            if (newPageInstance && State.ContainsKey("PreservingPageState"))
            {
                //Refresh control
                StateUtils.RestoreState(State, noteList);
                StateUtils.RestoreFocusState(State, SearchBox);
                StateUtils.RestoreFocusState(State, SearchBoxWatermark);
            }
        }
        #endregion

       

    }


}
