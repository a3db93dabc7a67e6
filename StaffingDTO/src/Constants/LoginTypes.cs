namespace StaffingDTO.Constants
{
    /// <summary>
    /// Values of ApiIdentity.LoginType.
    /// </summary>
    public static class LoginTypes
    {
        public const string Employee = "employee";
    }
}
