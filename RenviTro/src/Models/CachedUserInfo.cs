/*
 * Stores a UserInfo as a JSON string using Newtonsoft.Json, and GetUserInfo deserializes a new
 * object on every call. A null JSON string yields null.
 */
using Newtonsoft.Json;

namespace RenviTro.Models
{
    public class CachedUserInfo
    {
        public string JsonUserInfo { get; set; }

        public CachedUserInfo(UserInfo userInfo)
        {
            JsonUserInfo = JsonConvert.SerializeObject(userInfo);
        }

        public CachedUserInfo() { }

        public UserInfo GetUserInfo()
        {
            if (JsonUserInfo == null)
                return null;

            return JsonConvert.DeserializeObject<UserInfo>(JsonUserInfo);
        }
    }
}
