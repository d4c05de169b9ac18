using System;
using System.Windows.Controls;

namespace miNotes
{
    /// <summary>
    /// Shown in MainPage's popup while the first load runs.
    /// </summary>
    public partial class AnimatedSplashScreen : UserControl
    {
        public AnimatedSplashScreen()
        {
            InitializeComponent();
        }
    }
}
