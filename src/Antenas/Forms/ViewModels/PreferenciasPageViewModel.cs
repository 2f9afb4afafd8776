/*
 * Backs the preferences page: on initialize it loads the country list, the data source names and
 * the stored choices, and on leaving the page it writes them back to Preferences. The carrier list
 * depends on the selected country, so it is rebuilt on load and again whenever the country changes
 * through a PropertyChanged handler. Choosing Chile as the country also switches the source to
 * Chile. A command reopens InitDialog with the cache ignored to reload data.
 */
using Antenas.Forms.ApiClient.Models;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Resources;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Antenas.Forms.ApiClient;
using System.ComponentModel;
using System.Linq;

namespace Antenas.Forms.ViewModels
{
	public class PreferenciasPageViewModel : ViewModelBase
	{
		private readonly IDataService _dataService;

		public PreferenciasPageViewModel(INavigationService navigationService, IDataService dataService) : base(navigationService)
		{
			_dataService = dataService;
			// Enum names come ordered by value, so an Origen value cast to int is its index here
			// as long as the enum values run from zero without gaps.
			Origenes = new ObservableCollection<string>(Enum.GetNames(typeof(Antenas.Model.Models.Origen)));
		}

		private ObservableCollection<Pais> _paises;
		public ObservableCollection<Pais> Paises
		{
			get => _paises;
			set => SetProperty(ref _paises, value);
		}

		public ObservableCollection<string> Origenes { get; set; }

		private Pais _paisSeleccionado;
		public Pais PaisSeleccionado
		{
			get => _paisSeleccionado;
			set => SetProperty(ref _paisSeleccionado, value);
		}

		private ObservableCollection<MccMnc> _mccMnc;
		public ObservableCollection<MccMnc> MccMnc
		{
			get => _mccMnc;
			set => SetProperty(ref _mccMnc, value);
		}

		private MccMnc _mccMncSeleccionado;
		public MccMnc MccMncSeleccionado
		{
			get => _mccMncSeleccionado;
			set => SetProperty(ref _mccMncSeleccionado, value);
		}

		private string _origenSeleccionado;
		public string OrigenSeleccionado
		{
			get => _origenSeleccionado;
			set => SetProperty(ref _origenSeleccionado, value);
		}

		private bool _locationServices;
		public bool LocationServices
		{
			get => _locationServices;
			set => SetProperty(ref _locationServices, value);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);

			var psel = Preferences.Get("Pais", null);

			var paises = _dataService.GetPaises();
			Paises = new ObservableCollection<Pais>(paises);
			// No stored code or no match leaves the selection null, and the carrier list is then
			// requested with a null country code.
			PaisSeleccionado = Paises.FirstOrDefault(p => p.CountryCode == psel);

			int origen = Preferences.Get("Origen", (int)Antenas.Model.Models.Origen.OpenCellId);
			// The stored int is used as an index into Origenes, filled in the constructor; an
			// out-of-range value throws here.
			OrigenSeleccionado = Origenes[origen];

			LocationServices = Preferences.Get("ServiciosUbicacion", true);

			LlenarMccMnc();

			// Subscribed only after the stored values are set, so loading them does not run the
			// handler's Chile override or a second list rebuild.
			PropertyChanged += PreferenciasPageViewModel_PropertyChanged;
		}

		private void PreferenciasPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			if (e.PropertyName == nameof(PaisSeleccionado) && PaisSeleccionado != null)
            {
				if (PaisSeleccionado.CountryCode == "CL")
                {
					OrigenSeleccionado = Origenes[(int)Antenas.Model.Models.Origen.Chile];
				}

				LlenarMccMnc();
            }
        }

		public void LlenarMccMnc()
        {
			var mcc = Preferences.Get("Mcc", string.Empty);
			var mnc = Preferences.Get("Mnc", string.Empty);

			MccMnc = new ObservableCollection<MccMnc>(_dataService.GetMccMnc(PaisSeleccionado?.CountryCode));
			// Index 0 is a blank entry that stands for no carrier chosen.
			MccMnc.Insert(0, new MccMnc());

			if (!string.IsNullOrEmpty(mcc) && !string.IsNullOrEmpty(mnc))
            {
				// Taken from the list just built, so a carrier of another country falls back to the
				// blank entry.
				MccMncSeleccionado = MccMnc.FirstOrDefault(m => m.Mcc == mcc && m.Mnc == mnc) ?? MccMnc[0];
			}
			else
            {
				MccMncSeleccionado = MccMnc[0];
			}
        }

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			// Only the two known names are written; any other value keeps the stored Origen.
			switch (OrigenSeleccionado)
			{
				case "Chile":
					Preferences.Set("Origen", (int)Antenas.Model.Models.Origen.Chile);
					break;
				case "OpenCellId":
					Preferences.Set("Origen", (int)Antenas.Model.Models.Origen.OpenCellId);
					break;
			}
			
			// With no country chosen, the stored country and default coordinates stay as they
			// were; each coordinate is written only when present.
			if (PaisSeleccionado != null)
			{
				Preferences.Set("Pais", PaisSeleccionado.CountryCode);
				if (PaisSeleccionado.Latitude != null)
				{
					Preferences.Set("PaisDefaultLat", (float)PaisSeleccionado.Latitude);
				}
				if (PaisSeleccionado.Longitude != null)
				{
					Preferences.Set("PaisDefaultLng", (float)PaisSeleccionado.Longitude);
				}
			}

			// Clearing both codes makes the next LlenarMccMnc call select the blank entry.
			if (MccMncSeleccionado == null || MccMncSeleccionado.Mcc == null)
			{
				Preferences.Remove("Mcc");
				Preferences.Remove("Mnc");
			}
            else
            {
				Preferences.Set("Mcc", MccMncSeleccionado.Mcc);
				Preferences.Set("Mnc", MccMncSeleccionado.Mnc);
			}

			Preferences.Set("ServiciosUbicacion", LocationServices);

			base.OnNavigatedFrom(parameters);
		}

		private ICommand _refrescarBaseDatosCommand;
		/// <summary>
		/// Created on first access and reused afterwards; it passes ignorarCache set to true to
		/// InitDialog.
		/// </summary>
		public ICommand RefrescarBaseDatosCommand =>
		  _refrescarBaseDatosCommand ?? (_refrescarBaseDatosCommand = new Command(async () =>
		  {
			  var navigationParameters = new NavigationParameters
			  {
				  { "ignorarCache", true }
			  };
			  await NavigationService.NavigateAsync("InitDialog", navigationParameters);
		  }));
	}
}
