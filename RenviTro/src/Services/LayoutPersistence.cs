using Newtonsoft.Json;
using RenviTro.Models;

namespace RenviTro.Services
{
    /// <summary>
    /// The expanded sections and signature modes of the screens, kept as one JSON text in the
    /// settings (ISettingsService.LayoutPersistJson) and read back when the service is created.
    /// The section objects are shared with the view models, which change them and call PersistMe.
    /// </summary>
    public class LayoutPersistence : ILayoutPersistence
    {
        private ISettingsService SettingsService { get; }

        public PersonalInfoUI PersonalInfoUI { get; set; } = new PersonalInfoUI();
        public DocumentCredUI DocumentCredUI { get; set; } = new DocumentCredUI();
        public ProfileSignatureUI ProfileSignatureUI { get; set; } = new ProfileSignatureUI();
        public SupervisorSignatureUI SupervisorSignatureUI { get; set; } = new SupervisorSignatureUI();

        /// <summary>
        /// A missing or unreadable saved layout leaves every section at its default.
        /// </summary>
        public LayoutPersistence(ISettingsService settingsService)
        {
            SettingsService = settingsService;
            try
            {
                var json = SettingsService.LayoutPersistJson;
                if (!string.IsNullOrWhiteSpace(json))
                {
                    JsonConvert.PopulateObject(json, this);
                }
            }
            catch (JsonException)
            {
            }
        }

        public void PersistMe()
        {
            SettingsService.LayoutPersistJson = JsonConvert.SerializeObject(new
            {
                PersonalInfoUI,
                DocumentCredUI,
                ProfileSignatureUI,
                SupervisorSignatureUI
            });
        }
    }
}
