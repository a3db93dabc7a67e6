// Stands in for the staffing agency's servers: documents and credentials (list, view, upload,
// delete, resume, scan-to-classify), the lookups the document screens use, credential checks before
// booking, and payroll (W-4, direct-deposit election, pay stubs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace StaffingApiServer
{
    public static class DocumentApi
    {
        static readonly string[] PostOrPut = { "POST", "PUT" };

        public static void Map(WebApplication app, Store s)
        {
            const string docs = "{app}/api/profiles/{pid:int}/";
            const string emp = "employee/api/";

            app.MapGet(docs + "documents", (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                int? category = int.TryParse(ctx.Request.Query["categoryId"], out var c) ? c : null;
                var withCount = ctx.Request.Query["includeExpireDocumentCount"].ToString();
                var all = s.All("Documents").Select(d => CredentialDto(s, d)).ToList();
                return Reply.Json(new JsonObject
                {
                    ["ProfileId"] = pid, ["Resume"] = s.O("Resume").Count == 0 ? null : FileDto(s, s.O("Resume"), null),
                    ["DocumentExpiringOffsetDay"] = ExpiringDays(s),
                    ["TotalExpiringDocuments"] = withCount.Equals("false", StringComparison.OrdinalIgnoreCase) ? null : all.Count(d => d.Bool("IsExpiring") == true),
                    ["CredentialDocuments"] = all.Where(d => category == null || d["LookupInfo"].Int("CategoryId") == category).Arr()
                });
            });

            // The file's link; the app opens it outside itself, so files/ is served without a token.
            app.MapGet(docs + "profileDocuments/{fileId:int}", (HttpContext ctx, int pid, int fileId) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var file = AllFiles(s).FirstOrDefault(f => f.Int("ProfileDocumentId") == fileId);
                if (file == null) return Reply.Error(404, "The file was not found.");
                return Reply.Json(new JsonObject
                {
                    ["FileUrl"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/files/{fileId}/{Uri.EscapeDataString(file.Str("FileName") ?? "file")}",
                    ["ContentType"] = new JsonObject { ["CharSet"] = null, ["Parameters"] = new JsonArray(), ["MediaType"] = file.Str("ContentType") }
                });
            });
            app.MapGet("files/{fileId:int}/{name?}", (int fileId) =>
                AllFiles(s).FirstOrDefault(f => f.Int("ProfileDocumentId") == fileId) is { } f && s.Blob(f.Str("Blob")) is { } bytes
                    ? Results.Bytes(bytes, f.Str("ContentType") ?? "application/octet-stream") : Reply.Error(404, "The file was not found."));

            app.MapDelete(docs + "documents/{referenceId:int}/files/{fileId:int}", (HttpContext ctx, int pid, int referenceId, int fileId) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var doc = s.Find("Documents", "ReferenceId", referenceId);
                var file = (doc?.Get("Files") as JsonArray)?.OfType<JsonObject>().FirstOrDefault(f => f.Int("ProfileDocumentId") == fileId);
                if (file == null) return Reply.Error(404, "The file was not found.");
                if (doc.Bool("IsVerified") == true) return Reply.Error(409, "Files of a verified document can't be deleted.");
                ((JsonArray)doc["Files"]).Remove(file);
                s.O("Blobs").Remove(file.Str("Blob"));
                return Reply.Ok();
            });

            app.MapDelete(docs + "documents/{referenceId:int}", (HttpContext ctx, int pid, int referenceId) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var doc = s.Find("Documents", "ReferenceId", referenceId);
                if (doc == null) return Reply.Error(404, "The document was not found.");
                if (doc.Bool("IsVerified") == true) return Reply.Error(409, "A verified document can't be deleted.");
                s.A("Documents").Remove(doc);
                return Reply.Ok();
            });

            // A file for a document; an unknown reference id starts a new document of the type
            // named by NewDocumentFile.Code.
            app.MapPost(docs + "documents/{referenceId:int}/files", async (HttpContext ctx, int pid, int referenceId) =>
                pid != ctx.Pid() ? Forbidden() : await AddFiles(s, ctx, s.Find("Documents", "ReferenceId", referenceId), "NewDocumentFile",
                    (doc, added) => Reply.Json(new JsonObject { ["Files"] = added.Select(f => FileDto(s, f, doc)).Arr() })));

            // A new document with its files, described by the NewDocument field (type, dates, state
            // and licence number); answers the stored document.
            app.MapPost(docs + "documents", async (HttpContext ctx, int pid) =>
                pid != ctx.Pid() ? Forbidden() : await AddFiles(s, ctx, null, "NewDocument", (doc, added) => Reply.Json(CredentialDto(s, doc))));

            app.MapPost(docs + "resumes", async (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var (files, _) = await ReadMultipart(ctx);
                if (files.Count == 0) return Reply.Error(400, "No file was uploaded.");
                if (CheckFiles(s, files) is { } bad) return bad;
                if (s.O("Resume").Str("Blob") is { } old) s.O("Blobs").Remove(old);
                var resume = StoreFile(s, files[0].Name, files[0].Bytes);
                s.Root["Resume"] = resume;
                return Reply.Json(new JsonObject { ["DocumentId"] = resume.Int("ProfileDocumentId"), ["FileId"] = resume.Int("ProfileDocumentId"), ["FailedReason"] = null });
            });

            // Classifies a scanned credential by the document type named in its file name, and
            // reads a date (yyyy-MM-dd or MM-dd-yyyy) from it when there is one.
            app.MapPost("api/documentprofile/documentrecognize", async (HttpContext ctx) =>
            {
                var (files, _) = await ReadMultipart(ctx);
                if (files.Count == 0) return Reply.Error(400, "No image was uploaded.");
                if (ImageType(files[0].Bytes) == null) return Reply.Error(400, "The file is not a supported image.");
                var name = Path.GetFileNameWithoutExtension(files[0].Name ?? "");
                var tokens = Regex.Split(name.ToLowerInvariant(), "[^a-z0-9]+");
                var squeezed = Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]", "");
                var type = s.All("DocumentTypes").Where(t => tokens.Contains(t.Str("Code").ToLowerInvariant()) || squeezed.Contains(Regex.Replace(t.Str("Name").ToLowerInvariant(), "[^a-z0-9]", "")))
                    .OrderByDescending(t => t.Str("Name").Length).FirstOrDefault();
                var m = Regex.Match(name, @"(\d{4})-(\d{2})-(\d{2})|(\d{2})-(\d{2})-(\d{4})");
                DateTime? date = m.Success && DateTime.TryParseExact(m.Groups[1].Success ? m.Value : $"{m.Groups[6]}-{m.Groups[4]}-{m.Groups[5]}", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
                var expiring = type?.Bool("RequiresExpirationDate") == true;
                return Reply.Json(new JsonObject
                {
                    ["FoundMatch"] = type != null, ["LookupItem"] = type == null ? null : LookupInfo(type),
                    ["ExpirationDate"] = expiring && date != null ? Store.Local(date.Value) : null,
                    ["CompletionDate"] = !expiring && type != null && date != null ? Store.Local(date.Value) : null
                });
            });

            app.MapGet("api/professionalClassifications/lookup", () => Reply.Json(s.A("Classes").DeepClone()));
            app.MapGet("api/states/lookup", (HttpContext ctx) => ctx.Request.Query["countryCode"].ToString() is var cc && cc != "" && !cc.Equals("USA", StringComparison.OrdinalIgnoreCase)
                ? Reply.Json(new JsonArray()) : Reply.Json(s.A("States").DeepClone()));
            app.MapGet("api/employee/documenttype/{categoryId:int}/lookup", (int categoryId) => Reply.Json(s.All("DocumentTypes").Where(t => t.Int("CategoryId") == categoryId)
                .Select(t => new JsonObject
                {
                    ["Name"] = t.Str("Name"), ["TranslationCodeId"] = t.Int("TranslationCodeId"), ["Code"] = t.Str("Code"),
                    ["RequiresCompletionDate"] = t.Bool("RequiresCompletionDate") ?? false, ["RequiresExpirationDate"] = t.Bool("RequiresExpirationDate") ?? false,
                    ["RequiresClass"] = t.Int("ClassId") != null, ["CategoryId"] = t.Int("CategoryId"), ["CategoryTypeId"] = t.Int("CategoryTypeId"), ["CategoryName"] = t.Str("CategoryName")
                }).Arr()));

            // Whether the nurse's documents meet each client's requirements on each date.
            app.MapPost(emp + "profiledocument/{pid:int}/credentialverification", async (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var requests = await ctx.Body() as JsonArray ?? new JsonArray();
                return Reply.Json(requests.OfType<JsonObject>().Select(r =>
                {
                    var day = (r.Date("DateToValidate") ?? DateTime.Today).Date;
                    var invalid = (s.Client(r.Int("ClientId"))?.Strs("RequiredDocuments") ?? new List<string>()).Select(code =>
                    {
                        var held = s.All("Documents").Where(d => string.Equals(d.Str("Code"), code, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (held.Any(d => d.Date("ExpirationDate") == null || d.Date("ExpirationDate").Value.Date >= day)) return null;
                        var type = DocType(s, code);
                        return new JsonObject
                        {
                            ["Type"] = type?.Str("CategoryName"), ["Name"] = type?.Str("Name") ?? code,
                            ["ExpirationDate"] = held.Select(d => d.Date("ExpirationDate")).Max() is { } last ? Store.Local(last) : null
                        };
                    }).Where(x => x != null);
                    return new JsonObject
                    {
                        ["ClientId"] = r.Int("ClientId"), ["WorksiteId"] = r.Int("WorksiteId"), ["ValidationDate"] = Store.Local(day), ["InvalidRequiredDocuments"] = invalid.Arr()
                    };
                }).Arr());
            });

            app.MapGet(emp + "profile/{pid:int}/w4information", (HttpContext ctx, int pid) => pid != ctx.Pid() ? Forbidden() : Reply.Json(s.O("W4").DeepClone()));
            app.MapMethods(emp + "profile/{pid:int}/w4information", PostOrPut, async (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var w4 = await ctx.Body() as JsonObject;
                if (w4 == null || !s.Root.Strs("FilingStatuses").Contains(w4.Str("FilingStatusCode"))) return Reply.Error(400, "Choose a filing status.");
                var amounts = new[] { "AmountOfClaimedDependents", "AmountOfOtherIncome", "AmountOfDeductions", "AmountOfAdditionalWithholding" };
                if (amounts.Any(a => (w4.Dec(a) ?? 0) < 0)) return Reply.Error(400, "Amounts can't be negative.");
                var stored = new JsonObject
                {
                    ["FilingStatusCode"] = w4.Str("FilingStatusCode"), ["HasMultipleJobsOrSpouseWorks"] = w4.Bool("HasMultipleJobsOrSpouseWorks") ?? false,
                    ["IsExemptFromWithholding"] = w4.Bool("IsExemptFromWithholding") ?? false
                };
                foreach (var a in amounts) stored[a] = w4.Dec(a) ?? 0;
                s.Root["W4"] = stored;
                return Reply.Ok();
            });

            app.MapGet(emp + "ProfilePaymentElection/{pid:int}/paymentelection", (HttpContext ctx, int pid) => pid != ctx.Pid() ? Forbidden() : Reply.Json(s.A("PaymentElections").DeepClone()));
            app.MapMethods(emp + "ProfilePaymentElection/{pid:int}/paymentelection", PostOrPut, async (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                var e = await ctx.Body() as JsonObject;
                var routing = e?.Str("RoutingNumber")?.Trim() ?? "";
                var account = e?.Str("AccountNumber")?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(e?.Str("BankName"))) return Reply.Error(400, "Enter the bank's name.");
                if (!Regex.IsMatch(routing, @"^\d{9}$") || routing.Select((ch, i) => (ch - '0') * new[] { 3, 7, 1 }[i % 3]).Sum() % 10 != 0)
                    return Reply.Error(400, "The routing number is not valid.");
                if (!Regex.IsMatch(account, @"^\d{4,17}$")) return Reply.Error(400, "The account number must be 4 to 17 digits.");
                var record = new JsonObject { ["AccountNumber"] = account, ["BankName"] = e.Str("BankName").Trim(), ["RoutingNumber"] = routing, ["Type"] = e.Int("Type") ?? 1 };
                var same = s.All("PaymentElections").FirstOrDefault(x => x.Int("Type") == record.Int("Type"));
                if (same != null) s.A("PaymentElections")[s.A("PaymentElections").IndexOf(same)] = record;
                else s.A("PaymentElections").Add(record);
                return Reply.Ok();
            });

            app.MapGet(emp + "profile/{pid:int}/paystubInformation", (HttpContext ctx, int pid) =>
            {
                if (pid != ctx.Pid()) return Forbidden();
                DateTime from = DateTime.TryParseExact(ctx.Request.Query["startDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : DateTime.MinValue;
                DateTime to = DateTime.TryParseExact(ctx.Request.Query["endDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t : DateTime.MaxValue;
                return Reply.Json(s.All("PayStubs").Where(p => p.Date("PaymentDate") >= from && p.Date("PaymentDate") <= to)
                    .OrderByDescending(p => p.Date("PaymentDate")).Select(p => PayStub(s, p)).Arr());
            });
        }

        /// <summary>Stores the uploaded files in <paramref name="doc"/>, or in a new document when it is
        /// null, with the type and dates given in the JSON form field <paramref name="infoField"/>.</summary>
        static async Task<IResult> AddFiles(Store s, HttpContext ctx, JsonObject doc, string infoField, Func<JsonObject, List<JsonObject>, IResult> reply)
        {
            var (files, fields) = await ReadMultipart(ctx);
            if (files.Count == 0) return Reply.Error(400, "No file was uploaded.");
            if (CheckFiles(s, files) is { } bad) return bad;
            var info = fields.TryGetValue(infoField, out var json) ? JsonNode.Parse(json) : new JsonObject();
            var type = DocType(s, info.Str("Code") ?? doc?.Str("Code"));
            if (type == null) return Reply.Error(400, "The document type was not found.");
            DateTime? expires = info.Date("ExpirationDate") ?? doc?.Date("ExpirationDate"), completed = info.Date("CompletionDate") ?? doc?.Date("CompletionDate");
            if (type.Bool("RequiresExpirationDate") == true && expires == null) return Reply.Error(400, $"{type.Str("Name")} needs an expiration date.");
            if (type.Bool("RequiresCompletionDate") == true && completed == null) return Reply.Error(400, $"{type.Str("Name")} needs a completion date.");
            if (doc == null)
            {
                doc = new JsonObject { ["ReferenceId"] = s.NextId(), ["Code"] = type.Str("Code"), ["Files"] = new JsonArray() };
                s.A("Documents").Add(doc);
            }
            doc["ExpirationDate"] = expires is { } e ? Store.Local(e.Date) : null;
            doc["CompletionDate"] = completed is { } d ? Store.Local(d.Date) : null;
            doc["Description"] = info.Str("Description") ?? doc.Str("Description");
            doc["State"] = info.Str("State") ?? doc.Str("State");
            doc["LicenseNumber"] = info.Str("LicenseNumber") ?? doc.Str("LicenseNumber");
            doc["IsVerified"] = false;
            var added = files.Select(f => StoreFile(s, f.Name, f.Bytes)).ToList();
            foreach (var f in added) ((JsonArray)doc["Files"]).Add(f);
            return reply(doc, added);
        }

        static IResult Forbidden() => Reply.Error(403, "That profile is not yours.");

        static int ExpiringDays(Store s) => s.O("ApplicationSettings").Int("DocumentExpiringOffsetDay") ?? 30;

        static IEnumerable<JsonObject> AllFiles(Store s) => s.All("Documents").SelectMany(d => (d.Get("Files") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            .Concat(s.O("Resume").Count > 0 ? new[] { s.O("Resume") } : Array.Empty<JsonObject>());

        static JsonObject DocType(Store s, string code) => code == null ? null : s.All("DocumentTypes").FirstOrDefault(t => string.Equals(t.Str("Code"), code, StringComparison.OrdinalIgnoreCase));

        static JsonObject LookupInfo(JsonObject t) => new()
        {
            ["ClassId"] = t.Int("ClassId"), ["Name"] = t.Str("Name"), ["Code"] = t.Str("Code"), ["TranslationCodeId"] = t.Int("TranslationCodeId"),
            ["CategoryId"] = t.Int("CategoryId"), ["CategoryTypeId"] = t.Int("CategoryTypeId"), ["CategoryName"] = t.Str("CategoryName"),
            ["RequiresExpirationDate"] = t.Bool("RequiresExpirationDate") ?? false, ["RequiresCompletionDate"] = t.Bool("RequiresCompletionDate") ?? false,
            ["RequiresLicense"] = t.Bool("RequiresLicense"), ["RequiresCertification"] = t.Bool("RequiresCertification")
        };

        /// <summary>CredentialDocumentDto; expired before today, expiring within the offset days.</summary>
        static JsonObject CredentialDto(Store s, JsonObject d)
        {
            var expires = d.Date("ExpirationDate");
            var verified = d.Bool("IsVerified") ?? false;
            return new JsonObject
            {
                ["ReferenceId"] = d.Int("ReferenceId"), ["ProfileId"] = s.ProfileId,
                ["IsExpired"] = expires < DateTime.Today, ["IsExpiring"] = expires >= DateTime.Today && expires <= DateTime.Today.AddDays(ExpiringDays(s)),
                ["ExpirationDate"] = d.Str("ExpirationDate"), ["CompletionDate"] = d.Str("CompletionDate"), ["IsVerified"] = verified,
                ["State"] = d.Str("State"), ["LicenseNumber"] = d.Str("LicenseNumber"), ["Description"] = d.Str("Description"),
                ["CanViewDetail"] = true, ["CanDelete"] = !verified,
                ["LookupInfo"] = LookupInfo(DocType(s, d.Str("Code")) ?? new JsonObject { ["Code"] = d.Str("Code"), ["Name"] = d.Str("Code") }),
                ["Files"] = (d.Get("Files") as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(f => FileDto(s, f, d)).Arr()
            };
        }

        static JsonObject FileDto(Store s, JsonObject f, JsonObject doc) => new()
        {
            ["ProfileDocumentId"] = f.Int("ProfileDocumentId"), ["ProfileId"] = s.ProfileId, ["DocumentTypeCode"] = doc?.Str("Code") ?? "RESUME",
            ["DocumentDate"] = f.Str("DocumentDate"), ["DocumentExpirationDate"] = doc?.Str("ExpirationDate"), ["DocumentNotes"] = f.Str("FileName"),
            ["IsConfidential"] = false, ["IsVerified"] = doc?.Bool("IsVerified") ?? false
        };

        static JsonObject StoreFile(Store s, string name, byte[] bytes)
        {
            var id = s.NextId();
            return new JsonObject
            {
                ["ProfileDocumentId"] = id, ["FileName"] = Path.GetFileName(name ?? "upload"), ["ContentType"] = ImageType(bytes) ?? ContentType(name),
                ["DocumentDate"] = Store.Local(DateTime.Now), ["Blob"] = s.PutBlob("file-" + id, bytes)
            };
        }

        /// <summary>Files must be of a supported type and within the size limit.</summary>
        static IResult CheckFiles(Store s, List<(string Name, byte[] Bytes)> files)
        {
            var settings = s.O("ApplicationSettings");
            var types = $"{settings.Str("SupportedDocumentTypes")}|{settings.Str("SupportedImageTypes")}".ToLowerInvariant().Split('|', StringSplitOptions.RemoveEmptyEntries);
            var limit = settings.Int("DocumentSizeLimit") ?? int.MaxValue;
            foreach (var (name, bytes) in files)
            {
                if (bytes.Length == 0) return Reply.Error(400, "The file is empty.");
                if (bytes.Length > limit) return Reply.Error(400, $"{name} is larger than {limit / 1048576} MB.");
                if (!types.Contains(Path.GetExtension(name ?? "").TrimStart('.').ToLowerInvariant()) && ImageType(bytes) == null)
                    return Reply.Error(400, $"{name} is not a supported file type.");
            }
            return null;
        }

        public static string ImageType(byte[] b) =>
            b.Length > 3 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' ? "image/png"
            : b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF ? "image/jpeg"
            : b.Length > 3 && Encoding.ASCII.GetString(b, 0, 4) == "GIF8" ? "image/gif"
            : b.Length > 11 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WEBP" ? "image/webp"
            : b.Length > 1 && b[0] == 'B' && b[1] == 'M' ? "image/bmp" : null;

        static string ContentType(string name) => Path.GetExtension(name ?? "").ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf", ".doc" => "application/msword", ".txt" => "text/plain", ".rtf" => "application/rtf",
            ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document", _ => "application/octet-stream"
        };

        /// <summary>Files and text fields of a multipart body; a part is a file when it has a file
        /// name, a non-text content type, or a name with an extension (the app names file parts
        /// by the file's name).</summary>
        public static async Task<(List<(string Name, byte[] Bytes)> files, Dictionary<string, string> fields)> ReadMultipart(HttpContext ctx)
        {
            var files = new List<(string, byte[])>();
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!MediaTypeHeaderValue.TryParse(ctx.Request.ContentType, out var media) || !media.MediaType.Value.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                using var raw = new MemoryStream();
                await ctx.Request.Body.CopyToAsync(raw);
                if (raw.Length > 0) files.Add(("upload", raw.ToArray()));
                return (files, fields);
            }
            var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(media.Boundary).Value, ctx.Request.Body);
            MultipartSection section;
            while ((section = await reader.ReadNextSectionAsync()) != null)
            {
                ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var cd);
                var name = HeaderUtilities.RemoveQuotes(cd?.Name ?? default).Value;
                var fileName = HeaderUtilities.RemoveQuotes(cd?.FileNameStar.HasValue == true ? cd.FileNameStar : cd?.FileName ?? default).Value;
                using var body = new MemoryStream();
                await section.Body.CopyToAsync(body);
                var type = section.ContentType ?? "";
                var text = type.StartsWith("text/", StringComparison.OrdinalIgnoreCase) || type.StartsWith("application/json", StringComparison.OrdinalIgnoreCase);
                if (!string.IsNullOrEmpty(fileName) || (!text && (type != "" || Path.HasExtension(name ?? ""))))
                    files.Add((string.IsNullOrEmpty(fileName) ? name : fileName, body.ToArray()));
                else fields[name ?? ""] = Encoding.UTF8.GetString(body.ToArray());
            }
            return (files, fields);
        }

        static string Money(decimal m) => m.ToString("F2", CultureInfo.InvariantCulture);

        /// <summary>PayHistoryResultDto from a stored pay period: earnings per worksite, taxes at the
        /// seed's rates, year-to-date sums over the earlier stubs of the same year, sick time.</summary>
        static JsonObject PayStub(Store s, JsonObject p)
        {
            var paid = p.Date("PaymentDate").Value;
            var year = s.All("PayStubs").Where(x => x.Date("PaymentDate")?.Year == paid.Year && x.Date("PaymentDate") <= paid).ToList();
            var history = s.All("PayStubs").Where(x => x.Date("PaymentDate") <= paid).ToList();
            decimal gross(JsonObject x) => (x.Get("Lines") as JsonArray ?? new JsonArray()).Sum(l => (l.Dec("Hours") ?? 0) * (l.Dec("Rate") ?? 0));
            decimal hours(JsonObject x) => (x.Get("Lines") as JsonArray ?? new JsonArray()).Sum(l => l.Dec("Hours") ?? 0);
            var taxes = s.All("TaxRates").ToList();
            decimal tax(JsonObject rate, decimal g) => Math.Round(g * (rate.Dec("Rate") ?? 0), 2);
            decimal net(JsonObject x) => gross(x) - taxes.Sum(r => tax(r, gross(x)));
            var election = s.All("PaymentElections").FirstOrDefault();
            var agency = s.O("Agency");
            string period(string key) => p.Str(key)?.Substring(0, 10);
            var lines = (p.Get("Lines") as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            decimal worksiteYtd(JsonObject l, string what) => year.SelectMany(x => (x.Get("Lines") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                .Where(x => x.Int("WorksiteId") == l.Int("WorksiteId")).Sum(x => what == "Hours" ? x.Dec("Hours") ?? 0 : (x.Dec("Hours") ?? 0) * (x.Dec("Rate") ?? 0));
            return new JsonObject
            {
                ["Name"] = s.NurseName, ["ProfileEmployeeId"] = s.Profile.Str("EmployeeId"), ["CompanyName"] = agency.Str("Name"), ["CompanyAddress"] = agency.Str("Address"),
                ["PaymentDate"] = Store.Day(paid), ["PeriodStartDate"] = period("PeriodStartDate"), ["PeriodEndDate"] = period("PeriodEndDate"),
                ["GrossPay"] = Money(gross(p)), ["NetPay"] = Money(net(p)), ["TotalHoursWorked"] = Money(hours(p)), ["YearToDateTotalHoursWorked"] = Money(year.Sum(hours)),
                ["TotalHoursWorkedIndicator"] = "1", ["DisplayYearToDateHoursByEarningIndicator"] = "1",
                ["FederalMaritalStatus"] = s.O("W4").Str("FilingStatusCode"), ["Location"] = s.Profile.Str("Location"), ["DepartmentName"] = "Nursing",
                ["EmployeeTaxesGroupName"] = "Employee Taxes", ["PreTaxDeductionGroupName"] = "Pre-Tax Deductions", ["PostTaxDeductionGroupName"] = "Post-Tax Deductions",
                ["Payment"] = new JsonArray(new JsonObject
                {
                    ["PaymentMethod"] = "Direct Deposit", ["Bank"] = election?.Str("BankName"), ["AccountName"] = "Checking",
                    ["AccountNumber"] = election?.Str("AccountNumber") is { Length: > 4 } acct ? "****" + acct[^4..] : election?.Str("AccountNumber"),
                    ["PaymentAmount"] = Money(net(p)), ["CurrencyId"] = "USD", ["Country"] = "USA"
                }),
                ["GrossAndNet"] = new JsonArray(
                    new JsonObject { ["Type"] = "Gross Pay", ["Amount"] = Money(gross(p)), ["YearToDate"] = Money(year.Sum(gross)) },
                    new JsonObject { ["Type"] = "Net Pay", ["Amount"] = Money(net(p)), ["YearToDate"] = Money(year.Sum(net)) }),
                ["EmployeeTaxes"] = taxes.Select((r, i) => new JsonObject
                {
                    ["GroupBoxName"] = "Employee Taxes", ["PayComponent"] = r.Str("Name"), ["PayComponentForSorting"] = (i + 1).ToString("D2"),
                    ["Amount"] = Money(tax(r, gross(p))), ["YearToDate"] = Money(year.Sum(x => tax(r, gross(x))))
                }).Arr(),
                ["Earnings"] = lines.GroupBy(l => l.Dec("Rate")).Select((g, i) => new JsonObject
                {
                    ["GroupBoxName"] = "Earnings", ["PayComponent"] = "Regular", ["EarningForSorting"] = (i + 1).ToString("D2"), ["Rate"] = Money(g.Key ?? 0),
                    ["UnitsValue"] = Money(g.Sum(l => l.Dec("Hours") ?? 0)), ["Amount"] = Money(g.Sum(l => (l.Dec("Hours") ?? 0) * (l.Dec("Rate") ?? 0))),
                    ["YearToDate"] = Money(year.Sum(gross)), ["YearToDateUnitsValue"] = Money(year.Sum(hours)),
                    ["StartDate"] = period("PeriodStartDate"), ["EndDate"] = period("PeriodEndDate")
                }).Arr(),
                ["EarningsPerWorkSites"] = lines.Select(l => new JsonObject
                {
                    ["GroupBoxName"] = "Earnings by Worksite", ["PayComponent"] = "Regular", ["Worksite"] = s.Worksite(l.Int("WorksiteId"))?.Str("WorksiteName"),
                    ["StartDate"] = l.Str("StartDate")?.Substring(0, 10) ?? period("PeriodStartDate"), ["EndDate"] = l.Str("EndDate")?.Substring(0, 10) ?? period("PeriodEndDate"),
                    ["Rate"] = Money(l.Dec("Rate") ?? 0), ["UnitsValue"] = Money(l.Dec("Hours") ?? 0), ["Amount"] = Money((l.Dec("Hours") ?? 0) * (l.Dec("Rate") ?? 0)),
                    ["YearToDate"] = Money(worksiteYtd(l, "Amount")), ["YearToDateHours"] = Money(worksiteYtd(l, "Hours"))
                }).Arr(),
                ["SickTime"] = new JsonArray(new JsonObject
                {
                    ["PlanName"] = s.O("Agency").Str("SickTimePlan"), ["Accrued"] = Money(p.Dec("SickAccrued") ?? 0), ["Reduced"] = Money(p.Dec("SickUsed") ?? 0),
                    ["Balance"] = Money(history.Sum(x => (x.Dec("SickAccrued") ?? 0) - (x.Dec("SickUsed") ?? 0)))
                }),
                ["TaxableWages"] = new JsonArray()
            };
        }
    }
}
