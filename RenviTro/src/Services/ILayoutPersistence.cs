/*
 * Exposes four settable profile UI section objects, PersonalInfoUI, DocumentCredUI and the two
 * signature types, plus a parameterless PersistMe call.
 */
using RenviTro.Models;

namespace RenviTro.Services
{
    public interface ILayoutPersistence
    {
        PersonalInfoUI PersonalInfoUI { get; set; }
        DocumentCredUI DocumentCredUI { get; set; }
        ProfileSignatureUI ProfileSignatureUI { get; set; }
        SupervisorSignatureUI SupervisorSignatureUI { get; set; }

        void PersistMe();
    }
}
