using RenviTro.Models;
using System.Collections.Generic;

namespace RenviTro.Dtos
{
    /// <summary>
    /// The signed-in user's account as the service sends it after login: profile id, user
    /// settings and the application settings as name-value pairs.
    /// </summary>
    public class ThpAuthentication
    {
        public int? ProfileId { get; set; }
        public UserSettings UserSettings { get; set; }
        public Dictionary<string, string> ApplicationSettings { get; set; }
    }
}
