// Stands in for the staffing agency's servers: sign-in and account calls (OAuth token, password
// reset and change, logout, push registration, the user's settings after login, the nurse's
// profile and worksites, notification settings, profile photos).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StaffingApiServer
{
    public static class AccountApi
    {
        static readonly string[] PostOrPut = { "POST", "PUT" };

        public static void Map(WebApplication app, Store s)
        {
            const string fs = "api/favoriteservices/";

            // OAuth password grant; the reply is the raw OAuth JSON, errors with status 400.
            app.MapPost("Oauth/Token", async (HttpContext ctx) =>
            {
                var form = await ctx.Body() ?? new JsonObject();
                var user = s.All("Users").FirstOrDefault(u => string.Equals(u.Str("Username"), form.Str("username")?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Str("Password") != form.Str("password"))
                    return Reply.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The username or password you entered is incorrect." }, 400);
                var lifetime = s.O("Server").Int("TokenLifetimeSeconds") ?? 86400;
                return Reply.Json(new JsonObject
                {
                    ["success"] = true, ["access_token"] = Token.Issue(s, user, lifetime), ["token_type"] = "bearer", ["expires_in"] = lifetime.ToString()
                });
            });

            // Forgot password: the address must belong to an account; the reply is an envelope of
            // true whose ErrorMsg is the message for the user.
            app.MapMethods("api/userlogins/password/reset", PostOrPut, async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                var email = (body as JsonValue)?.ToString() ?? body.Str("Email") ?? body.Str("UserName") ?? ctx.Request.Query["email"].ToString();
                var user = s.All("Users").FirstOrDefault(u => string.Equals(u.Str("Email"), email?.Trim(), StringComparison.OrdinalIgnoreCase)
                                                           || string.Equals(u.Str("Username"), email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (user == null) return Reply.Error(404, "No account was found for that email address.");
                s.A("PasswordResets").Add(new JsonObject { ["Username"] = user.Str("Username"), ["RequestedAt"] = Store.Local(DateTime.Now) });
                var answer = Reply.Envelope(null, 0, true);
                answer["ErrorMsg"] = "An email with a link to reset your password has been sent to " + user.Str("Email") + ".";
                return Reply.Json(answer);
            });

            // Change password of the signed-in user.
            app.MapMethods("api/userlogins/{username}/password", PostOrPut, async (HttpContext ctx, string username) =>
            {
                var user = s.All("Users").FirstOrDefault(u => string.Equals(u.Str("Username"), username, StringComparison.OrdinalIgnoreCase));
                if (user == null) return Reply.Error(404, "Request was not found.");
                if (user.Int("ProfileId") != ctx.Pid()) return Reply.Error(403, "You can only change your own password.");
                var body = await ctx.Body();
                var password = (body as JsonValue)?.ToString() ?? body.Str("NewPassword") ?? body.Str("Password");
                var current = body.Str("OldPassword") ?? body.Str("CurrentPassword");
                if (string.IsNullOrEmpty(password)) return Reply.Error(400, "A new password is required.");
                if (current != null && current != user.Str("Password")) return Reply.Error(400, "The current password is incorrect.");
                user["Password"] = password;
                return Reply.Ok();
            });

            // Push registration: one entry per device token.
            app.MapMethods(fs + "DeviceAuthentication", PostOrPut, async (HttpContext ctx) =>
            {
                var body = await ctx.Body() as JsonObject ?? new JsonObject();
                body.Remove("Metadata");
                var device = new JsonObject { ["ProfileId"] = ctx.Pid(), ["RegisteredAt"] = Store.Local(DateTime.Now) };
                foreach (var p in body) device[p.Key] = p.Value?.DeepClone();
                var token = DeviceToken(device);
                foreach (var old in s.All("Devices").Where(d => token != null && DeviceToken(d) == token).ToList()) s.A("Devices").Remove(old);
                s.A("Devices").Add(device);
                return Reply.Fs(new JsonObject { ["TotalCount"] = s.All("Devices").Count(d => d.Int("ProfileId") == ctx.Pid()), ["Device"] = device.DeepClone() });
            });

            // Logout drops the device's push registration.
            app.MapMethods(fs + "Logout", PostOrPut, async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                var token = (body as JsonValue)?.ToString() ?? (body is JsonObject o ? DeviceToken(o) : null);
                foreach (var d in s.All("Devices").Where(d => d.Int("ProfileId") == ctx.Pid() && (token == null || DeviceToken(d) == token)).ToList())
                    s.A("Devices").Remove(d);
                return Reply.Fs(true);
            });

            // What the app loads after login: profile id, user settings and application settings.
            app.MapGet(fs + "THPAuthentication", (HttpContext ctx) => Reply.Fs(new JsonObject
            {
                ["ProfileId"] = ctx.Pid(),
                ["LoginType"] = s.All("Users").FirstOrDefault(u => u.Int("ProfileId") == ctx.Pid())?.Str("LoginType"),
                ["UserSettings"] = UserSettings(s),
                ["ApplicationSettings"] = s.O("ApplicationSettings").DeepClone()
            }));

            app.MapGet("employee/api/ApplicationSetting/EmployeeSettings", () => Reply.Json(s.O("EmployeeSettings").DeepClone()));
            app.MapGet("employee/api/optionsSettings", () => Reply.Json(new JsonObject
            {
                ["IsActiveInScheduling"] = s.O("OptionSettings").Bool("IsActiveInScheduling") ?? false,
                // On contract while a contract assignment of the nurse runs today or later.
                ["IsOnContract"] = s.All("Orders").Any(o => o.Int("OrderTypeId") == 2 && o.Int("AssignedProfileId") == s.ProfileId && o.Date("End") >= DateTime.Today)
            }));

            app.MapGet(fs + "NurseInformation", () => Reply.Fs(new JsonObject
            {
                ["ProfileId"] = s.ProfileId,
                ["Name"] = s.Profile["Name"].DeepClone(),
                ["Email"] = s.Profile.Str("Email"),
                ["Areas"] = s.Profile.Ints("AreaIds").Select(a => s.AreaDto(a)).Arr(),
                ["Classes"] = s.Profile.Ints("ClassIds").Select(c => s.ClassificationDto(c)).Arr(),
                ["IsSubcontractor"] = s.Profile.Bool("IsSubcontractor") ?? false
            }));

            // The worksites the nurse is cleared for or has shifts at.
            app.MapGet(fs + "NurseWorksites", () => Reply.Fs(new JsonObject
            {
                ["Worksites"] = s.Profile.Ints("WorksiteIds").Concat(s.All("Schedules").Select(x => x.Int("WorksiteId") ?? 0)).Distinct()
                    .Select(id => s.Worksite(id)).Where(w => w != null).Select(w =>
                    {
                        var c = s.Client(w.Int("ClientId"));
                        return (JsonNode)new JsonObject
                        {
                            ["BranchId"] = w.Int("BranchId"), ["Location"] = w.Int("Location") ?? 0, ["ClientCode"] = c?.Str("ClientCode"),
                            ["Name"] = w.Str("WorksiteName"), ["AccountNumber"] = w.Int("AccountNumber"), ["MspClientInd"] = c?.Bool("MspClientInd") ?? false,
                            ["ClientId"] = w.Int("ClientId"), ["WorksiteId"] = w.Int("WorksiteId"),
                            ["DisplayName"] = $"{w.Str("WorksiteName")} ({w.Str("City")}, {w.Str("State")})", ["ActiveInd"] = w.Bool("ActiveInd") ?? true
                        };
                    }).Arr()
            }));

            app.MapGet(fs + "Settings", () => Reply.Fs(new JsonObject { ["Settings"] = s.A("ProfileSettings").DeepClone() }));

            // Body: {"options": {"SettingId": n, "SelectedValues": [...]}, "Metadata": {...}}.
            app.MapMethods(fs + "SettingsUpdate", PostOrPut, async (HttpContext ctx) =>
            {
                var options = (await ctx.Body()).Holder("SettingId");
                var setting = s.Find("ProfileSettings", "SettingId", options?.Int("SettingId"));
                if (setting == null) return Reply.FsFail("The setting was not found.", 404);
                var values = options.Strs("SelectedValues");
                if (values.Count == 0 && setting.Bool("Required") == true) return Reply.FsFail($"{setting.Str("Name")} needs a value.", 400);
                if (values.Count > 1 && setting.Bool("MultipleValuesAllowed") != true) return Reply.FsFail($"{setting.Str("Name")} takes one value.", 400);
                var allowed = setting.Strs("AllowedValues");
                var type = setting.Str("DataType");
                foreach (var v in values)
                {
                    if (allowed.Count > 0 && !allowed.Contains(v, StringComparer.OrdinalIgnoreCase)) return Reply.FsFail($"'{v}' is not allowed for {setting.Str("Name")}.", 400);
                    if (type == "Time" && !TimeSpan.TryParse(v, out _)) return Reply.FsFail($"'{v}' is not a time.", 400);
                    if (type == "Boolean" && !bool.TryParse(v, out _)) return Reply.FsFail($"'{v}' is not true or false.", 400);
                }
                setting["Values"] = values.Select(v => (JsonNode)(type == "Boolean" ? bool.Parse(v).ToString() : v)).Arr();
                return Reply.Fs(new JsonObject { ["ApplicationSettings"] = new JsonArray(), ["UserSettings"] = new JsonArray() });
            });

            // Photos are image sources, so they are served without a token.
            app.MapGet("api/users/{userId:int}/photo", (int userId) =>
            {
                var bytes = s.Blob(s.O("Photos").Str(userId.ToString()));
                return bytes == null ? Reply.Error(404, "Request was not found.") : Results.Bytes(bytes, DocumentApi.ImageType(bytes) ?? "application/octet-stream");
            });

            app.MapPost("api/users/profilephoto", async (HttpContext ctx) =>
            {
                var (files, _) = await DocumentApi.ReadMultipart(ctx);
                var file = files.FirstOrDefault();
                if (file.Bytes == null || file.Bytes.Length == 0) return Reply.Error(400, "No image was uploaded.");
                if (DocumentApi.ImageType(file.Bytes) == null) return Reply.Error(400, "The file is not a supported image.");
                var id = s.NextId();
                s.O("Photos")[ctx.Pid().ToString()] = s.PutBlob("photo-" + id, file.Bytes);
                return Reply.Json(new JsonObject { ["DocumentId"] = id, ["FileId"] = id, ["FailedReason"] = null });
            });
        }

        static string DeviceToken(JsonObject d) => d.Str("DeviceToken") ?? d.Str("NativeToken") ?? d.Str("PushToken") ?? d.Str("FcmToken") ?? d.Str("Token");

        /// <summary>The user settings, with the ones the nurse can change on the settings page
        /// (linked by "UserSetting") taken from there.</summary>
        static JsonObject UserSettings(Store s)
        {
            var us = (JsonObject)s.O("UserSettings").DeepClone();
            foreach (var setting in s.All("ProfileSettings").Where(x => x.Str("UserSetting") != null))
            {
                var value = setting.Strs("Values").FirstOrDefault();
                if (value == null) continue;
                us[setting.Str("UserSetting")] = setting.Str("DataType") == "Boolean" ? bool.Parse(value) : value;
            }
            return us;
        }
    }
}
