using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;

namespace miNotes {
    public partial class settings : PhoneApplicationPage {
        public settings() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Page_Loaded);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            var appName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            var appRevision = Assembly.GetExecutingAssembly().FullName.Split(',')[1].Split('=')[1];
            var modeName = (((App)Application.Current).isTrial) ? "试用   " : "完全  ";

            settings_appname.Text = appName;
            settings_appversion.Text = "版本:      " + appRevision + " 模式:   " + modeName;

            // Display the copyright message of the application.
            string copyrightMessage = Application.Current.Resources["Global_CopyrightMessage"] as string;
            // The year comes from the device clock at load time, not from the assembly.
            settings_appcopyright.Text = copyrightMessage + " " + DateTime.Now.Year;

            // Display the support email address
            string supportEmail = Application.Current.Resources["Global_SupportEmail"] as string;
            // The same resource supplies the recipient in settings_appsupport_Click, so the shown
            // address and the email target stay the same.
            settings_appsupport.Content = supportEmail;

            settings_appreview.Content = "评价     " + appName;
        }


        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e) {
            // The header and progress bar are only visual; base.OnBackKeyPress still performs the
            // actual back navigation.
            header.Visibility = Visibility.Visible;
            header_info.Text = "正在返回...     ";
            ProgressBar progress_bar = new ProgressBar();
            progress_bar.IsIndeterminate = true;
            SolidColorBrush solidColorBrushWhite = new SolidColorBrush();
            solidColorBrushWhite.Color = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            progress_bar.Foreground = solidColorBrushWhite;
            header_panel.Children.Add(progress_bar);
            base.OnBackKeyPress(e);
        }


        // this is Orientation handler
        protected void OnOrientationChanged(object sender, OrientationChangedEventArgs args) {
            MessageBox.Show("Orientation");
            // Both landscape orientations get the same 700 heights, and a portrait change leaves
            // the heights unchanged.
            if (args.Orientation == PageOrientation.LandscapeLeft) {
                scroller.Height = 700;
                ContentGrid.Height = 700;
                settings_tips.Height = 700;
            } else if (args.Orientation == PageOrientation.LandscapeRight) {
                scroller.Height = 700;
                ContentGrid.Height = 700;
                settings_tips.Height = 700;
            }
        }


        private void button_notes_Click(object sender, EventArgs e) {
            header.Visibility = Visibility.Visible;
            header_info.Text = "正在返回...     ";
            ProgressBar progress_bar = new ProgressBar();
            progress_bar.IsIndeterminate = true;
            SolidColorBrush solidColorBrushWhite = new SolidColorBrush();
            solidColorBrushWhite.Color = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            progress_bar.Foreground = solidColorBrushWhite;
            header_panel.Children.Add(progress_bar);

            // GoBack throws when there is no back history, for example when this page was opened
            // directly, so the main page is opened by URI instead.
            if (NavigationService.CanGoBack) {
                NavigationService.GoBack();
            }
            else {
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        private void button_done_Click(object sender, EventArgs e) {

        }



        private void settings_appsupport_Click(object sender, RoutedEventArgs e) {
            var email = new EmailComposeTask();

            // Set the support email address from the application resources
            email.To = Application.Current.Resources["Global_SupportEmail"] as string;
            string appName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            // The subject is the assembly name followed by ": ", leaving the rest for the user to
            // type.
            email.Subject = appName + ": ";
            email.Show();
        }

        private void settings_appreview_Click(object sender, RoutedEventArgs e) {
            // With no content identifier set, the details page shown is the one for the running
            // application.
            var marketplaceReviewTask = new MarketplaceDetailTask();
            marketplaceReviewTask.Show();
        }

        private void appbar_email_Click(object sender, EventArgs e) {

        }

        private void appbar_delete_Click(object sender, EventArgs e) {
            MessageBoxResult message = MessageBox.Show("这将会删除所有的笔记. 你确定吗?                        ", "删除所有笔记          ", MessageBoxButton.OKCancel);
            // Any result other than OK, including closing the box, leaves the notes untouched.
            if (message == MessageBoxResult.OK) {
                App.ViewModel.Notes.Clear();
                using (IsolatedStorageFile isolatedStorageFile  = IsolatedStorageFile.GetUserStoreForApplication()) {
                    // The file is checked first because deleting a missing file throws; only the
                    // file named by Filename_Notes1 is removed.
                    if (isolatedStorageFile.FileExists(App.Filename_Notes1))
                        isolatedStorageFile.DeleteFile(App.Filename_Notes1);
                }
                // The same navigation fallback as the notes button, but without the progress
                // header.
                if (NavigationService.CanGoBack) {
                    NavigationService.GoBack();
                }
                else {
                    NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                }
            }
        }
    }
}
