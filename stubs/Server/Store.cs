// Stand-in backend: the in-memory data of the app's servers, seeded from seed.json, with the rules the endpoints share.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Veltenex.StubServer;

public sealed class Store
{
    public static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public readonly string Folder;
    public readonly JsonObject Company, Lookups, FormsLookups, EmployeeRoles;
    public readonly JsonArray Employees, Clients, Systems, Items, Inventory, Orders, Appointments, PurchaseOrders, FormTemplates, Forms;
    public readonly Dictionary<string, byte[]> Files = new(StringComparer.OrdinalIgnoreCase);
    public readonly JsonArray Outbox = new(), SupportLogs = new();
    public readonly Dictionary<string, string> PushTokens = new(StringComparer.OrdinalIgnoreCase);
    public readonly HashSet<string> Bookmarks = new(StringComparer.OrdinalIgnoreCase), RevokedTokens = new();
    public readonly List<JsonObject> Messages = new();
    // The signing key outlives a restart, as a real server's does (tokens issued before it stay valid): kept in a temp file.
    public readonly byte[] Secret = SigningKey(Path.Combine(Path.GetTempPath(), "veltenex-stub-server.key"));
    long lastMessageId;
    // While set, every request is answered 503, as the gateway does while the backend is down.
    public volatile bool Unavailable;

    public Store(string seedFile)
    {
        Folder = Path.GetDirectoryName(Path.GetFullPath(seedFile));
        var seed = Expand(JsonNode.Parse(File.ReadAllText(seedFile), NodeOptions)).AsObject();
        Company = seed["Company"].AsObject(); Lookups = seed["Lookups"].AsObject();
        FormsLookups = seed["FormsLookups"].AsObject(); EmployeeRoles = seed["EmployeeRoles"].AsObject();
        Employees = Arr(seed, "Employees"); Clients = Arr(seed, "Clients"); Systems = Arr(seed, "Systems"); Items = Arr(seed, "Items");
        Inventory = Arr(seed, "Inventory"); Orders = Arr(seed, "Orders"); Appointments = Arr(seed, "Appointments");
        PurchaseOrders = Arr(seed, "PurchaseOrders"); FormTemplates = Arr(seed, "FormTemplates"); Forms = Arr(seed, "Forms");
        foreach (var order in Objs(Orders)) FillOrder(order, S(order, "CreatedBy"));
        foreach (var po in Objs(PurchaseOrders)) FillPurchaseOrder(po, po["PoHdr"].AsObject(), po["PoDets"].AsArray());
        // A seeded form lists only its values: each field takes the rest of its definition from the form's template.
        foreach (var form in Objs(Forms))
        {
            var definitions = Objs(Find(FormTemplates, "TemplateId", S(form, "TemplateId"))["Data"]).SelectMany(p => Objs(p["PdfObjList"])).ToList();
            foreach (var field in Objs(form["Data"]).SelectMany(p => Objs(p["PdfObjList"])))
                foreach (var (key, value) in definitions.FirstOrDefault(d => Same(S(d, "FieldId"), S(field, "FieldId"))) ?? [])
                    field[key] ??= value?.DeepClone();
        }
    }

    // Seed shorthand: "#tag" is a fixed GUID made from the tag, "@d" today+d as a date, "@d HH:mm" that local time in UTC.
    static JsonNode Expand(JsonNode node)
    {
        switch (node)
        {
            // Assigning a node that already has a parent throws, so each child is cloned before
            // Expand returns it into its slot.
            case JsonObject o: foreach (var k in o.Select(p => p.Key).ToList()) o[k] = Expand(o[k]?.DeepClone()); return o;
            case JsonArray a: for (int i = 0; i < a.Count; i++) a[i] = Expand(a[i]?.DeepClone()); return a;
            case JsonValue v when v.TryGetValue<string>(out var s) && s.Length > 1:
                if (s[0] == '#') return Tag(s[1..]);
                if (s[0] != '@') return v;
                var parts = s[1..].Split(' ');
                var day = DateTime.Today.AddDays(int.Parse(parts[0], Inv));
                return parts.Length == 1 ? day.ToString("yyyy-MM-ddT00:00:00", Inv) : Iso(day.Add(TimeSpan.Parse(parts[1], Inv)));
            default: return node;
        }
    }

