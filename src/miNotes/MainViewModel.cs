/*
 * Keeps the notes in an observable list for the pages and fills it from the notes file in isolated
 * storage. Note.Save writes this list back whole, with the newest saved note first, so loading
 * returns the notes in that order.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;

namespace miNotes
{
    public class MainViewModel
    {
        public MainViewModel()
        {
            this.Notes = new ObservableCollection<Note>();
        }

        public ObservableCollection<Note> Notes { get; private set; }

        public bool IsDataLoaded { get; private set; }

        /// <summary>
        /// Reads the notes file, when there is one, in the order it was written.
        /// </summary>
        public void LoadData()
        {
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            if (isf.FileExists(App.Filename_Notes1))
            {
                using (IsolatedStorageFileStream stream = isf.OpenFile(App.Filename_Notes1, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Notes are appended without clearing the list, so a second call would list
                    // each note twice; App.Application_Activated checks IsDataLoaded before
                    // calling.
                    foreach (Note note in reader.ReadList<Note>())
                    {
                        this.Notes.Add(note);
                    }
                }
            }

            this.IsDataLoaded = true;
        }
    }
}
