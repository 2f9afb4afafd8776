#pragma warning disable 105
using Antenas.Forms.Extensions;
using Antenas.Forms.Models;
using Antenas.Forms.Resources;
using Antenas.Forms.ViewModels;
using Mapsui.UI.Forms;
using Prism.Mvvm;
using Xamarin.Forms;
using Position = Mapsui.UI.Forms.Position;

namespace Antenas.Forms.Views
{
    public partial class MainPage : ContentPage
    {
    }
}
