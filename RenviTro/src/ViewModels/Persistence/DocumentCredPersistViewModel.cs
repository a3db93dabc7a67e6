/*
 * Exposes the expanded state of the credential sections as bindable flags that read and write
 * directly into the DocumentCredUI object held by the layout persistence service. A setter given a
 * new value stores it through SetProperty, which raises the change notification, and then asks the
 * service to persist the layout. Setting a flag to its current value does nothing, so no save is
 * triggered.
 */
using RenviTro.Models;
using RenviTro.Services;
using Prism.Events;

namespace RenviTro.ViewModels.Persistence
{
    public class DocumentCredPersistViewModel : ExtendedBindableBase
    {
        #region Public Properties

        public bool IsLicensesViewExpand
        {
            get => DocumentCredUIpersist.IsLicensesViewExpand;
            set
            {
                // This comparison keeps PersistMe from running when nothing changed. SetProperty
                // alone would skip the notification, but not the save.
                if (value != DocumentCredUIpersist.IsLicensesViewExpand)
                {
                    // Passing the model's field by ref writes the new value into the
                    // DocumentCredUI object itself, so the change is visible through
                    // LayoutPersistence.DocumentCredUI before PersistMe runs.
                    SetProperty(ref DocumentCredUIpersist.IsLicensesViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsCertificationViewExpand
        {
            get => DocumentCredUIpersist.IsCertificationViewExpand;
            set
            {
                if (value != DocumentCredUIpersist.IsCertificationViewExpand)
                {
                    SetProperty(ref DocumentCredUIpersist.IsCertificationViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsHealthViewExpand
        {
            get => DocumentCredUIpersist.IsHealthViewExpand;
            set
            {
                if (value != DocumentCredUIpersist.IsHealthViewExpand)
                {
                    SetProperty(ref DocumentCredUIpersist.IsHealthViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsPayrollViewExpand
        {
            get => DocumentCredUIpersist.IsPayrollViewExpand;
            set
            {
                if (value != DocumentCredUIpersist.IsPayrollViewExpand)
                {
                    SetProperty(ref DocumentCredUIpersist.IsPayrollViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }

        public bool IsI9ViewExpand
        {
            get => DocumentCredUIpersist.IsI9ViewExpand;
            set
            {
                if (value != DocumentCredUIpersist.IsI9ViewExpand)
                {
                    SetProperty(ref DocumentCredUIpersist.IsI9ViewExpand, value);
                    LayoutPersistence.PersistMe();
                }
            }
        }
        #endregion

        DocumentCredUI DocumentCredUIpersist { get; }
        ILayoutPersistence LayoutPersistence { get; }

        #region Public Constructors

        public DocumentCredPersistViewModel(ILayoutPersistence layoutPersistence)
        {
            LayoutPersistence = layoutPersistence;
            // Captured once, so every flag keeps working on this instance even if the service
            // later exposes a different one.
            DocumentCredUIpersist = LayoutPersistence.DocumentCredUI;
        }

        #endregion
    }
}
