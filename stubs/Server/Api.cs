// Stand-in backend: the main API, client-bound messages and the tenant API for schedules, orders, appointments, items,
// notes, systems, signatures, documents, service history and lookups.
using System.Globalization;
using System.Text.Json.Nodes;
using static Veltenex.StubServer.Store;

namespace Veltenex.StubServer;

public sealed partial class Api
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public void MapAll()
    {
        MapMain();
        MapMessages();
        MapOrders();
        MapOrderParts();
        MapPayments();
        MapForms();
        MapPurchaseOrders();
        MapCheckScanning();
    }

    JsonObject OrderOf(string id) => store.Order(id) ?? throw new Fail(404, "No such order");

    static (DateTime Start, DateTime End) Range(Call c) => (Time(c["startDate"]) ?? throw new Fail(400, "startDate"), Time(c["endDate"]) ?? throw new Fail(400, "endDate"));

    static bool In((DateTime Start, DateTime End) range, DateTime? t) => t >= range.Start && t <= range.End;

    // ---- main API: login, token check, logout, support log ----
    void MapMain()
    {
        Map("POST", "account/login", c =>
        {
            var employee = store.Employee(S(c.Body, "empId"));
            if (!Same(S(c.Body, "companyId")?.Trim(), S(store.Company, "CompanyId")) || S(employee, "Password") is not { } password || password != S(c.Body, "data"))
                throw new Fail(401, "Unknown company, user or password");
            return new JsonObject
            {
                ["meta"] = new JsonObject { ["code"] = 200, ["message"] = c.Base },
                ["data"] = new JsonObject { ["jwt"] = store.IssueToken(employee, c.Base), ["redirectUrl"] = c.Base },
            };
        }, Auth.None, wrap: false);
        Map("GET", "account/validate/jwt", c => new JsonObject { ["valid"] = true, ["empId"] = c.Emp });
        Map("PUT", "account/logout/clearSession", c =>
        {
            if (c.User != null) store.RevokedTokens.Add(c.TokenId);
            return null;
        }, Auth.Optional);
        Map("POST", "support/log", c =>
        {
            var bytes = c.Body["FileBytes"] is JsonArray numbers ? numbers.Select(n => (byte)n).ToArray() : Convert.FromBase64String(S(c.Body, "FileBytes") ?? throw new Fail(400, "FileBytes"));
            store.SupportLogs.Add(new JsonObject { ["EmpId"] = c.Emp, ["FileName"] = $"{S(c.Body, "FileName")}.{S(c.Body, "Extension")}", ["Size"] = bytes.Length, ["Received"] = Now });
            return null;
        });
    }

    // ---- client-bound messages ----
    void MapMessages()
    {
        Map("GET", "cbmapi/ClientBoundMessage/GetClientBoundMessage", c =>
        {
            CheckSelf(c);
            var last = long.TryParse(c["lastMessageID"], out var id) ? id : 0;
            return store.Messages.FirstOrDefault(m => Same(S(m, "EmployeeID"), c.Emp) && (long)m["MobileCBMQueueID"] > last);
        });
        Map("POST", "cbmapi/ClientBoundMessage/DeleteCBMbyEmpID", c =>
        {
            CheckSelf(c);
            return store.Messages.RemoveAll(m => Same(S(m, "EmployeeID"), c.Emp)) >= 0;
        });
        Map("POST", "cbmapi/Registration/RegisterUser", c =>
        {
            if (!Same(S(c.Body, "Username"), c.Emp)) throw new Fail(403, "Another user");
            store.PushTokens[c.Emp] = S(c.Body, "PushToken");
            return null;
        });
    }

    void CheckSelf(Call c)
    {
        if (!Same(c["empID"], c.Emp) || !Same(c["companyNumber"], S(store.Company, "CompanyId"))) throw new Fail(403, "Messages of another user");
    }

    // ---- work list, orders and appointments ----
    void MapOrders()
    {
        Map("GET", "mobile/schedules/v2/worklist", c =>
        {
            var range = Range(c);
            var mine = Objs(store.Orders).Where(o => Objs(o["Schedules"]).Any(s => Same(S(s, "empId"), c.Emp) && In(range, T(s, "StartTime"))));
            var unscheduled = Objs(store.Orders).Where(o => Arr(o, "Schedules").Count == 0 && Same(S(o, "CreatedBy"), c.Emp) && store.IsOpen(o));
            var appointments = Objs(store.Appointments).Where(a => AppointmentPeople(a).Any(p => Same(p, c.Emp)) && In(range, T(a["Schedule"], "StartTime")));
            return new JsonObject
            {
                ["orders"] = new JsonArray(mine.Select(store.OrderSummary).ToArray()),
                ["appointments"] = new JsonArray(appointments.Select(store.Appointment).ToArray()),
                ["unscheduledOrders"] = new JsonArray(unscheduled.Select(store.OrderSummary).ToArray()),
            };
        });
        Map("POST", "mobile/orders", c => new JsonArray(Ids(c).Select(store.Order).Where(o => o != null).Select(store.OrderDetail).ToArray()));
        Map("PUT", "mobile/orders", c =>
        {
            var detail = c.Body.AsObject();
            var h = detail["Header"].AsObject();
            if (store.Order(S(h, "Id")) != null) return null;
            var isQuote = S(h, "Type") == "QUO";
            var sameType = Objs(store.Orders).Where(o => (S(o["Header"], "Type") == "QUO") == isQuote);
            h["OrderNo"] = (sameType.Select(o => int.TryParse(store.OrderNo(o), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString(Inv);
            if (Find(store.Lookup("Departments"), "Id", S(h, "DeptId")) is { } department) h["DeptId"] = S(department, "Code");
            if (store.Status(S(h, "StatusId")) == null) h["StatusId"] = S(Objs(store.Lookup("OrdSts")).First(st => (S(st, "Type") == "QUO") == isQuote), "Id");
            var reference = Objs(store.Orders).FirstOrDefault(o => Same(store.OrderNo(o), S(h, "RefOrder")));
            var order = new JsonObject
            {
                ["Header"] = h.DeepClone(), ["CreatedBy"] = c.Emp,
                ["ClientId"] = S(Objs(detail["Client"]).FirstOrDefault(), "Id") ?? S(reference, "ClientId"),
                ["SystemIds"] = new JsonArray(Objs(detail["Systems"]).Select(s => (JsonNode)S(s, "Id")).ToArray()),
            };
            foreach (var key in new[] { "Details", "OrderContacts", "Payments", "Signatures", "Notes", "Schedules" }) order[key] = Clone(detail[key]) ?? new JsonArray();
            store.Orders.Add(order);
            store.FillOrder(order, c.Emp);
            foreach (var s in Objs(order["Schedules"])) store.ScheduleChanged(s);
            store.OrderChanged(order, c.Emp, "Insert");
            return null;
        });
        Map("POST", "mobile/orders/status", c =>
        {
            var order = OrderOf(S(c.Body, "Id"));
            var status = store.Status(S(c.Body, "StatusId")) ?? throw new Fail(400, "Unknown status");
            if (S(status, "Type") != S(order["Header"], "Type")) throw new Fail(400, "Status of the other order type");
            order["Header"]["StatusId"] = S(status, "Id");
            order["Header"]["Status"] = S(status, "Status");
            Arr(order, "StatusLog").Add(new JsonObject { ["StatusId"] = S(status, "Id"), ["EmpId"] = c.Emp, ["At"] = S(c.Body, "StatusDateTime"),
                ["Lat"] = S(c.Body, "Lat"), ["Long"] = S(c.Body, "Long"), ["GeoAcc"] = S(c.Body, "GeoAcc") });
            if (B(status, "Labor")) store.LogLabor(order, c.Emp, T(c.Body, "StatusDateTime") ?? DateTime.UtcNow);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("PUT", "mobile/orders/header/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var h = order["Header"];
            foreach (var key in new[] { "Address1", "Address2", "Address3", "City", "State", "Zip" })
                if (c.Body[key] != null) h[key] = S(c.Body, key);
            if ((S(c.Body, "WorkTypeId") ?? S(c.Body, "WorkType")) is { } code)
            {
                var workType = Objs(store.Lookup("WorkTypes")).FirstOrDefault(w => Same(S(w, "Code"), code) || Same(S(w, "Id"), code)) ?? throw new Fail(400, "Unknown work type");
                h["WorkType"] = S(workType, "Code");
                h["WorkTypeDesc"] = S(workType, "Desc");
            }
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("PUT", "mobile/orders/contact/{contactId}", c =>
        {
            var contact = c.Body.AsObject();
            contact["Id"] = c["contactId"];
            var order = Objs(store.Orders).FirstOrDefault(o => Find(Arr(o, "OrderContacts"), "Id", c["contactId"]) != null)
                ?? Objs(store.Orders).FirstOrDefault(o => Same(store.OrderNo(o), S(contact, "OrderNo"))) ?? throw new Fail(404, "No such order");
            store.FillContact(contact, order);
            Upsert(Arr(order, "OrderContacts"), contact);
            if (S(contact, "Fromord") == "Y")
            {
                foreach (var other in Objs(order["OrderContacts"]).Where(o => o != contact)) other["Fromord"] = "N";
                order["Header"]["Contact"] = S(contact, "FullName");
            }
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("POST", "mobile/orders/email-receipt", c =>
        {
            var order = OrderOf(S(c.Body, "orderId"));
            var to = Arr(c.Body.AsObject(), "receivers").Select(r => (string)r).ToArray();
            if (to.Length == 0 || to.Any(r => r == null || !r.Contains('@'))) throw new Fail(400, "Receivers");
            var h = order["Header"];
            var total = M(h, "SubTotal") + M(h, "Tax") + M(h, "Freight");
            var paid = Objs(order["Payments"]).Sum(p => M(p, "Amount"));
            Mail(c, to, $"Receipt for order {store.OrderNo(order)}", $"{S(h, "Company")}: total {total:0.00}, paid {paid:0.00}, balance {total - paid:0.00}");
            return null;
        });
        Map("POST", "mobile/schedule", c =>
        {
            var order = OrderOf(S(c.Body, "WoId"));
            if (store.Employee(S(c.Body, "EmployeeId")) == null) throw new Fail(400, "Unknown employee");
            var schedule = new JsonObject
            {
                ["Id"] = S(c.Body, "Id") ?? NewId(), ["StartTime"] = S(c.Body, "StTime"), ["empId"] = S(c.Body, "EmployeeId"),
                ["Duration"] = double.Parse(S(c.Body, "Dur") ?? "1", Inv),
            };
            FillSchedule(schedule);
            Upsert(Arr(order, "Schedules"), schedule);
            store.ScheduleChanged(schedule);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/unschedule/{scheduleId}", c =>
        {
            var order = Objs(store.Orders).FirstOrDefault(o => Find(Arr(o, "Schedules"), "Id", c["scheduleId"]) != null) ?? throw new Fail(404, "No such schedule");
            var schedule = Find(Arr(order, "Schedules"), "Id", c["scheduleId"]);
            Arr(order, "Schedules").Remove(schedule);
            store.ScheduleChanged(schedule);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("POST", "mobile/appointments", c => new JsonArray(Ids(c).Select(id => Find(store.Appointments, "Id", id)).Where(a => a != null).Select(store.Appointment).ToArray()));
        Map("PUT", "mobile/appointments", c =>
        {
            var appointment = Find(store.Appointments, "Id", S(c.Body, "Id")) ?? throw new Fail(404, "No such appointment");
            if (S(c.Body, "Status") is { } status)
                appointment["Status"] = S(Find(store.Lookup("ApptOrdSts"), "Status", status), "Status") ?? throw new Fail(400, "Unknown status");
            if (S(c.Body, "ActivityCode") is { } code)
                appointment["ActivityCode"] = S(Find(store.Lookup("AppTypes"), "Code", code), "Code") ?? throw new Fail(400, "Unknown type");
            foreach (var key in new[] { "Note", "Contact", "Phone" })
                if (c.Body[key] != null) appointment[key] = S(c.Body, key);
            store.Notify("appointment", "Update", S(appointment, "Id"), AppointmentPeople(appointment).Append(c.Emp));
            return null;
        });
        Map("POST", "mobile/history/{clientId}", c =>
        {
            var f = c.Body ?? new JsonObject();
            var current = store.Order(S(f, "OrderId"));
            var records = Objs(store.Orders).Where(o => Same(S(o, "ClientId"), c["clientId"]) && o != current).Where(o =>
            {
                var h = o["Header"];
                var date = T(h, "DatetimeIn");
                return Matches(S(f, "DeptId"), S(h, "DeptId"), "Departments") && Matches(S(f, "WorkTypeId"), S(h, "WorkType"), "WorkTypes")
                    && (string.IsNullOrEmpty(S(f, "StatusId")) || Same(S(f, "StatusId"), S(h, "StatusId")) || Same(S(f, "StatusId"), S(h, "Status")))
                    && (T(f, "FromDate") is not { } from || date >= from) && (T(f, "ToDate") is not { } to || date <= to.AddDays(1))
                    && (string.IsNullOrEmpty(S(f, "DocType")) || Same(S(f, "DocType"), S(h, "Type")))
                    && (M(f, "SameContract") == 0 || Same(S(h["Job"], "Id"), S(current?["Header"]["Job"], "Id")))
                    && (M(f, "SameSystems") == 0 || Arr(o, "SystemIds").Any(s => current != null && Arr(current, "SystemIds").Any(x => Same((string)x, (string)s))))
                    && (M(f, "SameEmployee") == 0 || Objs(o["Schedules"]).Any(s => Same(S(s, "empId"), c.Emp)));
            });
            records = S(f, "SortOrder") == "ASC" ? records.OrderBy(o => T(o["Header"], "DatetimeIn")) : records.OrderByDescending(o => T(o["Header"], "DatetimeIn"));
            var all = records.ToList();
            var index = (int)M(f, "Index");
            var size = M(f, "RowsOnPage") > 0 ? (int)M(f, "RowsOnPage") : 10;
            return new JsonObject
            {
                ["orderServiceHistory"] = new JsonArray(all.Skip(index).Take(size).Select(HistoryRecord).ToArray()),
                ["index"] = index, ["totalCount"] = all.Count,
            };
        });
        Map("GET", "Type/Mobile/Lookups", c =>
        {
            var all = store.Lookups.DeepClone().AsObject();
            all["Employees"] = new JsonArray(Objs(store.Employees).Select(Public).ToArray());
            return all;
        });
        Map("GET", "employees", c => new JsonArray(Objs(store.Employees).Select(Public).ToArray()));
    }

    bool Matches(string wanted, string code, string lookup)
        => string.IsNullOrEmpty(wanted) || Same(wanted, code) || Same(wanted, S(Find(store.Lookup(lookup), "Code", code), "Id"));

    JsonNode HistoryRecord(JsonObject order)
    {
        var h = order["Header"];
        return new JsonObject
        {
            ["OrderId"] = S(h, "Id"), ["OrderNo"] = S(h, "OrderNo"), ["OrderType"] = S(h, "Type"), ["IsQuote"] = S(h, "Type") == "QUO",
            ["OrderDate"] = S(h, "DatetimeIn"), ["LastScheduledDate"] = Objs(order["Schedules"]).Select(s => S(s, "StartTime")).Max(),
            ["OrderStatus"] = S(h, "Status"), ["OrderStatusId"] = S(h, "StatusId"), ["OrderRequest"] = S(h, "Request"),
            ["DeptId"] = S(Find(store.Lookup("Departments"), "Code", S(h, "DeptId")), "Id"), ["DeptDesc"] = S(h, "DeptDesc"),
            ["WorkTypeId"] = S(Find(store.Lookup("WorkTypes"), "Code", S(h, "WorkType")), "Id"), ["WorkTypeDesc"] = S(h, "WorkTypeDesc"),
            ["JobId"] = S(h["Job"], "Id"), ["JobDesc"] = S(h["Job"], "JobId"),
        };
    }

    static IEnumerable<string> Ids(Call c) => (c.Body as JsonArray ?? throw new Fail(400, "Expected a list of ids")).Select(n => (string)n);

    static void Upsert(JsonArray list, JsonObject item)
    {
        var existing = Find(list, "Id", S(item, "Id"));
        if (existing != null) list[list.IndexOf(existing)] = item.Parent == null ? item : item.DeepClone();
        else list.Add(item.Parent == null ? item : item.DeepClone());
    }

    // A mail is kept in the outbox and written to the server's log (there is no mail server here).
    void Mail(Call c, IEnumerable<string> to, string subject, string body)
    {
        store.Outbox.Add(new JsonObject { ["From"] = c.Emp, ["To"] = new JsonArray(to.Select(t => (JsonNode)t).ToArray()), ["Subject"] = subject, ["Body"] = body, ["Sent"] = Now });
        Console.WriteLine($"mail from {c.Emp} to {string.Join(", ", to)}: {subject} | {body}");
    }

    // ---- order parts: items, notes, systems, signatures, documents ----
    void MapOrderParts()
    {
        Map("POST", "mobile/items", c =>
        {
            var text = S(c.Body, "searchStr") ?? "";
            var byNumber = Same(S(c.Body, "searchField"), "itemNo");
            var found = Objs(store.Items).Where(i => (byNumber ? S(i, "ItemNo") : S(i, "Desc")).Contains(text, StringComparison.OrdinalIgnoreCase)
                && Filter(c, "primaryCategory", i, "PriCat") && Filter(c, "subCategory", i, "SubCat") && Filter(c, "manufacturer", i, "Manufact") && Filter(c, "itemType", i, "Type"));
            return new JsonArray(found.Select(i =>
            {
                var item = i.DeepClone().AsObject();
                item["ChildItems"] ??= new JsonArray();
                foreach (var child in Objs(item["ChildItems"])) child["CItem"] = Clone(Find(store.Items, "ItemNo", S(child, "CItemNo")));
                return (JsonNode)item;
            }).ToArray());
        });
        Map("POST", "Pricebook/ItemPriceCalculation", c =>
        {
            var item = Find(store.Items, "ItemNo", S(c.Body, "itemNo")) ?? throw new Fail(404, "No such item");
            var order = store.Order(S(c.Body, "orderId"));
            return store.UnitPrice(item, (double)M(c.Body, "quantity"), order == null ? null : store.Client(order));
        });
        Map("POST", "mobile/inventory", c =>
        {
            var itemNo = S(c.Body, "itemNo");
            return new JsonArray(Objs(store.Inventory).Where(r => Same(S(r, "ItemNo"), itemNo)).Select(r =>
            {
                var used = Objs(store.Orders).Where(store.IsOpen).SelectMany(o => Objs(o["Details"]))
                    .Where(d => Same(S(d, "ItemNo"), itemNo) && Same(S(d, "WhId"), S(r, "WhId"))).Sum(d => M(d, "QtyOrd"));
                return (JsonNode)new JsonObject
                {
                    ["id"] = $"{itemNo}@{S(r, "WhId")}", ["itemNo"] = itemNo, ["whId"] = S(r, "WhId"),
                    ["qtyOnhand"] = M(r, "QtyOnhand"), ["qtyAvailable"] = M(r, "QtyOnhand") - used,
                };
            }).ToArray());
        });
        Map("PUT", "mobile/orders/detail/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            foreach (var detail in (c.Body as JsonArray ?? throw new Fail(400, "Expected lines")).OfType<JsonObject>().ToList())
            {
                store.FillDetail(detail, order);
                Upsert(Arr(order, "Details"), detail);
            }
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/orders/detail/{detailId}", c =>
        {
            var (order, detail) = Part("Details", c["detailId"]);
            Arr(order, "Details").Remove(detail);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("PUT", "mobile/notes/order/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var note = c.Body.AsObject();
            if (string.IsNullOrWhiteSpace(S(note, "Notes"))) throw new Fail(400, "Empty note");
            store.FillNote(note, order, c.Emp);
            Upsert(Arr(order, "Notes"), note);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/notes/order/{noteId}", c =>
        {
            var (order, note) = Part("Notes", c["noteId"]);
            Arr(order, "Notes").Remove(note);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("PUT", "mobile/orders/system/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var id = S(c.Body, "Id") ?? NewId();
            var system = Find(store.Systems, "Id", id);
            if (system == null) store.Systems.Add(system = new JsonObject { ["Id"] = id, ["ClientId"] = S(order, "ClientId") });
            foreach (var (key, value) in c.Body.AsObject().Where(p => p.Key != "Id" && p.Value != null))
                if (!(Same(key, "PurDate") && S(c.Body, key).StartsWith("0001-01-01"))) system[key] = value.DeepClone();
            if (c.Body["Type"] != null) system["TypeDesc"] = S(Find(store.Lookup("EqTypes"), "Type", S(system, "Type")), "Desc") ?? S(system, "TypeDesc");
            Attach(order, id);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("POST", "mobile/orders/system/{orderId}/{systemId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var system = Find(store.Systems, "Id", c["systemId"]) ?? throw new Fail(404, "No such system");
            if (!Same(S(system, "ClientId"), S(order, "ClientId"))) throw new Fail(400, "System of another client");
            Attach(order, c["systemId"]);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/orders/system/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var ids = Arr(order, "SystemIds");
            ids.Remove(ids.FirstOrDefault(s => Same((string)s, S(c.Body, "systemId"))) ?? throw new Fail(404, "System not on the order"));
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("GET", "mobile/system/customer/{clientId}", c => new JsonArray(Objs(store.Systems).Where(s => Same(S(s, "ClientId"), c["clientId"])).Select(s => s.DeepClone()).ToArray()));
        Map("PUT", "mobile/orders/signature/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            var signature = c.Body.AsObject();
            if (string.IsNullOrWhiteSpace(S(signature, "SignData"))) throw new Fail(400, "Empty signature");
            store.FillSignature(signature);
            Upsert(Arr(order, "Signatures"), signature);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("GET", "mobile/orders/signature/{signatureId}", c => new Raw(Media.SignaturePng(S(Part("Signatures", c["signatureId"]).Item, "SignData")), "image/png"));
        Map("POST", "mobile/orders/document", c =>
        {
            var order = OrderOf(S(c.Body, "Id"));
            var path = S(c.Body, "FilePath") ?? S(Find(Arr(order, "Documents"), "FileName", S(c.Body, "FileName")), "FilePath");
            return new Raw(path != null && store.Files.TryGetValue(path, out var bytes) ? bytes : throw new Fail(404, "No such document"), Media.Type(path));
        });
        Map("PUT", "documents/order", c =>
        {
            var order = OrderOf(c.Form.GetValueOrDefault("id"));
            var name = c.Form.GetValueOrDefault("fileName") ?? c.FileName ?? throw new Fail(400, "File name");
            var type = Find(store.Lookup("DocumentTypes"), "Type", c.Form.GetValueOrDefault("docType.type")) ?? new JsonObject
            {
                ["Type"] = c.Form.GetValueOrDefault("docType.type"), ["DocDesc"] = c.Form.GetValueOrDefault("docType.docDesc"),
                ["FileNamePrefix"] = c.Form.GetValueOrDefault("docType.fileNamePrefix"), ["SubFolder"] = c.Form.GetValueOrDefault("docType.subFolder"),
            };
            var docs = Arr(order, "Documents");
            if (Find(docs, "FileName", name) is { } old) { docs.Remove(old); store.Files.Remove(S(old, "FilePath")); }
            var doc = new JsonObject();
            store.AddDocument(order, doc, name, type, c.File ?? throw new Fail(400, "No file"));
            if (c.Form.GetValueOrDefault("sublinks") is { } links) doc["Sublinks"] = JsonNode.Parse(links, NodeOptions);
            docs.Add(doc);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("PUT", "mobile/orders/document", c =>
        {
            var order = OrderOf(S(c.Body, "Id"));
            var doc = Find(Arr(order, "Documents"), "FileName", S(c.Body, "FileName")) ?? throw new Fail(404, "No such document");
            var type = c.Body["NewDocType"] is JsonObject t ? Find(store.Lookup("DocumentTypes"), "Id", S(t, "Id")) ?? t : doc["DocType"];
            var name = S(c.Body, "NewFileName") ?? S(doc, "FileName");
            var bytes = store.Files[S(doc, "FilePath")];
            store.Files.Remove(S(doc, "FilePath"));
            var created = S(doc, "FileCreated");
            var links = c.Body["Sublinks"] is JsonArray l ? new JsonArray(Objs(l).Where(x => x["Sublink"] != null).Select(x => x.DeepClone()).ToArray()) : Clone(doc["Sublinks"]);
            store.AddDocument(order, doc, name, type.DeepClone(), bytes);
            doc["Sublinks"] = links;
            doc["FileCreated"] = created;
            doc["LastModified"] = Now;
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/orders/document", c =>
        {
            var order = OrderOf(S(c.Body, "Id"));
            var doc = Find(Arr(order, "Documents"), "FileName", S(c.Body, "FileName")) ?? throw new Fail(404, "No such document");
            Arr(order, "Documents").Remove(doc);
            store.Files.Remove(S(doc, "FilePath"));
            store.OrderChanged(order, c.Emp);
            return null;
        });
    }

    static bool Filter(Call c, string field, JsonObject item, string key) => string.IsNullOrEmpty(S(c.Body, field)) || S(c.Body, field) == S(item, key);

    (JsonObject Order, JsonObject Item) Part(string list, string id)
    {
        foreach (var order in Objs(store.Orders))
            if (Find(Arr(order, list), "Id", id) is { } item) return (order, item);
        throw new Fail(404, "Not found");
    }

    static void Attach(JsonObject order, string systemId)
    {
        var ids = Arr(order, "SystemIds");
        if (!ids.Any(s => Same((string)s, systemId))) ids.Add(systemId);
    }
}
