// Stand-in for the remote Integration Service that StandardIntegrationService (XML over HTTP) and
// AzureIntegrationService (JSON REST behind a client-credentials token) talk to; the real service cannot
// be had here. Written for this project: it keeps what it is sent in memory, per entity, and answers from it
// (see ../../../shared/PROTOCOL.md). Start it with: dotnet run --project stubs/IntegrationService -- --urls http://127.0.0.1:5000
using System.Globalization;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace IntegrationServiceStub;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Starts the stand-in on the given address (port 0 takes a free one); its Urls tell where it listens.</summary>
    public static WebApplication Start(string url)
    {
        var app = Build(new[] { "--urls", url });
        app.Start();
        return app;
    }

    private static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var service = new IntegrationService();
        app.MapPost("/token", service.Token);
        app.MapPost("/entity/{erId}/query", service.Query);
        app.MapPost("/entity/{erId}/send", service.Send);
        app.MapPost("/{**path}", service.Standard);
        return app;
    }
}

internal sealed class Row
{
    public string Key { get; init; }

    public string Id { get; init; }

    public Dictionary<string, object> Values { get; set; }
}

internal sealed class IntegrationService
{
    private static readonly CultureInfo It = new("it-IT");
    private static readonly string[] StandardOperators = { "eq", "ne", "gt", "ge", "lt", "le", "in" };

    private readonly Dictionary<string, List<Row>> _entities = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _tokens = new();

    #region Azure

