using SQLite;
using System;

namespace RenviTro.Models
{
    /// <summary>
    /// A supervisor who signed a timecard at a worksite, kept one row each in the local cache so
    /// the name can be offered again.
    /// </summary>
    public class SupervisorInfo
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? ProfileId { get; set; }
        public int WorksiteId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string EmailAddress { get; set; }
        public DateTime LastUsed { get; set; }

        [Ignore]
        public string FullName => FirstName + " " + LastName;

        /// <summary>
        /// The suggestion line: name and title.
        /// </summary>
        [Ignore]
        public string AllInfo => FullName + " | " + Title;
    }
}
