/*
 * Exposes strings from the embedded resource table "RenviTro.Properties.Resource" as static
 * properties. Each property asks the shared ResourceManager for its key in Culture. When Culture
 * is null, the manager falls back to the current UI culture. A key missing from the table returns
 * null rather than throwing.
 */
using System.Globalization;
using System.Resources;

namespace RenviTro.Properties
{
    /// <summary>
    /// Strongly typed access to the app's text resources in Resource.resx.
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// Created lazily on first access. The ??= is not locked, so two threads reading it first
        /// at the same time may each create a manager, and the last assignment is kept.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// The base name must match the embedded resource's namespace and file name. Otherwise
        /// lookups throw MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("RenviTro.Properties.Resource", typeof(Resource).Assembly);

        /// <summary>
        /// Null unless set. Setting it fixes the language for every lookup, whatever the device's
        /// UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property's name doubles as its key, so renaming a property or a key in
        /// Resource.resx means changing both to keep them identical.
        /// </summary>
        public static string AvailabilityResultPageTitle => ResourceManager.GetString("AvailabilityResultPageTitle", Culture);
        public static string Error => ResourceManager.GetString("Error", Culture);
        public static string Error36245 => ResourceManager.GetString("Error36245", Culture);
        public static string LoadCalendar => ResourceManager.GetString("LoadCalendar", Culture);
        public static string LoadingMessaging => ResourceManager.GetString("LoadingMessaging", Culture);
        public static string MealOptionHeader => ResourceManager.GetString("MealOptionHeader", Culture);
        public static string MealOptionRequest => ResourceManager.GetString("MealOptionRequest", Culture);
        public static string MealOptionRequired => ResourceManager.GetString("MealOptionRequired", Culture);
        public static string MissingInfoHeader => ResourceManager.GetString("MissingInfoHeader", Culture);
        public static string NetworkErrorMessage => ResourceManager.GetString("NetworkErrorMessage", Culture);
        public static string OK => ResourceManager.GetString("OK", Culture);
        public static string RefreshCalendar => ResourceManager.GetString("RefreshCalendar", Culture);
        public static string RestBreakRequired => ResourceManager.GetString("RestBreakRequired", Culture);
        public static string SavingMessage => ResourceManager.GetString("SavingMessage", Culture);
        public static string SelectMealOption => ResourceManager.GetString("SelectMealOption", Culture);
        public static string TimeOverlapped => ResourceManager.GetString("TimeOverlapped", Culture);
        public static string TimecardMissing => ResourceManager.GetString("TimecardMissing", Culture);
        public static string UnableTimecardSave => ResourceManager.GetString("UnableTimecardSave", Culture);
        public static string VerifyDocumentCredentialTitle => ResourceManager.GetString("VerifyDocumentCredentialTitle", Culture);
        public static string VerifyingCredentialMessage => ResourceManager.GetString("VerifyingCredentialMessage", Culture);
    }
}
