/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Antenas.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuscripcionPage : ContentPage
    {
        public SuscripcionPage()
        {
            // Loads the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
