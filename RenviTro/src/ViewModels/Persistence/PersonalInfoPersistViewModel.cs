/*
 * Binds the expanded state of the personal-information sections to flags stored in the
 * PersonalInfoUI object from the layout persistence service. A setter that receives a new value
 * writes it into that object by ref through SetProperty, raising the change notification. It then
 * calls PersistMe to save the layout. Repeating the current value changes nothing and saves
 * nothing.
 */
using RenviTro.Models;
using RenviTro.Services;
using Prism.Events;

namespace RenviTro.ViewModels.Persistence
{
    public class PersonalInfoPersistViewModel : ExtendedBindableBase
    {
        #region Public Properties

        public bool IsGeneralViewExpand
        {
            get => PersonalInfoUIpersist.IsGeneralViewExpand;
            set
            {
                // Without this check, each repeated set from the view would call PersistMe even
                // though the stored flag is the same.
                if (value != PersonalInfoUIpersist.IsGeneralViewExpand)
                {
                    // Writes into PersonalInfoUIpersist's own field, so the service's
                    // PersonalInfoUI already holds the change when PersistMe runs.
                    SetProperty(ref PersonalInfoUIpersist.IsGeneralViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsPrimaryAddressViewExpand
        {
            get => PersonalInfoUIpersist.IsPrimaryAddressViewExpand;
            set
            {
                if (value != PersonalInfoUIpersist.IsPrimaryAddressViewExpand)
                {
                    SetProperty(ref PersonalInfoUIpersist.IsPrimaryAddressViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsMailingAddressViewExpand
        {
            get => PersonalInfoUIpersist.IsMailingAddressViewExpand;
            set
            {
                if (value != PersonalInfoUIpersist.IsMailingAddressViewExpand)
                {
                    SetProperty(ref PersonalInfoUIpersist.IsMailingAddressViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsProfessionalViewExpand
        {
            get => PersonalInfoUIpersist.IsProfessionalViewExpand;
            set
            {
                if (value != PersonalInfoUIpersist.IsProfessionalViewExpand)
                {
                    SetProperty(ref PersonalInfoUIpersist.IsProfessionalViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsEmergencyContactViewExpand
        {
            get => PersonalInfoUIpersist.IsEmergencyContactViewExpand;
            set
            {
                if (value != PersonalInfoUIpersist.IsEmergencyContactViewExpand)
                {
                    SetProperty(ref PersonalInfoUIpersist.IsEmergencyContactViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }
        #endregion

        PersonalInfoUI PersonalInfoUIpersist { get; }
        ILayoutPersistence LayoutPersistence { get; }

        #region Public Constructors

        public PersonalInfoPersistViewModel(ILayoutPersistence layoutPersistence)
        {
            LayoutPersistence = layoutPersistence;
            // Read once here; every property afterwards works on this one object.
            PersonalInfoUIpersist = layoutPersistence.PersonalInfoUI;
        }

        #endregion
    }
}