    public async Task<IResult> Token(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        // Only grant_type and a non-empty client_id are checked here, and no client secret is
        // read. This is unlike an OAuth 2.0 client-credentials token endpoint, which must
        // authenticate the client before it issues a token.
        if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]))
        {
            return Results.BadRequest();
        }

        var token = Guid.NewGuid().ToString("N");
        lock (_tokens)
        {
            _tokens.Add(token);
        }

        return Json(new JsonObject
        {
            ["access_token"] = token,
            ["token_type"] = "Bearer",
            ["expires_on"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()
        });
    }

    public async Task<IResult> Query(string erId, HttpRequest request)
    {
        if (!Authorized(request))
        {
            return Results.Unauthorized();
        }

        var query = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        lock (_entities)
        {
            var rows = erId.Equals("canclosepo", StringComparison.OrdinalIgnoreCase)
                ? CanClosePurchaseOrderRows()
                : RowsOf(erId).Select(r => r.Values);
            foreach (var filter in query["Filters"]?.AsArray() ?? new JsonArray())
            {
                var column = (string)filter["Column"];
                var op = StandardOperators[(int)filter["Condition"]];
                var values = filter["Value"].AsArray().Select(FromJson).ToList();
                rows = rows.Where(r => Matches(r.GetValueOrDefault(column), op, values));
            }

            var all = rows.ToList();
            int page = (int)query["Page"], pageSize = (int)query["PageSize"];
            var pageRows = pageSize > 0 ? all.Skip((page - 1) * pageSize).Take(pageSize) : all;
            var columns = (bool)query["AllColumns"] ? null : query["Columns"].AsArray().Select(c => (string)c).ToList();
            var result = new JsonArray();
            foreach (var row in pageRows)
            {
                var item = new JsonObject();
                foreach (var value in row.Where(v => columns == null || columns.Contains(v.Key, StringComparer.OrdinalIgnoreCase)))
                {
                    item[value.Key] = JsonValue.Create(value.Value);
                }

                result.Add(item);
            }

            return Json(new JsonObject
            {
                ["Result"] = result,
                ["MoreRecords"] = pageSize > 0 && page * pageSize < all.Count,
                ["TotalRecordCount"] = all.Count
            });
        }
    }

    public async Task<IResult> Send(string erId, HttpRequest request)
    {
        if (!Authorized(request))
        {
            return Results.Unauthorized();
        }

        var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        var answers = new JsonArray();
        lock (_entities)
        {
            foreach (var operation in body["Operations"].AsArray())
            {
                var data = operation["Data"].AsObject().ToDictionary(x => x.Key, x => FromJson(x.Value), StringComparer.OrdinalIgnoreCase);
                var (row, created, error) = erId.ToLowerInvariant() switch
                {
                    "purchaseorder" => StorePurchaseOrder(
                        operation["Data"]["Lines"].AsArray().Select(l => l.AsObject().ToDictionary(x => x.Key, x => FromJson(x.Value), StringComparer.OrdinalIgnoreCase)),
                        data.GetValueOrDefault("AscesiCompanyId")),
                    "poreceipt" => StoreReceipt(data, Text(data.GetValueOrDefault("PurchId"))),
                    "poreleasestatuscheck" => (null, false, ReleaseDone(data.GetValueOrDefault("SalId")) ? null : "Purchase order line not found for the SalId"),
                    _ => data.Count == 0 ? (null, false, "Row has no attributes") : Put(erId, Text(data.First().Value), data)
                };
                answers.Add(new JsonObject
                {
                    ["CorrelationId"] = operation["CorrelationID"]?.DeepClone(),
                    ["Id"] = row?.Id,
                    ["RecordCreated"] = created,
                    ["Error"] = error
                });
            }
        }

        return Json(answers);
    }

    private bool Authorized(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        lock (_tokens)
        {
            // The scheme must read exactly "Bearer " in that case here, whereas HTTP matches
            // authentication scheme names case-insensitively. Tokens are also never removed, so a
            // token stays accepted past the expires_on that Token gave it. A bearer-token service
            // would refuse a token once it has expired.
            return header.StartsWith("Bearer ") && _tokens.Contains(header.Substring(7));
        }
    }

    private IEnumerable<Dictionary<string, object>> CanClosePurchaseOrderRows()
    {
        return RowsOf("PurchaseOrder").Select(r => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["companyID"] = r.Values.GetValueOrDefault("Company"),
            ["purchID"] = r.Key,
            ["CanClose"] = HasReceipt(r.Key) ? "Yes" : "No"
        });
    }

    private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

    private static object FromJson(JsonNode node)
    {
        if (node is JsonValue value)
        {
            if (value.TryGetValue<string>(out var s)) return s;
            if (value.TryGetValue<bool>(out var b)) return b;
            if (value.TryGetValue<decimal>(out var d)) return d;
        }

        return node?.ToJsonString();
    }

    #endregion

    #region Standard

    public async Task<IResult> Standard(HttpRequest request)
    {
        XElement body;
        try
        {
            body = XElement.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        }
        catch (System.Xml.XmlException e)
        {
            return Fault(e.Message);
        }

        lock (_entities)
        {
            var entity = Child(body, "Entity");
            var entities = Child(body, "Entities");
            var updates = Child(body, "updates");
            return body.Name.LocalName switch
            {
                "GetData" => GetData(Child(body, "inEntityName"), Child(body, "inEntityAttributes"), Child(body, "inUpdatedFilter")),
                "SendData" when updates != null => Answer("SendDataResponse", "Result", SendData(XElement.Parse(updates))),
                "SendData" when entity != null => Answer("SendDataResponse", "output", SendEntity(XElement.Parse(entity))),
                "Create" when entity != null || entities != null => Create(XElement.Parse(entity ?? $"<Entities>{entities}</Entities>")),
                _ => Fault($"Operation '{body.Name.LocalName}' is not served")
            };
        }
    }

    private IResult GetData(string entityName, string attributes, string updatedFilter)
    {
        if (!_entities.ContainsKey(entityName ?? string.Empty))
        {
            return Fault($"Entity '{entityName}' not found");
        }

        var rows = RowsOf(entityName).Select(r => r.Values);
        int pageSize = 0, pageNumber = 1;
        foreach (var filter in JsonNode.Parse(updatedFilter ?? "{}")?["filter"]?.AsArray() ?? new JsonArray())
        {
            var name = (string)filter["Name"];
            var values = filter["Value"].AsArray().Select(FromJson).ToList();
            if (name.Equals("PageSize", StringComparison.OrdinalIgnoreCase))
                pageSize = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
            else if (name.Equals("PageNumber", StringComparison.OrdinalIgnoreCase))
                pageNumber = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
            else
            {
                var op = (string)filter["Operator"];
                rows = rows.Where(r => Matches(r.GetValueOrDefault(name), op, values));
            }
        }

        if (pageSize > 0)
        {
            rows = rows.Skip((pageNumber - 1) * pageSize).Take(pageSize);
        }

        var asked = (attributes ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var response = new XElement(entityName, rows.Select(r => new XElement("item",
            asked.Where(a => r.GetValueOrDefault(a) != null).Select(a => new XAttribute(a, Text(r[a]))))));
        return Answer("GetDataResponse", "response", response);
    }

    private XElement SendData(XElement updates)
    {
        var entityName = updates.Name.LocalName;
        return Outcome(entityName, updates.Elements().Select(e => e.HasAttributes
            ? Item(Put(entityName, e.Attributes().First().Value, Attributes(e)), e.Attributes().First().Value)
            : Item((null, false, "Row has no attributes"), null)));
    }

    private XElement SendEntity(XElement entity)
    {
        return Outcome(entity.Name.LocalName, entity.Elements().Select(e =>
        {
            var key = (string)e.Attribute("LEGACY") ?? (string)e.Attribute("CommercialTaskCode") ?? (string)e.Attribute("ResourceCode");
            return Item(key == null ? (null, false, "Row has no key") : Put(e.Name.LocalName, key, Attributes(e)), key);
        }));
    }

    private IResult Create(XElement entity)
    {
        var company = (string)entity.Attribute("Company") ?? (string)entity.Attribute("COMPANY");
        var items = entity.Name.LocalName == "Entities" ? entity.Elements().SelectMany(e => e.Elements()) : entity.Elements();
        Func<XElement, XElement> answer;
        switch (entity.Name.LocalName)
        {
            case "PurchaseOrder":
                answer = e => Item(StorePurchaseOrder(new[] { Attributes(e) }, company), (string)e.Attribute("PurchId"));
                break;
            case "PoReceipt":
                answer = e =>
                {
                    var values = Attributes(e);
                    foreach (var a in entity.Attributes()) values[a.Name.LocalName] = a.Value;
                    return Item(StoreReceipt(values, (string)e.Attribute("PURCHID")), (string)e.Attribute("PURCHID"));
                };
                break;
            case "canclosepo":
                answer = e =>
                {
                    var purchId = (string)e.Attribute("PURCHID");
                    return RowsOf("PurchaseOrder").Any(r => Same(r.Key, purchId))
                        ? Item((null, false, null), purchId, new XAttribute("canclosepo", HasReceipt(purchId) ? "true" : "false"))
                        : Item((null, false, "Purchase order not found"), purchId);
                };
                break;
            case "poreleasestatuscheck":
                answer = e => Item((null, false, null), (string)e.Attribute("legacy"),
                    new XAttribute("poreleasestatuscheck", ReleaseDone((string)e.Attribute("salId")) ? "true" : "false"));
                break;
            case "Entities":
                answer = e =>
                {
                    var invoiceId = (string)e.Attribute("INVOICEID");
                    return Item(invoiceId == null ? (null, false, "Invoice id missing") : Put("Invoice", invoiceId, Attributes(e)), invoiceId);
                };
                break;
            default:
                return Fault($"Entity '{entity.Name.LocalName}' is not served");
        }

        return Answer("CreateResponse", "Result", Outcome(entity.Name.LocalName, items.Select(answer)));
    }

    private static string Child(XElement element, string name) =>
        (string)element.Elements().FirstOrDefault(e => e.Name.LocalName == name);

    private static Dictionary<string, object> Attributes(XElement element) =>
        element.Attributes().Where(a => !a.IsNamespaceDeclaration)
            .ToDictionary(a => a.Name.LocalName, a => (object)a.Value, StringComparer.OrdinalIgnoreCase);

    private static XElement Item((Row Row, bool Created, string Error) outcome, string legacyId, params XAttribute[] extra)
    {
        var item = new XElement("item", extra);
        item.SetAttributeValue("idlegacy", legacyId);
        item.SetAttributeValue("iddyn", outcome.Row?.Id);
        item.SetAttributeValue("operation", outcome.Row == null ? null : outcome.Created ? "C" : "U");
        item.SetAttributeValue("status", outcome.Error == null ? "OK" : "KO");
        item.SetAttributeValue("message", outcome.Error);
        return item;
    }

    private static XElement Outcome(string name, IEnumerable<XElement> items)
    {
        var list = items.ToList();
        var failed = list.Count(i => (string)i.Attribute("status") == "KO");
        var outcome = new XElement(name, new XAttribute("status", failed == 0 ? "OK" : failed == list.Count ? "KO" : "WR"), list);
        outcome.SetAttributeValue("message", failed == 0 ? null : $"{failed} of {list.Count} rows failed");
        return outcome;
    }

    private static IResult Answer(string root, string element, XElement result) =>
        Results.Content(new XElement(root, new XElement(element, result.ToString(SaveOptions.DisableFormatting))).ToString(), "application/xml");

    private static IResult Fault(string message) =>
        Results.Content(
            new XElement("Fault", new XElement("Detail", new XElement("FaultDetails", new XElement("Message", message)))).ToString(),
            "application/xml", null, StatusCodes.Status500InternalServerError);

    #endregion

    #region Store and rules

    private List<Row> RowsOf(string entityName) =>
        _entities.TryGetValue(entityName, out var rows) ? rows : new List<Row>();

    private (Row Row, bool Created, string Error) Put(string entityName, string key, Dictionary<string, object> values)
    {
        if (!_entities.TryGetValue(entityName, out var rows))
        {
            _entities[entityName] = rows = new List<Row>();
        }

        var row = rows.FirstOrDefault(r => Same(r.Key, key));
        if (row != null)
        {
            row.Values = values;
            return (row, false, null);
        }

        row = new Row { Key = key, Id = Guid.NewGuid().ToString("D"), Values = values };
        rows.Add(row);
        return (row, true, null);
    }

    private (Row Row, bool Created, string Error) StorePurchaseOrder(IEnumerable<Dictionary<string, object>> lines, object company)
    {
        (Row, bool, string) outcome = (null, false, "Purchase order has no lines");
        foreach (var line in lines)
        {
            line.TryAdd("Company", company);
            var purchId = Text(line.GetValueOrDefault("PurchId"));
            outcome = string.IsNullOrEmpty(purchId) ? (null, false, "Purchase order line has no PurchId") : Put("PurchaseOrder", purchId, line);
        }

        return outcome;
    }

    private (Row Row, bool Created, string Error) StoreReceipt(Dictionary<string, object> values, string purchId) =>
        RowsOf("PurchaseOrder").Any(r => Same(r.Key, purchId))
            ? Put("PoReceipt", purchId, values)
            : (null, false, "Purchase order not found");

    private bool HasReceipt(string purchId) => RowsOf("PoReceipt").Any(r => Same(r.Key, purchId));

    private bool ReleaseDone(object salId) =>
        salId != null && RowsOf("PurchaseOrder").Any(r => Same(Text(r.Values.GetValueOrDefault("SalId")), Text(salId)));

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static bool Matches(object value, string op, IList<object> values) => op switch
    {
        "eq" or "in" => values.Any(v => Compare(value, v) == 0),
        "ne" => values.All(v => Compare(value, v) != 0),
        "gt" => values.Any(v => Compare(value, v) > 0),
        "ge" => values.Any(v => Compare(value, v) >= 0),
        "lt" => values.Any(v => Compare(value, v) < 0),
        "le" => values.Any(v => Compare(value, v) <= 0),
        _ => false
    };

    /// <summary>Compares numbers as numbers, dates as dates, else strings.</summary>
    private static int Compare(object a, object b)
    {
        if (TryNumber(a, out var x) && TryNumber(b, out var y)) return x.CompareTo(y);
        if (TryDate(a, out var d) && TryDate(b, out var e)) return d.CompareTo(e);
        return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
    }

    private static bool TryNumber(object value, out decimal number)
    {
        number = value is decimal d ? d : 0;
        return value is decimal || value is string s &&
            decimal.TryParse(s, NumberStyles.Number, s.Contains(',') ? It : CultureInfo.InvariantCulture, out number);
    }

    private static bool TryDate(object value, out DateTime date)
    {
        date = default;
        return value is string s &&
            (DateTime.TryParseExact(s, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ||
             DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date));
    }

    /// <summary>A stored value as the exchange format writes it.</summary>
    private static string Text(object value) => value switch
    {
        null => null,
        bool b => b ? "true" : "false",
        decimal d => d.ToString(It),
        _ => value.ToString()
    };

    #endregion
}
