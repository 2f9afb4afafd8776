/*
 * Popup page whose content comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Antenas.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferenciasPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PreferenciasPage()
        {
            // Loads the XAML-defined controls into this page.
            InitializeComponent();
        }
    }
}
