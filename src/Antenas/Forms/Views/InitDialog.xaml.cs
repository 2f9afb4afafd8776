/*
 * A popup dialog page whose layout comes entirely from its compiled XAML markup.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Antenas.Forms.Views
{
    // https://github.com/rotorgames/Rg.Plugins.Popup/wiki/Animations
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitDialog : PopupPage
    {
        public InitDialog()
        {
            // Builds the XAML-declared content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
