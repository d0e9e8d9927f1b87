// Stand-in backend: payments (with the hosted card-payment page), forms, purchase orders and the check-scanning service.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Veltenex.StubServer.Store;

namespace Veltenex.StubServer;

public sealed partial class Api
{
    readonly Dictionary<string, JsonObject> paymentPages = new(), checkSessions = new();
    readonly HashSet<string> depositedChecks = new();
    int lastCheckItem = 1000;

    // ---- payments ----
    void MapPayments()
    {
        Map("PUT", "mobile/orders/payment/{orderId}", c =>
        {
            var order = OrderOf(c["orderId"]);
            if (M(c.Body, "Amount") <= 0) throw new Fail(400, "Amount");
            var reference = S(c.Body, "Reference");
            // A card charged on the hosted page is already recorded; the app's own record of it takes over its id.
            if (!string.IsNullOrEmpty(reference) && Find(Arr(order, "Payments"), "Reference", reference) is { } charged)
                charged["Id"] = S(c.Body, "Id");
            else
                AddPayment(order, S(c.Body, "Id"), M(c.Body, "Amount"), S(c.Body, "PayType"), S(c.Body, "ChkCcNo"), reference, S(c.Body, "AddedBy") ?? c.Emp, S(c.Body, "DateAdd"), S(c.Body, "ReferenceMemo"));
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("DELETE", "mobile/orders/payment/{transactionId}", c =>
        {
            var (order, payment) = Part("Payments", c["transactionId"]);
            Arr(order, "Payments").Remove(payment);
            store.OrderChanged(order, c.Emp);
            return null;
        });
        Map("POST", "orders/get-tax", c => store.Tax(OrderOf((string)c.Body)));
        Map("GET", "mobile/clientcc/{clientId}", c => Arr(Find(store.Clients, "Id", c["clientId"]) ?? throw new Fail(404, "No such client"), "Cards"));
        Map("POST", "payments/workwavepayments/geturl", c =>
        {
            OrderOf(S(c.Body, "Id"));
            if (M(c.Body, "Amount") <= 0) throw new Fail(400, "Amount");
            var page = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
            paymentPages[page] = new JsonObject { ["Input"] = c.Body.DeepClone(), ["EmpId"] = c.Emp, ["Expires"] = Iso(DateTime.UtcNow.AddMinutes(30)) };
            return new JsonObject { ["CallBackURL"] = c.Base + "payments/hosted/callback", ["PaymentURL"] = c.Base + "payments/hosted/" + page };
        });
        Map("GET", "payments/hosted/callback", c => Html($"<p id=\"result\">Payment {WebUtility.HtmlEncode(c["TransactionStatus"])}: {WebUtility.HtmlEncode(c["Message"])}</p>"), Auth.None);
        Map("GET", "payments/hosted/{page}", c =>
        {
            var input = Page(c)["Input"];
            var order = OrderOf(S(input, "Id"));
            return Html($"<h3>Pay {M(input, "Amount"):0.00} to {E(S(store.Company, "Name"))}</h3><p>Order {E(store.OrderNo(order))}</p><form method=\"post\">" +
                $"<p>Name on card <input name=\"name\" id=\"name\" value=\"{E(S(input, "Name"))}\"></p><p>Card number <input name=\"number\" id=\"number\" inputmode=\"numeric\"></p>" +
                "<p>Expiry MM/YY <input name=\"expiry\" id=\"expiry\"></p><p>CVV <input name=\"cvv\" id=\"cvv\"></p><button type=\"submit\" id=\"pay\">Pay</button></form>");
        }, Auth.None);
        Map("POST", "payments/hosted/{page}", c =>
        {
            var session = Page(c);
            paymentPages.Remove(c["page"]);
            var input = session["Input"];
            var order = OrderOf(S(input, "Id"));
            var number = Regex.Replace(c.Form.GetValueOrDefault("number") ?? "", @"[\s-]", "");
            var expiry = Regex.Match(c.Form.GetValueOrDefault("expiry") ?? "", @"^(\d\d)/?(\d\d)$");
            var expired = !expiry.Success || int.Parse(expiry.Groups[1].Value) is < 1 or > 12
                || new DateTime(2000 + int.Parse(expiry.Groups[2].Value), int.Parse(expiry.Groups[1].Value), 1).AddMonths(1) <= DateTime.UtcNow;
            // Approval here rests only on the Luhn digit, the expiry and a 3 or 4 digit security
            // code, so every well-formed, unexpired number is approved, whereas a real card
            // processor also asks the issuer to authorize the charge and can decline on its
            // answer.
            var message = !Luhn(number) ? "Invalid card number" : expired ? "Card expired or expiry invalid"
                : !Regex.IsMatch(c.Form.GetValueOrDefault("cvv") ?? "", @"^\d{3,4}$") ? "Invalid security code" : "Approved";
            var approved = message == "Approved";
            var amount = M(input, "Amount");
            var transaction = "HT-" + Random.Shared.Next(100000, 999999);
            var paymentId = approved ? AddPayment(order, NewId(), amount, "Credit", "", transaction, S(session, "EmpId"), null) : "";
            if (approved && B(input, "SaveCard")) SaveCard(order, CardType(number), number[^4..], S(input, "Name"), B(input, "PreferredCard"));
            if (approved) store.OrderChanged(order, S(session, "EmpId"));
            var query = new Dictionary<string, string>
            {
                ["TransactionStatus"] = approved ? "Approved" : "Declined", ["Amount"] = amount.ToString("0.00", Inv), ["CardType"] = CardType(number),
                ["ApprovalNumber"] = approved ? Random.Shared.Next(100000, 999999).ToString(Inv) : "", ["MaskedCardNumber"] = number.Length >= 4 ? new string('*', number.Length - 4) + number[^4..] : "",
                ["CardExpiration"] = expiry.Success ? expiry.Groups[1].Value + expiry.Groups[2].Value : "", ["PaymentAccountToken"] = approved ? NewId() : "",
                ["HostedTransactionId"] = approved ? transaction : "", ["Message"] = message, ["VelteNexTransactionId"] = paymentId, ["ProcessorTransactionId"] = approved ? NewId() : "",
            };
            var callback = c.Base + "payments/hosted/callback?" + string.Join("&", query.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            var script = $"var m=JSON.stringify({{CallbackUrl:{new JsonArray(callback)[0]!.ToJsonString()}}});window.postMessage(m,'*');location.replace(JSON.parse(m).CallbackUrl);";
            // Without scripts (a plain web view) the page still lands on its callback through the Refresh header.
            c.Http.Response.Headers["Refresh"] = "0;url=" + callback;
            return Html($"<p id=\"result\">{E(message)}</p><script>{script}</script>");
        }, Auth.None);
        // A stored-card charge is approved whenever the order, card and a positive amount are
        // found, with no issuer asked, unlike a real card processor, which can decline it.
        Map("POST", "Payments/WorkWavePayments/ProcessPayment", c =>
        {
            var order = OrderOf(S(c.Body, "orderId"));
            var card = Find(Arr(store.Client(order), "Cards"), "Id", S(c.Body, "cardId")) ?? throw new Fail(404, "No such stored card");
            var amount = M(c.Body, "amount");
            if (amount <= 0) throw new Fail(400, "Amount");
            var reference = "ST-" + Random.Shared.Next(100000, 999999);
            var id = AddPayment(order, NewId(), amount, "Credit", "", reference, c.Emp, null);
            store.OrderChanged(order, c.Emp);
            return new JsonObject
            {
                ["Id"] = id, ["Amount"] = amount, ["ChkCcNo"] = "", ["Reference"] = reference, ["DateAdd"] = Now, ["AddedBy"] = c.Emp, ["PayType"] = "Credit", ["IsCC"] = "Y",
                ["CardType"] = S(card, "NetworkDesc"), ["MaskedCardNumber"] = "************" + S(card, "ccMask"), ["TransactionStatus"] = "Approved", ["TransactionId"] = id,
            };
        });
        Map("POST", "Payments/SolleVikPayments/GetFTNICredentials", c =>
        {
            OrderOf(S(c.Body, "OrderId"));
            var ftni = store.Company["Ftni"];
            return new JsonObject { ["CustomerId"] = S(ftni, "CustomerId"), ["Username"] = S(ftni, "Username"), ["Password"] = S(ftni, "Password") };
        });
    }

    JsonObject Page(Call c) => paymentPages.GetValueOrDefault(c["page"]) is { } p && T(p, "Expires") > DateTime.UtcNow ? p : throw new Fail(404, "Payment page expired");

    string AddPayment(JsonObject order, string id, decimal amount, string payType, string number, string reference, string by, string date, string memo = null)
    {
        var payment = new JsonObject
        {
            ["Id"] = id ?? NewId(), ["Amount"] = amount, ["ChkCcNo"] = number ?? "", ["Reference"] = reference ?? "", ["DateAdd"] = Time(date) is { } d ? Iso(d) : Now,
            ["AddedBy"] = by, ["PayType"] = payType, ["IsCC"] = payType == "Credit" ? "Y" : "N",
        };
        if (!string.IsNullOrEmpty(memo)) payment["ReferenceMemo"] = memo;
        Arr(order, "Payments").Add(payment);
        return id;
    }

    void SaveCard(JsonObject order, string network, string last4, string name, bool preferred)
    {
        var cards = Arr(store.Client(order), "Cards");
        if (Objs(cards).Any(c => S(c, "ccMask") == last4 && S(c, "NetworkDesc") == network)) return;
        if (preferred) foreach (var card in Objs(cards)) card["Pref"] = "N";
        cards.Add(new JsonObject { ["Id"] = NewId(), ["NetworkDesc"] = network, ["ccMask"] = last4, ["Name"] = name, ["Pref"] = preferred ? "Y" : "N" });
    }

    static bool Luhn(string number) => Regex.IsMatch(number, @"^\d{13,19}$")
        && number.Reverse().Select((ch, i) => (ch - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;

    /// <summary>
    /// The brand is taken from the leading digits alone: Mastercard numbers in the 2221–2720 range
    /// come back as "CARD" here, and every number starting with 6 is called DISCOVER, though issuer
    /// ranges give some such numbers to other networks.
    /// </summary>
    static string CardType(string number) => number.StartsWith('4') ? "VISA" : number.StartsWith('5') ? "MASTERCARD"
        : number.StartsWith("34") || number.StartsWith("37") ? "AMEX" : number.StartsWith('6') ? "DISCOVER" : "CARD";

    static string E(string text) => WebUtility.HtmlEncode(text);

    static Raw Html(string body) => new(Encoding.UTF8.GetBytes($"<!doctype html><html><head><meta name=\"viewport\" content=\"width=device-width\"><title>Card payment</title></head><body>{body}</body></html>"), "text/html; charset=utf-8");

    // ---- forms ----
    void MapForms()
    {
        Map("GET", "forms/template", c => new JsonArray(Objs(store.FormTemplates).Select(t => (JsonNode)Also(Pick(t, "TemplateId", "TemplateFormName", "CreatedDate", "ModifiedDate", "Category",
            "Branches", "CreatedBy", "TemplateStatus", "ImageUrl", "IsAvailableOffline", "IsRegulatory"), o => o["IsBookmarked"] = store.Bookmarks.Contains($"{S(t, "TemplateId")}/{c.Emp}"))).ToArray()));
        Map("GET", "forms/template/{id}", c => Pick(Template(c["id"]), "TemplateId", "TemplateName", "CategoryId", "TemplateStatus", "SendToCustomer", "IsMandatory", "Data", "Items", "ModifiedDate"));
        Map("GET", "forms/template/pdf/{id}", c => new Raw(File.ReadAllBytes(Path.Combine(store.Folder, S(Template(c["id"]), "Pdf"))), "application/pdf"));
        Map("GET", "Forms/Form/{id}", c => Also(Form(c["id"]).DeepClone().AsObject(), f => f["FormStatus"] = Clone(f["Status"])));
        Map("GET", "forms/form/complete/{id}", c =>
        {
            var form = Form(c["id"]);
            var lines = new List<string> { S(form, "FormName"), $"Order {S(form, "WorkOrderNumber")}  Status {S(form, "Status")}  {S(form, "ModifiedDate")}", "" };
            lines.AddRange(Objs(form["Data"]).SelectMany(p => Objs(p["PdfObjList"])).Select(f => $"{S(f, "DisplayName") ?? S(f, "FieldId")}: {S(f, "FieldValue")}"));
            return new Raw(Media.TextPdf(lines), "application/pdf");
        });
        Map("GET", "forms/file/{fileId}", c => new Raw(store.Files.GetValueOrDefault("forms/" + c["fileId"]) ?? throw new Fail(404, "No such file"), Media.Type(c["fileId"])));
        Map("POST", "forms/image", c =>
        {
            if (c.File == null || string.IsNullOrEmpty(c.Form.GetValueOrDefault("MobileGuid"))) throw new Fail(400, "File and MobileGuid");
            // The form's field names the image "<MobileGuid>_<file name>".
            store.Files[$"forms/{c.Form["MobileGuid"]}_{c.FileName}"] = c.File;
            return null;
        });
        Map("POST", "forms/prefill", c =>
        {
            var order = OrderOf(S(c.Body, "ExternalEntityId4"));
            var h = order["Header"];
            var client = store.Client(order);
            var values = new Dictionary<string, string>
            {
                ["client.name"] = S(client, "Name"), ["client.account"] = S(client, "AcctNo"), ["order.number"] = S(h, "OrderNo"), ["order.request"] = S(h, "Request"),
                ["order.address"] = string.Join(", ", new[] { S(h, "Address1"), S(h, "City"), $"{S(h, "State")} {S(h, "Zip")}".Trim() }.Where(x => !string.IsNullOrEmpty(x))),
                ["order.date"] = S(h, "DatetimeIn"), ["contact.name"] = S(h, "Contact"), ["technician.name"] = S(c.User, "Name"),
                ["department.name"] = S(h, "DeptDesc"), ["branch.name"] = S(Find(Arr(store.FormsLookups, "Branch"), "id", S(c.Body, "ExternalEntityId1")), "name"),
            };
            return new JsonArray(values.Select(v => (JsonNode)new JsonObject { ["MappedData"] = v.Key, ["FieldValue"] = v.Value ?? "" }).ToArray());
        }, wrap: false);
        Map("POST", "mobile/forms/form", c =>
        {
            var form = c.Body.AsObject();
            if (FindForm(S(form, "MobileGuid")) != null) return null;
            form["FormId"] = Objs(store.Forms).Select(f => (int)M(f, "FormId")).DefaultIfEmpty(500).Max() + 1;
            SaveForm(c, form);
            store.Forms.Add(form);
            return null;
        });
        Map("PUT", "forms/form/{id}", c =>
        {
            var old = Form(c["id"]);
            var form = c.Body.AsObject();
            form["FormId"] = Clone(old["FormId"]);
            form["CreatedDate"] = Clone(old["CreatedDate"]);
            SaveForm(c, form);
            store.Forms[store.Forms.IndexOf(old)] = form;
            return null;
        });
        Map("DELETE", "forms/form/{id}", c =>
        {
            var form = Form(c["id"]);
            store.Forms.Remove(form);
            FormOrderChanged(c, form);
            return null;
        });
        Map("POST", "forms/Template/bookmarks", c =>
        {
            Template(S(c.Body, "TemplateId"));
            store.Bookmarks.Add($"{S(c.Body, "TemplateId")}/{S(c.Body, "UserEmployeeId")}");
            return null;
        });
        Map("DELETE", "forms/Template/bookmarks/{templateId}/{empId}", c => store.Bookmarks.Remove($"{c["templateId"]}/{c["empId"]}") ? null : throw new Fail(404, "No such bookmark"));
        Map("POST", "forms/notification", c =>
        {
            Mail(c, [S(store.Employee("OFFICE1"), "Email")], "Form notification", c.Body?.ToJsonString());
            return null;
        });
        Map("POST", "forms/email", c =>
        {
            var form = FindForm(S(c.Body, "FormId")) ?? FindForm(S(c.Body, "MobileGuid")) ?? FindForm(S(c.Body, "Id")) ?? throw new Fail(404, "No such form");
            var to = c.Body.AsObject().SelectMany(p => p.Value as JsonArray ?? []).Select(x => x?.ToString()).Where(x => x?.Contains('@') == true).ToList();
            if (to.Count == 0) throw new Fail(400, "Receivers");
            Mail(c, to, S(form, "FormName"), $"Completed form {S(form, "FormId")} attached");
            return null;
        });
        Map("GET", "forms/lookups/{name}", c => FormsLookup(c["name"]) ?? throw new Fail(404, "No such lookup"), wrap: false);
    }

    JsonObject Template(string id) => Find(store.FormTemplates, "TemplateId", id) ?? throw new Fail(404, "No such template");
    JsonObject FindForm(string id) => id == null ? null : Objs(store.Forms).FirstOrDefault(f => Same(S(f, "FormId"), id) || Same(S(f, "MobileGuid"), id));
    JsonObject Form(string id) => FindForm(id) ?? throw new Fail(404, "No such form");

    void SaveForm(Call c, JsonObject form)
    {
        var template = Template(S(form, "TemplateId"));
        form["TemplateName"] = S(template, "TemplateName");
        form["TemplateCategory"] = S(template, "Category");
        form["ModifiedBy"] = c.Emp;
        form["ModifiedDate"] = Now;
        form["CreatedBy"] ??= c.Emp;
        form["CreatedDate"] ??= Now;
        FormOrderChanged(c, form);
    }

    void FormOrderChanged(Call c, JsonObject form)
    {
        if (store.Order(FormOrderId(form)) is { } order) store.OrderChanged(order, c.Emp);
    }

    static JsonObject Pick(JsonObject from, params string[] keys)
    {
        var o = new JsonObject();
        foreach (var key in keys) o[key] = Clone(from[key]);
        return o;
    }

    JsonArray FormsLookup(string name)
    {
        JsonArray From(JsonArray list, string nameKey, string descriptionKey)
            => new(Objs(list).Select(x => (JsonNode)new JsonObject { ["id"] = S(x, "Id"), ["name"] = S(x, nameKey), ["description"] = S(x, descriptionKey) }).ToArray());
        var roles = Arr(store.FormsLookups, "Roles");
        return name.ToLowerInvariant() switch
        {
            "employees" => new JsonArray(Objs(store.Employees).Select(e =>
            {
                var ids = Arr(store.EmployeeRoles, S(e, "EmpId")).Select(r => (string)r).ToList();
                var unit = Objs(Arr(store.FormsLookups, "BusinessUnits")).First();
                return (JsonNode)new JsonObject
                {
                    ["id"] = S(e, "Id"), ["name"] = S(e, "Name"), ["email"] = S(e, "Email"), ["roleId"] = ids.FirstOrDefault(), ["role"] = S(Find(roles, "id", ids.FirstOrDefault()), "name"),
                    ["businessUnitId"] = S(unit, "id"), ["businessUnit"] = S(unit, "name"),
                    ["roleList"] = new JsonArray(ids.Select(i => (JsonNode)S(Find(roles, "id", i), "name")).ToArray()), ["roleIds"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()),
                };
            }).ToArray()),
            "departments" => From(store.Lookup("Departments"), "Desc", "Code"),
            "worktype" => From(store.Lookup("WorkTypes"), "Desc", "Code"),
            "terms" => From(store.Lookup("TermTypes"), "Desc", "Code"),
            "jobgroup" => From(store.Lookup("JobGroups"), "Desc", "Code"),
            "manufacturer" => From(store.Lookup("SystemManufacturers"), "Desc", "Code"),
            "system" => From(store.Systems, "Desc", "SystemNo"),
            "warehouse" => From(store.Lookup("WareHouses"), "Name", "WhId"),
            _ => store.FormsLookups.FirstOrDefault(p => Same(p.Key, name)).Value?.DeepClone() as JsonArray,
        };
    }

    // ---- purchase orders ----
    void MapPurchaseOrders()
    {
        Map("GET", "PurchaseOrders", c =>
        {
            var range = Range(c);
            var visible = Objs(store.PurchaseOrders).Where(p => B(Find(store.Lookup("PurchaseOrderSts"), "Status", S(p["PoHdr"], "Status")), "Mobile")).ToList();
            var scheduled = visible.Where(p => Objs(p["PoDets"]).Any(l => In(range, T(l, "ScheduleDate"))
                && Objs(store.Order(S(l, "OrderId"))?["Schedules"]).Any(s => Same(S(s, "empId"), c.Emp))));
            var added = visible.Where(p => Same(S(p["PoHdr"], "EnteredBy"), c.Emp) && In(range, T(p["PoHdr"], "DtIn")));
            return new JsonObject { ["scheduled"] = new JsonArray(scheduled.Select(p => p.DeepClone()).ToArray()), ["addedByEmployee"] = new JsonArray(added.Select(p => p.DeepClone()).ToArray()) };
        });
        Map("GET", "PurchaseOrders/{id}", c => new JsonArray(Objs(store.PurchaseOrders).Where(p => Same(S(p["PoHdr"], "Id"), c["id"])).Select(p => p.DeepClone()).ToArray()));
        Map("PUT", "PurchaseOrders", c =>
        {
            var header = c.Body["PoHdr"].AsObject();
            var po = Objs(store.PurchaseOrders).FirstOrDefault(p => Same(S(p["PoHdr"], "Id"), S(header, "Id")));
            var isNew = po == null;
            if (isNew)
            {
                var vendor = Find(store.Lookup("Vendors"), "Id", S(header, "VendorId")) ?? throw new Fail(400, "Unknown vendor");
                po = new JsonObject { ["PoHdr"] = new JsonObject { ["Id"] = S(header, "Id"), ["VendorId"] = S(vendor, "VendorId"), ["EnteredBy"] = c.Emp, ["DtIn"] = S(header, "DtIn") ?? Now,
                    ["PoNo"] = (Objs(store.PurchaseOrders).Select(p => int.TryParse(S(p["PoHdr"], "PoNo"), out var n) ? n : 0).DefaultIfEmpty(7000).Max() + 1).ToString(Inv) }, ["PoDets"] = new JsonArray() };
                store.PurchaseOrders.Add(po);
            }
            var h = po["PoHdr"].AsObject();
            if (header["DeptId"] != null) h["DeptId"] = S(header, "DeptId") == "" ? null : S(Find(store.Lookup("Departments"), "Id", S(header, "DeptId")), "Code") ?? throw new Fail(400, "Unknown department");
            if (header["ShiptoWh"] != null) h["ShiptoWh"] = S(Find(store.Lookup("WareHouses"), "Id", S(header, "ShiptoWh")), "WhId") ?? throw new Fail(400, "Unknown warehouse");
            if (header["Status"] != null) h["Status"] = S(Find(store.Lookup("PurchaseOrderSts"), "Status", S(header, "Status")), "Status") ?? throw new Fail(400, "Unknown status");
            if (header["Request"] != null) h["Request"] = S(header, "Request");
            var lines = po["PoDets"].AsArray();
            foreach (var line in Objs(c.Body["PoDets"]))
            {
                if (Find(store.Items, "Id", S(line, "ItemGuid")) == null) throw new Fail(400, "Unknown item");
                var existing = Find(lines, "Id", S(line, "Id"));
                var target = existing ?? new JsonObject();
                foreach (var (key, value) in line) target[key] = value?.DeepClone();
                target.Remove("ItemNo");
                if (existing == null) lines.Add(target);
            }
            store.FillPurchaseOrder(po, h, lines);
            store.Notify("purchase_order", isNew ? "Insert" : "Update", S(h, "Id"), store.PurchaseOrderPeople(po).Append(c.Emp));
            return null;
        });
        Map("DELETE", "PurchaseOrders/Details/{poId}", c =>
        {
            var po = Objs(store.PurchaseOrders).FirstOrDefault(p => Same(S(p["PoHdr"], "Id"), c["poId"])) ?? throw new Fail(404, "No such purchase order");
            var people = store.PurchaseOrderPeople(po).ToList();
            foreach (var id in Ids(c))
                if (Find(po["PoDets"].AsArray(), "Id", id) is { } line)
                {
                    po["PoDets"].AsArray().Remove(line);
                    if (store.Order(S(line, "OrderId")) is { } order && Find(Arr(order, "Details"), "Id", S(line, "OrderDetId")) is { } detail)
                    {
                        detail["PoNo"] = null; detail["PoHdrGuid"] = null;
                        store.OrderChanged(order, c.Emp);
                    }
                }
            store.FillPurchaseOrder(po, po["PoHdr"].AsObject(), po["PoDets"].AsArray());
            store.Notify("purchase_order", "Update", c["poId"], people.Append(c.Emp));
            return null;
        });
        Map("PUT", "Documents/PurchaseOrder", c =>
        {
            var po = Objs(store.PurchaseOrders).FirstOrDefault(p => Same(S(p["PoHdr"], "Id"), c.Form.GetValueOrDefault("id"))) ?? throw new Fail(404, "No such purchase order");
            var path = $"po/{S(po["PoHdr"], "PoNo")}/{c.FileName ?? "photo.jpg"}";
            store.Files[path] = c.File ?? throw new Fail(400, "No file");
            po["Photo"] = path;
            return null;
        });
    }

    // ---- check scanning (the processor's API: session, images, image quality check, deposit) ----
    void MapCheckScanning()
    {
        Map("POST", "Authentication/api/Session", c =>
        {
            var ftni = store.Company["Ftni"];
            if (S(c.Body, "Username") != S(ftni, "Username") || S(c.Body, "Password") != S(ftni, "Password"))
                return new Raw(Encoding.UTF8.GetBytes("{\"EncryptedToken\":null,\"Message\":\"Invalid username or password\",\"ErrorCode\":1011}"), "application/json", 401);
            var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            checkSessions[token] = new JsonObject { ["DeviceUID"] = S(c.Body, "DeviceUID"), ["Expires"] = Iso(DateTime.UtcNow.AddMinutes(20)) };
            return new JsonObject { ["EncryptedToken"] = token, ["Message"] = "Session created", ["ErrorCode"] = 0 };
        }, Auth.None, wrap: false);
        Map("GET", "Authentication/api/Validation/{token}", c => new JsonObject { ["IsActive"] = CheckSession(c["token"]) != null }, Auth.None, wrap: false);
        Map("POST", "Mobile/api/CheckImage/{token}", c =>
        {
            var session = CheckSession(c["token"]) ?? throw new Fail(401, "Session expired");
            Convert.FromBase64String(S(c.Body, "Image") ?? "");
            session[M(c.Body, "CheckSide") == 0 ? "Front" : "Back"] = S(c.Body, "Image");
            return new Raw("{\"Message\":\"Created\"}"u8.ToArray(), "application/json", 201);
        }, Auth.None);
        Map("POST", "Mobile/api/IQA/{token}", c =>
        {
            var session = CheckSession(c["token"]) ?? throw new Fail(401, "Session expired");
            var front = Convert.FromBase64String(S(session, "Front") ?? "");
            var back = Convert.FromBase64String(S(session, "Back") ?? "");
            // The stand-in reads the MICR line and amount from a "MICR:aba;account;check;amount" text the front image carries.
            var micr = Regex.Match(Encoding.Latin1.GetString(front), @"MICR:(\d{9});(\d{4,17});(\d{1,10});(\d+(?:\.\d{1,2})?)");
            var message = front.Length < 64 ? "Cannot find check in the image. Please retake. Ensure focus and four corners visible."
                : back.Length < 64 ? "Cannot read check. Please retake photo. Have steady hands, good lighting, and four check corners visible."
                : !micr.Success ? "Cannot read acct. data on bottom of check. Please retake. Ensure focus and all four corners visible." : "";
            if (micr.Success) session["Micr"] = micr.Value;
            return new JsonObject
            {
                ["HasFrontImage"] = front.Length > 0, ["HasBackImage"] = back.Length > 0, ["HasTransactionId"] = true, ["IQAPerformed"] = true,
                ["IQAPassed"] = message == "", ["IQAMessage"] = message, ["Amount"] = micr.Success ? double.Parse(micr.Groups[4].Value, Inv) : 0,
                ["ABANumber"] = micr.Groups[1].Value, ["AccountNumber"] = micr.Groups[2].Value, ["CheckNumber"] = micr.Groups[3].Value,
            };
        }, Auth.None, wrap: false);
        Map("POST", "Mobile/api/Check/{token}", c =>
        {
            var session = CheckSession(c["token"]) ?? throw new Fail(401, "Session expired");
            var key = $"{S(c.Body, "ABANumber")}/{S(c.Body, "AccountNumber")}/{S(c.Body, "CheckNumber")}";
            var reply = new JsonObject { ["Amount"] = M(c.Body, "Amount"), ["PayDate"] = S(c.Body, "PayDate"), ["CustomerNumber"] = S(c.Body, "Field3"), ["EPayCustomerId"] = M(c.Body, "EPayCustomerId") };
            if (session["Micr"] == null || M(c.Body, "Amount") <= 0)
                return Also(reply, r => { r["Status"] = 0; r["ErrorCode"] = 3001; r["Message"] = "Check images were not validated"; });
            if (!depositedChecks.Add(key))
                return Also(reply, r => { r["Status"] = 0; r["ErrorCode"] = 3004; r["Message"] = "Duplicate MICR: this check was already deposited"; });
            session.Remove("Front"); session.Remove("Back"); session.Remove("Micr");
            var account = S(c.Body, "AccountNumber") ?? "";
            return Also(reply, r =>
            {
                r["Status"] = 1; r["StatusFlag"] = "A"; r["PaymentType"] = 1; r["Message"] = "Check accepted"; r["ErrorCode"] = 0; r["ItemNumber"] = ++lastCheckItem;
                r["AccountMask"] = "****" + account[Math.Max(0, account.Length - 4)..]; r["CanSendReceipt"] = false; r["ImageCount"] = 2;
            });
        }, Auth.None, wrap: false);
    }

    JsonObject CheckSession(string token) => checkSessions.GetValueOrDefault(token ?? "") is { } s && T(s, "Expires") > DateTime.UtcNow ? s : null;

    static JsonObject Also(JsonObject o, Action<JsonObject> action) { action(o); return o; }
}