    /// <summary>
    /// The same tag always hashes to the same GUID, so seed entries can refer to each other by tag.
    /// </summary>
    public static string Tag(string tag) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(tag))).ToString();
    public static string NewId() => Guid.NewGuid().ToString();
    public static string Iso(DateTime t) => t.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", Inv);
    public static string Now => Iso(DateTime.UtcNow);

    // ---- JSON helpers ----
    public static IEnumerable<JsonObject> Objs(JsonNode n) => n is JsonArray a ? a.OfType<JsonObject>() : [];
    public static JsonArray Arr(JsonObject o, string key) => o[key] as JsonArray ?? (JsonArray)(o[key] = new JsonArray());
    public static string S(JsonNode n, string key) => n?[key] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : null;
    public static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    public static bool B(JsonNode n, string key) => n?[key] is JsonValue v && (v.TryGetValue<bool>(out var b) ? b : Same(S(n, key), "Y") || Same(S(n, key), "true"));
    public static decimal M(JsonNode n, string key) => n?[key] is JsonValue v
        ? (v.TryGetValue<decimal>(out var d) ? d : decimal.TryParse(S(n, key), NumberStyles.Float, Inv, out d) ? d : 0) : 0;
    public static DateTime? T(JsonNode n, string key) => Time(S(n, key));
    public static DateTime? Time(string s) => DateTime.TryParse(s, Inv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var t) ? t : null;
    public static JsonNode Clone(JsonNode n) => n?.DeepClone();
    public static JsonObject Find(JsonArray list, string key, string value) => Objs(list).FirstOrDefault(o => Same(S(o, key), value));
    public JsonArray Lookup(string name) => Arr(Lookups, name);

    // ---- people and tokens ----
    public JsonObject Employee(string empId) => Find(Employees, "EmpId", empId);
    public static JsonObject Public(JsonObject employee) { var e = Clone(employee).AsObject(); e.Remove("Password"); return e; }

    static byte[] SigningKey(string file)
    {
        // Only a 32-byte file is reused. If the file cannot be read or written, the key is new on
        // each start and earlier tokens fail.
        try { if (File.ReadAllBytes(file) is { Length: 32 } key) return key; } catch (IOException) { }
        var made = RandomNumberGenerator.GetBytes(32);
        try { File.WriteAllBytes(file, made); } catch (IOException) { }
        return made;
    }

    public string IssueToken(JsonObject employee, string redirectUrl)
    {
        var payload = new JsonObject { ["sub"] = S(employee, "EmpId"), ["cmp"] = S(Company, "CompanyId"), ["redirectUrl"] = redirectUrl,
            ["jti"] = NewId(), ["exp"] = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds() };
        var unsigned = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"u8.ToArray()) + "." + B64(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return unsigned + "." + B64(HMACSHA256.HashData(Secret, Encoding.ASCII.GetBytes(unsigned)));
    }

    // The signed-in employee of a bearer token, or null when the token is missing, forged, expired or logged out.
    public JsonObject Authenticate(string authorization, out string tokenId)
    {
        tokenId = null;
        var parts = authorization?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true ? authorization[7..].Trim().Split('.') : [];
        if (parts.Length != 3) return null;
        var expected = HMACSHA256.HashData(Secret, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
        byte[] signature, payloadBytes;
        try { signature = UnB64(parts[2]); payloadBytes = UnB64(parts[1]); } catch (FormatException) { return null; }
        if (!CryptographicOperations.FixedTimeEquals(expected, signature)) return null;
        var payload = JsonNode.Parse(payloadBytes);
        tokenId = S(payload, "jti");
        if ((long)payload["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds() || RevokedTokens.Contains(tokenId) || !Same(S(payload, "cmp"), S(Company, "CompanyId"))) return null;
        return Employee(S(payload, "sub"));
    }

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    /// <summary>
    /// Restores the padding that B64 strips. For example, 22 characters get "==" to make 24.
    /// </summary>
    static byte[] UnB64(string s) { s = s.Replace('-', '+').Replace('_', '/'); return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')); }

    // ---- client-bound messages: one per employee whose data changed ----
    public void Notify(string table, string type, string data, IEnumerable<string> employees)
    {
        foreach (var emp in employees.Where(e => Employee(e) != null).Distinct(StringComparer.OrdinalIgnoreCase))
            Messages.Add(new JsonObject { ["MobileCBMQueueID"] = ++lastMessageId, ["CompanyNumber"] = S(Company, "CompanyId"), ["EmployeeID"] = S(Employee(emp), "EmpId"),
                ["ChangeType"] = type, ["ChangeTable"] = table, ["ChangeData"] = data, ["ChangeTime"] = Now });
    }

    public void OrderChanged(JsonObject order, string caller, string type = "Update")
    {
        FillTotals(order);
        order["Header"]["ModifiedDate"] = Now;
        Notify("order", type, S(order["Header"], "Id"), Objs(order["Schedules"]).Select(s => S(s, "empId")).Append(caller));
    }

    public void ScheduleChanged(JsonObject schedule)
        => Notify("schedule", "Update", new JsonArray(S(schedule, "scheduleDate")).ToJsonString(), [S(schedule, "empId")]);

    // ---- orders ----
    public JsonObject Order(string id) => Objs(Orders).FirstOrDefault(o => Same(S(o["Header"], "Id"), id));
    public JsonObject Client(JsonObject order) => Find(Clients, "Id", S(order, "ClientId"));
    public JsonObject Status(string id) => Find(Lookup("OrdSts"), "Id", id);
    public bool IsOpen(JsonObject order) => !B(Status(S(order["Header"], "StatusId")), "Complete");
    public string OrderNo(JsonObject order) => S(order["Header"], "OrderNo");

    public void FillOrder(JsonObject order, string caller)
    {
        var h = order["Header"].AsObject();
        var client = Client(order);
        foreach (var key in new[] { "Details", "OrderContacts", "SystemIds", "Payments", "Signatures", "Notes", "Documents", "Schedules" }) Arr(order, key);
        foreach (var (to, from) in new[] { ("Company", "Name"), ("Address1", "Address1"), ("Address2", "Address2"), ("Address3", "Address3"), ("City", "City"), ("State", "State"), ("Zip", "Zip"), ("Phone1", "Phone") })
            h[to] ??= S(client, from) ?? "";
        h["Contact"] ??= S(Objs(order["OrderContacts"]).FirstOrDefault(c => S(c, "Fromord") == "Y"), "FullName") ?? S(client, "Contact");
        h["Status"] = S(Status(S(h, "StatusId")), "Status");
        h["WorkTypeDesc"] = S(Find(Lookup("WorkTypes"), "Code", S(h, "WorkType")), "Desc");
        h["DeptDesc"] = S(Find(Lookup("Departments"), "Code", S(h, "DeptId")), "Desc");
        h["DatetimeIn"] ??= Now;
        h["ModifiedDate"] ??= S(h, "DatetimeIn");
        foreach (var d in Objs(order["Details"])) FillDetail(d, order);
        foreach (var c in Objs(order["OrderContacts"])) FillContact(c, order);
        foreach (var n in Objs(order["Notes"])) FillNote(n, order, caller);
        foreach (var s in Objs(order["Signatures"])) FillSignature(s);
        foreach (var s in Objs(order["Schedules"])) FillSchedule(s);
        foreach (var doc in Objs(order["Documents"]).Where(d => d["Content"] != null).ToList())
        {
            var bytes = Encoding.UTF8.GetBytes(S(doc, "Content"));
            doc.Remove("Content");
            AddDocument(order, doc, S(doc, "FileName"), Find(Lookup("DocumentTypes"), "Type", S(doc, "DocType")), bytes);
        }
        FillTotals(order);
    }

    public void FillDetail(JsonObject d, JsonObject order)
    {
        var item = Find(Items, "ItemNo", S(d, "ItemNo"));
        d["Id"] ??= NewId();
        d["ItemGuid"] ??= S(item, "Id");
        d["Desc"] ??= S(item, "Desc");
        d["Type"] ??= S(item, "Type");
        if (d["Price"] == null && item != null) d["Price"] = UnitPrice(item, (double)M(d, "QtyOrd"), Client(order));
        d["Extended"] ??= Math.Round(M(d, "Price") * M(d, "QtyOrd"), 2);
    }

    // A labor status clocks the technician in on the order, or out of the labor line they left open.
    public void LogLabor(JsonObject order, string emp, DateTime at)
    {
        var open = Objs(order["Details"]).FirstOrDefault(d => S(d, "Type") == "Labor" && Same(S(d, "EmpId"), emp) && d["StopDateTime"] == null);
        if (open == null)
        {
            var line = new JsonObject { ["ItemNo"] = S(Objs(Items).First(i => S(i, "Type") == "Labor"), "ItemNo"), ["QtyOrd"] = 0, ["EmpId"] = emp, ["StartDateTime"] = Iso(at) };
            FillDetail(line, order);
            Arr(order, "Details").Add(line);
            return;
        }
        // For example, a start at 09:00 and a stop at 10:30 give 1.5 hours, used as the quantity,
        // the time and the billable duration.
        var hours = Math.Round((decimal)(at - T(open, "StartDateTime").Value).TotalHours, 2);
        (open["StopDateTime"], open["TotalTime"], open["BillableDuration"], open["QtyOrd"]) = (Iso(at), hours, hours, hours);
        open["Extended"] = Math.Round(M(open, "Price") * hours, 2);
    }

    public void FillContact(JsonObject c, JsonObject order)
    {
        c["Id"] ??= NewId();
        c["OrderNo"] = OrderNo(order);
        c["FullName"] = $"{S(c, "FstName")} {S(c, "LstName")}".Trim();
        c["ConIdStr"] ??= S(c, "Id");
    }

    public void FillNote(JsonObject n, JsonObject order, string caller)
    {
        var user = Employee(S(n, "User") ?? caller);
        n["Id"] ??= NewId();
        n["DocLink"] = OrderNo(order);
        n["DateAdded"] ??= Now;
        n["User"] = S(user, "EmpId");
        n["UserFirstName"] = S(user, "First");
        n["UserLastName"] = S(user, "Last");
        var types = Lookup(S(order["Header"], "Type") == "QUO" ? "QuoteNoteTypes" : "OrderNoteTypes");
        n["TypeDesc"] = S(Find(types, "Code", S(n, "Type")), "Desc") ?? S(n, "TypeDesc");
    }

    public void FillSignature(JsonObject s)
    {
        var date = T(s, "Date") ?? DateTime.UtcNow;
        s["Date"] = Iso(date);
        s["Time"] = date.ToLocalTime().ToString("HH:mm", Inv);
        s["SigDesc"] ??= S(Find(Lookup("SignatureTypes"), "SigType", S(s, "SigType")), "SigDesc");
    }

    public static void FillSchedule(JsonObject s)
    {
        var start = T(s, "StartTime") ?? DateTime.UtcNow;
        s["Id"] ??= NewId();
        s["StartTime"] = Iso(start);
        s["scheduleDate"] = start.ToLocalTime().Date.ToString("yyyy-MM-ddT00:00:00", Inv);
    }

    public void AddDocument(JsonObject order, JsonObject doc, string fileName, JsonNode docType, byte[] bytes)
    {
        var path = $"orders/{OrderNo(order)}/{S(docType, "SubFolder") ?? "Docs"}/{fileName}";
        Files[path] = bytes;
        doc["FileName"] = fileName;
        doc["FilePath"] = path;
        doc["DocType"] = Clone(docType);
        doc["FileCreated"] ??= Now;
        doc["LastModified"] = S(doc, "FileCreated");
        doc["Extension"] = Path.GetExtension(fileName);
        doc["FileSize"] = bytes.Length;
        Arr(doc, "Sublinks");
    }

    public void FillTotals(JsonObject order)
    {
        var h = order["Header"];
        var subTotal = Objs(order["Details"]).Sum(d => M(d, "Extended"));
        h["SubTotal"] = subTotal;
        h["Amount"] = subTotal;
        h["Tax"] = Tax(order);
        h["Freight"] ??= 0;
    }

    // Tax of the taxable lines, each at its own rates or else at the order's rates.
    public decimal Tax(JsonObject order)
    {
        var h = order["Header"];
        decimal tax = 0;
        foreach (var d in Objs(order["Details"]))
        {
            var taxable = d["Taxable"] != null ? B(d, "Taxable") : B(h, "Taxable");
            var source = d["TaxCodePercent"] != null ? d : h;
            // The four rates are summed. For example, 6 + 2 = 8% on an extended 50.00 gives 4.00.
            var rate = new[] { "TaxCodePercent", "TaxCode2Percent", "TaxCode3Percent", "TaxCode4Percent" }.Sum(k => M(source, k));
            if (taxable) tax += M(d, "Extended") * rate / 100;
        }
        return Math.Round(tax, 2);
    }

    // Unit price from the price book: quantity breaks, the client's parts discount, agreement flat rates,
    // and templates priced from their components unless they carry their own price.
    public decimal UnitPrice(JsonObject item, double quantity, JsonObject client)
    {
        var type = S(item, "Type");
        if (type == "Template" && S(item, "PriceOp") == "0")
            return Math.Round(Objs(item["ChildItems"]).Sum(c => M(c, "Qty") * UnitPrice(Find(Items, "ItemNo", S(c, "CItemNo")) ?? item, (double)M(c, "Qty"), client)), 2);
        if (type == "Flat Rate")
            return M(item, string.IsNullOrEmpty(S(client, "ContractInfo")) ? "FrlPrcsa" : "FrlPrcsaa");
        // This is the lowest retail among breaks whose quantity is at or below the ordered
        // quantity, or the item's Retail when there is none.
        var price = Objs(item["Breaks"]).Where(b => (double)M(b, "Qty") <= quantity).Select(b => M(b, "Retail")).DefaultIfEmpty(M(item, "Retail")).Min();
        if (type is "Stock Item" or "Non-stock") price *= 1 - M(client, "Discount") / 100;
        return Math.Round(price, 2);
    }

    // ---- projections in the shapes the app reads ----
    public JsonObject ClientOut(JsonObject client) => client == null ? null : new JsonObject
    {
        ["Id"] = S(client, "Id"), ["Rowguid"] = S(client, "Id"), ["AcctNo"] = S(client, "AcctNo"), ["Name"] = S(client, "Name"),
        ["Sphndl"] = S(client, "Sphndl"), ["ContractInfo"] = S(client, "ContractInfo"),
    };

    public static JsonObject AddressOf(JsonNode n) => new()
    {
        ["Address1"] = S(n, "Address1"), ["Address2"] = S(n, "Address2"), ["Address3"] = S(n, "Address3"),
        ["City"] = S(n, "City"), ["State"] = S(n, "State"), ["Zip"] = S(n, "Zip"),
    };

    // A worklist entry (WorkOrder): the header flattened, with the schedules and the client.
    public JsonObject OrderSummary(JsonObject order)
    {
        var h = order["Header"];
        var client = Client(order);
        var main = Objs(order["OrderContacts"]).FirstOrDefault(c => S(c, "Fromord") == "Y");
        var summary = new JsonObject
        {
            ["Id"] = S(h, "Id"), ["OrderNo"] = S(h, "OrderNo"), ["Type"] = S(h, "Type"), ["IsQuote"] = S(h, "Type") == "QUO",
            ["Company"] = S(h, "Company"), ["CompanyName"] = S(h, "Company"), ["Address"] = AddressOf(h),
            ["PhoneNumber"] = S(h, "Phone1"), ["MainPhoneNumber"] = S(main, "Phone1") ?? S(h, "Phone1"),
            ["Contact"] = S(h, "Contact"), ["ContactName"] = S(h, "Contact"), ["WorkTypeId"] = S(h, "WorkType"),
            ["SpecialNote"] = S(order, "SpecialNote"), ["ContractInfo"] = S(client, "ContractInfo"),
            ["CreatedDate"] = S(h, "DatetimeIn"), ["JobId"] = S(h["Job"], "Id"), ["JobNumber"] = S(h["Job"], "JobId"),
            ["Schedules"] = Clone(order["Schedules"]), ["Client"] = new JsonArray(ClientOut(client)),
        };
        foreach (var key in new[] { "Status", "StatusId", "WorkTypeDesc", "DeptId", "DeptDesc", "Request", "Tax", "Freight", "SubTotal", "TaxCodePercent",
                     "TaxCode2Percent", "TaxCode3Percent", "TaxCode4Percent", "Taxable", "TermsId", "RefOrder", "ModifiedDate" })
            summary[key] = Clone(h[key]);
        return summary;
    }

    // A full order (WorkOrderDetail).
    public JsonObject OrderDetail(JsonObject order)
    {
        var id = S(order["Header"], "Id");
        var signatures = (JsonArray)Clone(order["Signatures"]);
        foreach (var s in Objs(signatures)) s.Remove("SignData");
        return new JsonObject
        {
            ["Header"] = Clone(order["Header"]), ["Details"] = Clone(order["Details"]), ["OrderContacts"] = Clone(order["OrderContacts"]),
            ["Systems"] = new JsonArray(order["SystemIds"].AsArray().Select(s => Clone(Find(Systems, "Id", (string)s))).Where(s => s != null).ToArray()),
            ["Payments"] = Clone(order["Payments"]), ["Signatures"] = signatures, ["Notes"] = Clone(order["Notes"]),
            ["Client"] = new JsonArray(ClientOut(Client(order))), ["Documents"] = Clone(order["Documents"]), ["Schedules"] = Clone(order["Schedules"]),
            ["OrderForms"] = new JsonArray(Objs(Forms).Where(f => Same(FormOrderId(f), id)).Select(FormSummary).ToArray()),
        };
    }

    public JsonObject Appointment(JsonObject a)
    {
        var schedule = Clone(a["Schedule"]).AsObject();
        FillSchedule(schedule);
        var start = T(schedule, "StartTime").Value;
        return new JsonObject
        {
            ["Id"] = S(a, "Id"), ["Status"] = S(a, "Status"), ["Note"] = S(a, "Note"), ["ActivityCode"] = S(a, "ActivityCode"),
            ["ActivityDesc"] = S(Find(Lookup("AppTypes"), "Code", S(a, "ActivityCode")), "Desc"),
            ["Contact"] = S(a, "Contact"), ["Phone"] = S(a, "Phone"), ["Address"] = AddressOf(Find(Clients, "Id", S(a, "ClientId"))),
            ["StartTime"] = Iso(start), ["EndTime"] = Iso(start.AddHours((double)M(schedule, "Duration"))),
            ["Schedule"] = schedule, ["Attendees"] = Clone(a["Attendees"]),
        };
    }

    public static IEnumerable<string> AppointmentPeople(JsonObject a) => Arr(a, "Attendees").Select(x => (string)x).Append(S(a["Schedule"], "empId"));

    // A form names its order in whichever of its five external-entity pairs has the type "order".
    public static string FormOrderId(JsonObject f)
        => Enumerable.Range(1, 5).Where(i => S(f, $"ExternalEntityType{i}") == "order").Select(i => S(f, $"ExternalEntityId{i}")).FirstOrDefault();

    public static JsonObject FormSummary(JsonObject f)
    {
        var o = new JsonObject { ["id"] = Clone(f["FormId"]) };
        foreach (var key in new[] { "MobileGuid", "FormName", "Status", "CreatedBy", "ModifiedBy", "TemplateName", "TemplateCategory", "CreatedDate", "ModifiedDate",
                     "ExternalEntityType1", "ExternalEntityId1", "ExternalEntityType2", "ExternalEntityId2", "ExternalEntityType3", "ExternalEntityId3",
                     "ExternalEntityType4", "ExternalEntityId4", "ExternalEntityType5", "ExternalEntityId5" })
            o[key] = Clone(f[key]);
        // The order's form list names the status (the form itself carries its number).
        o["Status"] = new[] { "Draft", "InProgress", "OutForSignature", "Signed", "Complete", "Canceled", "Declined" }.ElementAtOrDefault((int)M(f, "Status")) ?? "Draft";
        return o;
    }

    // ---- purchase orders ----
    public void FillPurchaseOrder(JsonObject po, JsonObject h, JsonArray lines)
    {
        var vendor = Find(Lookup("Vendors"), "VendorId", S(h, "VendorId"));
        h["Id"] ??= NewId();
        h["PoId"] = S(h, "PoNo");
        foreach (var (to, from) in new[] { ("Company", "Name"), ("Address1", "Address1"), ("City", "City"), ("State", "State"), ("Zip", "Zip"), ("Phone1", "Phone") })
            h[to] = S(vendor, from);
        int seq = 0;
        foreach (var line in Objs(lines))
        {
            var item = Find(Items, "ItemNo", S(line, "ItemNo")) ?? Find(Items, "Id", S(line, "ItemGuid"));
            var vendorPrice = Objs(item?["VendPrcs"]).FirstOrDefault(p => Same(S(p, "VendorId"), S(h, "VendorId")));
            var order = Order(S(line, "OrderId"));
            line["Id"] ??= NewId();
            line["ItemNo"] = S(item, "ItemNo"); line["ItemGuid"] = S(item, "Id"); line["Desc"] = S(item, "Desc"); line["Type"] = S(item, "Type");
            line["VitemNo"] = S(vendorPrice, "VitemNo");
            if (M(line, "Cost") == 0) line["Cost"] = vendorPrice != null ? M(vendorPrice, "Cost") : M(item, "Cost");
            line["Extended"] = Math.Round(M(line, "Cost") * M(line, "QtyOrd"), 2);
            line["WhId"] = S(h, "ShiptoWh"); line["Uom"] ??= "EA"; line["SeqNo"] = (++seq).ToString(Inv); line["PoId"] = S(h, "PoNo");
            line["DateChng"] ??= Now;
            line["OrderNo"] = order == null ? null : OrderNo(order);
            line["ScheduleDate"] = S(Objs(order?["Schedules"]).FirstOrDefault(), "StartTime");
            var detail = Find(order?["Details"] as JsonArray ?? [], "Id", S(line, "OrderDetId"));
            if (detail != null) { detail["PoNo"] = S(h, "PoNo"); detail["PoHdrGuid"] = S(h, "Id"); }
        }
        var total = Objs(lines).Sum(l => M(l, "Extended"));
        h["SubTotal"] = total; h["Amount"] = total;
        h["Tax"] ??= 0; h["Freight"] ??= 0;
        // Only a detached header or line list is attached here, because a node that already has a
        // parent cannot be attached again.
        if (h.Parent == null) po["PoHdr"] = h;
        if (lines.Parent == null) po["PoDets"] = lines;
    }

    public IEnumerable<string> PurchaseOrderPeople(JsonObject po)
        => Objs(po["PoDets"]).SelectMany(l => Objs(Order(S(l, "OrderId"))?["Schedules"])).Select(s => S(s, "empId")).Append(S(po["PoHdr"], "EnteredBy"));
}
