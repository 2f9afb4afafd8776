/*
 * Navigation page whose bar gets a fixed background colour and white text.
 */
using Xamarin.Forms;

namespace Antenas.Forms
{
    public class MyNavigationPage : Xamarin.Forms.NavigationPage
    {


        public MyNavigationPage()
        {
            this.BarBackgroundColor = Color.FromHex("FFB03547");
            this.BarTextColor = Color.White;
        }

    }
}
