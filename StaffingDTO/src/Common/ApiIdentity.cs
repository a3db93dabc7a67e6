namespace StaffingDTO.Common
{
    /// <summary>
    /// The claims of the signed-in user's access token. Names follow the token's claim names, so
    /// the payload deserializes straight into it.
    /// </summary>
    public class ApiIdentity
    {
        /// <summary>
        /// The profile id, as text.
        /// </summary>
        public string nameid { get; set; }

        /// <summary>
        /// The kind of account that signed in, e.g. "employee".
        /// </summary>
        public string LoginType { get; set; }
    }
}
