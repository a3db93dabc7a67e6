namespace Favorite.BeldeRix.ViewModels
{
    /// <summary>
    /// Package name and license text for one open-source attribution entry.
    /// </summary>
    public class OpenSourceLicenseViewModel
    {
        public OpenSourceLicenseViewModel()
        {
        }

        #region PUBLIC_PROPERTIES

        /// <summary>
        /// Name Of Package
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// License Text of Each Package
        /// </summary>
        public string LicenseText { get; set; }

        /// <summary>
        /// Licence texts are set in a fixed-width face.
        /// </summary>
        public string LicenseFontFace => "monospace";

        #endregion
    }
}
