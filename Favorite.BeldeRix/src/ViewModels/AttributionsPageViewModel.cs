/*
 * Builds, once in the constructor, the fixed list of open-source packages shown on the
 * attributions page, pairing each package name with a licence string. The list is exposed through
 * a get-only property, so a binding sees the same instance for the view model's lifetime. Showing
 * another package means adding an entry here.
 */
using System.Collections.Generic;
using RenviTro.Services;
using RenviTro.ViewModels;

namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// The open-source libraries the app is built on, each with the licence it comes under.
    /// </summary>
    public class AttributionsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared constants, so every entry under the same licence shows identical wording.
        /// </summary>
        private const string MitLicense = "MIT License";
        private const string ApacheLicense = "Apache License, Version 2.0";

        public AttributionsPageViewModel(IDialogService dialogService) : base(dialogService)
        {
            OpenSourceLicenses = new List<OpenSourceLicenseViewModel>
            {
                new OpenSourceLicenseViewModel { PackageName = "Xamarin.Forms", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "Xamarin.Essentials", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "Prism", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "Unity Container", LicenseText = ApacheLicense },
                new OpenSourceLicenseViewModel { PackageName = "Newtonsoft.Json", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "sqlite-net-pcl", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "SkiaSharp", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "Rg.Plugins.Popup", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "Acr.UserDialogs", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "FFImageLoading", LicenseText = MitLicense },
                new OpenSourceLicenseViewModel { PackageName = "SignaturePad", LicenseText = MitLicense },
            };
        }

        /// <summary>
        /// Get-only and assigned in the constructor; entries are not added or removed later, and no
        /// change notification is raised for it.
        /// </summary>
        public List<OpenSourceLicenseViewModel> OpenSourceLicenses { get; }
    }
}
