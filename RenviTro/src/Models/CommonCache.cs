/*
 * Stores arbitrary objects as one JSON string column with a nullable integer primary key, for use
 * with SQLite tables. Each non-generic subclass closes JsonCacheWrapper over one type, giving each
 * cached type its own concrete class name. The generic base does all serializing, through the item
 * constructor or SetItem, and all deserializing, through GetItem.
 */
using System.Collections.Generic;

using SQLite;
using Newtonsoft.Json;
using RenviTro.Dtos;

namespace RenviTro.Models
{
    public class AvailabilitiesCacheWrapper : JsonCacheWrapper<Availabilites>
    {
    }

    public class NurseInformationCacheWrapper : JsonCacheWrapper<NurseInformation>
    {
    }

    public class DisclosureCacheWrapper : JsonCacheWrapper<Disclosure>
    {
    }

    public class NurseWorksitesCacheWrapper : JsonCacheWrapper<NurseWorksites>
    {
    }

    public class OptionSettingsCacheWrapper : JsonCacheWrapper<Dtos.OptionSettings>
    {
    }

    public class TimecardCacheWrapper : JsonCacheWrapper<List<Timecard>>
    {
    }

    public class PendingTimecardCacheWrapper : JsonCacheWrapper<List<PendingTimecard>>
    {
    }

    public class PendingClockInCacheWrapper : JsonCacheWrapper<List<PendingClockIn>>
    {
    }

    public class PendingClockOutCacheWrapper : JsonCacheWrapper<List<PendingClockOut>>
    {
    }

    public class JsonCacheWrapper<T> : ICacheWrapper<T>
    {
        /// <summary>
        /// Neither constructor sets the key, so callers assign it before the row is stored.
        /// </summary>
        [PrimaryKey]
        public int? Id { get; set; }
        public string JsonString { get; set; }

        public JsonCacheWrapper()
        {
        }

        public JsonCacheWrapper(T item)
        {
            JsonString = JsonConvert.SerializeObject(item, Formatting.None,
                                new JsonSerializerSettings
                                {
                                    TypeNameHandling = TypeNameHandling.Auto
                                });
        }

        /// <summary>
        /// Same serialization as the item constructor, for giving an existing wrapper, such as one
        /// read back from the table, a new value.
        /// </summary>
        public void SetItem(T item)
        {
            JsonString = JsonConvert.SerializeObject(item, Formatting.None,
                                new JsonSerializerSettings
                                {
                                    TypeNameHandling = TypeNameHandling.Auto
                                });
        }

        /// <summary>
        /// Returns a freshly deserialized instance on each call, so edits to it stay local until
        /// SetItem is called again.
        /// </summary>
        public T GetItem()
        {
            return JsonConvert.DeserializeObject<T>(JsonString);
        }
    }
}
