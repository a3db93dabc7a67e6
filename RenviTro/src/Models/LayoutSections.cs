namespace RenviTro.Models
{
    // Screen layout state kept between runs through ILayoutPersistence. The members are fields,
    // since the view models pass them by ref to SetProperty.

    /// <summary>
    /// Which sections of the personal information screen are expanded.
    /// </summary>
    public class PersonalInfoUI
    {
        public bool IsGeneralViewExpand;
        public bool IsPrimaryAddressViewExpand;
        public bool IsMailingAddressViewExpand;
        public bool IsProfessionalViewExpand;
        public bool IsEmergencyContactViewExpand;
    }

    /// <summary>
    /// Which sections of the documents and credentials screen are expanded.
    /// </summary>
    public class DocumentCredUI
    {
        public bool IsLicensesViewExpand;
        public bool IsCertificationViewExpand;
        public bool IsHealthViewExpand;
        public bool IsPayrollViewExpand;
        public bool IsI9ViewExpand;
    }

    /// <summary>
    /// Whether the nurse's signature is typed rather than drawn.
    /// </summary>
    public class ProfileSignatureUI
    {
        public bool IsTextToSignatureMode;
    }

    /// <summary>
    /// Whether the supervisor's signature is typed rather than drawn.
    /// </summary>
    public class SupervisorSignatureUI
    {
        public bool IsTextToSignatureMode;
    }
}
