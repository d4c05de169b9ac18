using System;
using Microsoft.Phone.Controls;

namespace miNotes
{
    /// <summary>
    /// A page that turns with the phone, portrait or landscape.
    /// </summary>
    public class AutoRotatePage : PhoneApplicationPage
    {
        public AutoRotatePage()
        {
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }
    }
}
