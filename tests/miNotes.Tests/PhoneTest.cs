using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using miNotes;
using WindowsPhone;
using Xunit;

// The tests share the app's statics and isolated storage: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace miNotes.Tests
{
    /// <summary>
    /// Runs the app on the phone stand-in, each test from its own notes file.
    /// </summary>
    public abstract class PhoneTest
    {
        protected Phone phone;

        /// <summary>
        /// Writes the notes file as the app would, the first text at index 0; none deletes it.
        /// </summary>
        protected static void Store(params string[] texts)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(App.Filename_Notes1))
                store.DeleteFile(App.Filename_Notes1);
            if (texts.Length == 0)
                return;
            using (var writer = new BinaryWriter(store.OpenFile(App.Filename_Notes1, FileMode.Create, FileAccess.Write)))
            {
                writer.WriteList(texts.Select(text => new Note { NoteTitle = text, NoteText = text, DateModified = DateTime.Now, DateCreated = DateTime.Now, NoteID = Guid.NewGuid() }).ToList());
            }
        }

        /// <summary>
        /// Starts the app as a new process would: its notes not loaded yet.
        /// </summary>
        protected Phone Start()
        {
            typeof(App).GetField("viewModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            phone = new Phone();
            phone.Start(typeof(App).Assembly);
            return phone;
        }

        protected T Find<T>(string name)
        {
            return (T)phone.Page.FindName(name);
        }

        protected string Text(string name)
        {
            object element = phone.Page.FindName(name);
            return (element as TextBox)?.Text ?? ((TextBlock)element).Text;
        }

        protected string Page
        {
            get { return phone.Page.GetType().Name; }
        }

        /// <summary>
        /// The note texts that MainPage's list shows.
        /// </summary>
        protected List<string> Items()
        {
            return Find<ListBox>("MainListBox").Items.Select(item => item.Tree().OfType<TextBlock>().First().Text).ToList();
        }

        /// <summary>
        /// The note texts in the file, read back as the app reads them.
        /// </summary>
        protected static List<string> Stored()
        {
            var model = new MainViewModel();
            model.LoadData();
            return model.Notes.Select(note => note.NoteText).ToList();
        }
    }
}
