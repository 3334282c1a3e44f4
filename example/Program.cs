// Sends two rows to the Integration Service stand-in of stubs/ and reads them back, with each of the two services.
using FENSANIX.DalviTra.IntegrationService.Client;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;

var standIn = IntegrationServiceStub.Program.Start("http://127.0.0.1:0");
var url = standIn.Urls.First();
Console.WriteLine($"Integration Service stand-in listening on {url}");

var services = new (string Name, IIntegrationService Service)[]
{
    ("Standard", new StandardIntegrationService(url)),
    ("Azure", new AzureIntegrationService(new Uri(url + "/"), new Uri(url + "/token"), "example", "secret", "integration"))
};

foreach (var (name, service) in services)
{
    // Each service uses its own entity, "StandardCustomer" or "AzureCustomer", so the read below
    // returns only rows that the same service sent.
    var entity = name + "Customer";
    var sent = service.SendData(new SendDataParameters
    {
        EntityName = entity,
        Items = new List<IDictionary<string, object>>
        {
            new Dictionary<string, object> { ["Code"] = "C1", ["Name"] = "Rossi", ["Credit"] = 1250.5m },
            new Dictionary<string, object> { ["Code"] = "C2", ["Name"] = "Bianchi", ["Credit"] = 80m }
        }
    });
    // The overall status of the send is printed before the read, so a failed send shows up before
    // its read-back lines.
    Console.WriteLine($"{name}: sent, overall status {sent.OverallStatus}");

    // The read asks for the same three attributes that each sent row holds.
    var read = service.GetData(new GetDataParameters { EntityName = entity, EntityAttributes = new[] { "Code", "Name", "Credit" } });
    foreach (var row in read.Items)
    {
        Console.WriteLine($"{name}: read back {string.Join(", ", row.Select(x => $"{x.Key}={x.Value}"))}");
    }
}

await standIn.StopAsync();
