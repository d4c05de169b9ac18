using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace miNotes
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// The notes, created on first use; MainPage asks whether they are loaded before anything is.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        /// <summary>
        /// The notes file in isolated storage.
        /// </summary>
        public const string Filename_Notes1 = "notes1.dat";

        public bool isTrial { get; private set; }

        public App()
        {
            InitializeComponent();
            RootVisual = new PhoneApplicationFrame();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            isTrial = new LicenseInformation().IsTrial();
        }

        /// <summary>
        /// A resumed NoteEdit reads App.ViewModel.Notes[index], so the notes are loaded here when they
        /// are not loaded yet.
        /// </summary>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            isTrial = new LicenseInformation().IsTrial();
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }

        public static void Quit()
        {
            Application.Current.Terminate();
        }
    }
}
