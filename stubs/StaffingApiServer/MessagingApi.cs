// Stands in for the staffing agency's servers: messaging between the nurse and her contacts
// (recruiters, schedulers, client managers): contacts, conversations, paged threads, sending,
// marking read or archived, and the unread count.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StaffingApiServer
{
    public static class MessagingApi
    {
        static readonly string[] PostOrPut = { "POST", "PUT" };

        public static void Map(WebApplication app, Store s)
        {
            const string api = "api/messaging/";

            // contactId 0 lists every contact.
            app.MapGet(api + "contacts", (HttpContext ctx) =>
            {
                var id = int.TryParse(ctx.Request.Query["contactId"], out var c) ? c : 0;
                return Reply.Json(new JsonObject { ["Contacts"] = s.All("Contacts").Where(x => id == 0 || x.Int("Id") == id).Select(x => x.DeepClone()).Arr() });
            });

            // Without contactId: one conversation per contact; with it: one page of that thread.
            // Messages come newest first.
            app.MapGet(api + "messages", (HttpContext ctx) =>
            {
                var q = ctx.Request.Query;
                var archived = bool.TryParse(q["includeArchived"], out var a) && a;
                if (!int.TryParse(q["contactId"], out var contactId))
                    return Reply.Json(s.All("Contacts").Select(c => Conversation(s, c, archived, 0, int.MaxValue))
                        .Where(x => ((JsonArray)x["Messages"]).Count > 0).OrderByDescending(x => x["Messages"][0].Date("SentAt")).Arr());
                var contact = s.Find("Contacts", "Id", contactId);
                if (contact == null) return Reply.Error(404, "The contact was not found.");
                int offset = int.TryParse(q["offset"], out var o) ? Math.Max(o, 0) : 0, limit = int.TryParse(q["limit"], out var l) && l > 0 ? l : 20;
                return Reply.Json(Conversation(s, contact, archived, offset, limit));
            });

            app.MapMethods(api + "sendmessage", PostOrPut, async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                var text = body.Str("Body");
                var to = body.Ints("SendTo");
                if (string.IsNullOrWhiteSpace(text)) return Reply.Error(400, "The message is empty.");
                if (to.Count == 0) return Reply.Error(400, "The message has no recipient.");
                foreach (var id in to)
                {
                    var contact = s.Find("Contacts", "Id", id);
                    if (contact == null) return Reply.Error(404, "The contact was not found.");
                    if (contact.Bool("IsEnabled") == false) return Reply.Error(409, $"{contact.Str("FirstName")} {contact.Str("LastName")} can't receive messages.");
                }
                int messageId = 0;
                foreach (var id in to)
                {
                    messageId = s.NextId();
                    s.A("Messages").Add(new JsonObject
                    {
                        ["Id"] = messageId, ["ContactId"] = id, ["Body"] = text, ["SentAt"] = Store.Local(DateTime.Now),
                        ["IsSender"] = true, ["IsRead"] = true, ["IsArchived"] = false
                    });
                }
                return Reply.Json(new JsonObject { ["MessageId"] = messageId, ["Note"] = null });
            });

            app.MapMethods(api + "markmessage", PostOrPut, async (HttpContext ctx) =>
            {
                var body = await ctx.Body();
                void mark(string key, string field, bool value)
                {
                    foreach (var id in body.Ints(key))
                        if (s.Find("Messages", "Id", id) is { } m) m[field] = value;
                }
                mark("ReadMessageIds", "IsRead", true);
                mark("ArchivedMessageIds", "IsArchived", true);
                mark("UnarchivedMessageIds", "IsArchived", false);
                return Reply.Ok();
            });

            app.MapGet(api + "unreadcount", () => Reply.Json(s.All("Messages").Count(m => m.Bool("IsSender") != true && m.Bool("IsRead") != true && m.Bool("IsArchived") != true)));
        }

        static JsonObject Conversation(Store s, JsonObject contact, bool includeArchived, int offset, int limit)
        {
            var all = s.All("Messages").Where(m => m.Int("ContactId") == contact.Int("Id")).ToList();
            return new JsonObject
            {
                ["Messages"] = all.Where(m => includeArchived || m.Bool("IsArchived") != true).OrderByDescending(m => m.Date("SentAt")).ThenByDescending(m => m.Int("Id"))
                    .Skip(offset).Take(limit).Select(m => new JsonObject
                    {
                        ["Id"] = m.Int("Id"), ["Body"] = m.Str("Body"), ["SentAt"] = m.Str("SentAt"),
                        ["IsSender"] = m.Bool("IsSender") ?? false, ["IsRead"] = m.Bool("IsRead") ?? false, ["IsArchived"] = m.Bool("IsArchived") ?? false
                    }).Arr(),
                ["Contacts"] = new JsonArray(contact.DeepClone()),
                ["IsArchivedConversation"] = all.Count > 0 && all.All(m => m.Bool("IsArchived") == true)
            };
        }
    }
}
