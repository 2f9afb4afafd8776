using Xamarin.Forms;

namespace Antenas.Forms.Controls
{
    /// <summary>
    /// The ad banner below the map. The ad network is not rebuilt: a plain view that the page
    /// shows or hides.
    /// </summary>
    public class AdControlView : ContentView
    {
    }
}
