/*
 * Wraps schedule and disclosure objects as single JSON strings, so they can be stored as one text
 * value and rebuilt later. Each class serializes in its object constructor and deserializes on
 * every Get call. The parameterless constructors leave the string null for code that fills the
 * property itself.
 */
using RenviTro.Dtos;
using Newtonsoft.Json;

namespace RenviTro.Models
{
    public class CachedScheduleInfo
    {
        /// <summary>
        /// ScheduleInfo JSON string.
        /// </summary>
        public string JsonScheduleInfo { get; set; }

        public CachedScheduleInfo(ProfileSchedules scheduleInfo)
        {
            // Compact JSON, with type names written only where a value's runtime type differs from
            // its declared type.
            JsonScheduleInfo = JsonConvert.SerializeObject(scheduleInfo, Formatting.None,
                                new JsonSerializerSettings
                                {
                                    TypeNameHandling = TypeNameHandling.Auto
                                });
        }

        public CachedScheduleInfo()
        {
        }

        public ProfileSchedules GetScheduleInfo()
        {
            // Parses the stored string into a new ProfileSchedules instance on every call, so
            // edits to the returned object are not written back to JsonScheduleInfo.
            return JsonConvert.DeserializeObject<ProfileSchedules>(JsonScheduleInfo);
        }
    }

    public class CachedDisclosureInfo
    {
        /// <summary>
        /// Disclosure JSON string.
        /// </summary>
        public string JsonDisclosureInfo { get; set; }

        public CachedDisclosureInfo(Disclosures disclosureInfo)
        {
            JsonDisclosureInfo = JsonConvert.SerializeObject(disclosureInfo, Formatting.None,
                                new JsonSerializerSettings
                                {
                                    TypeNameHandling = TypeNameHandling.Auto
                                });
        }

        public CachedDisclosureInfo()
        {
        }
        public Disclosures GetDisclosureInfo()
        {
            return JsonConvert.DeserializeObject<Disclosures>(JsonDisclosureInfo);
        }
    }
}
