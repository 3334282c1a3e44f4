/*
 * Builds the parameter objects that the tests pass to the services, with fixed company, amounts
 * and dates, so that assertions can predict what is stored and returned. Callers supply only the
 * ids that vary, usually fresh ones from NewId. The list builders number their items from the
 * index, so LineId, Legacy and the Amount of Rows start at the first item and grow by one.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

/// <summary>The inputs of the jobs, each with two items.</summary>
internal static class Inputs
{
    /// <summary>
    /// ToString("N") has no dashes, so the result is the prefix followed by 8 hex digits.
    /// </summary>
    public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    public static List<IDictionary<string, object>> Rows(params string[] codes) =>
        codes.Select((c, n) => (IDictionary<string, object>)new Dictionary<string, object>
        {
            // Row n gets an Amount of 10.5 + n and a Day n days later: Rows("A","B") gives A 10.5
            // and B 11.5, the values the LessThan 11 filter relies on.
            ["Code"] = c, ["Amount"] = 10.5m + n, ["Day"] = new DateTime(2026, 12, 1 + n)
        }).ToList();

    /// <summary>
    /// Only the entity and the attributes are set; filters and paging stay at their defaults.
    /// </summary>
    public static GetDataParameters Read(string entityName, params string[] attributes) =>
        new() { EntityName = entityName, EntityAttributes = attributes };

    /// <summary>
    /// Each tuple is one order line, and a null SalId leaves that line without one.
    /// </summary>
    public static CreatePurchaseOrderParameters PurchaseOrder(params (string PurchId, string SalId)[] lines) => new()
    {
        Company = "C01",
        Items = lines.Select((l, n) => new CreatePurchaseOrderLine
        {
            PurchId = l.PurchId, SalId = l.SalId, LineId = n + 1, Legacy = n + 1, LegalEntity = "C01",
            Quantity = 2.5m, UnitPrice = 10m, Date = new DateTime(2026, 12, 1), PurchAgreementLineId = "7"
        }).ToList()
    };

    /// <summary>
    /// One receipt line per order id; an id with no created order is what the Azure tests expect to
    /// fail.
    /// </summary>
    public static CreatePurchaseOrderReceiptParameters Receipt(params string[] purchIds) => new()
    {
        Company = "C01", SalId = "S", ReceiptDate = new DateTime(2026, 12, 10),
        Items = purchIds.Select(p => new CreatePurchaseOrderReceiptLine { PurchId = p }).ToList()
    };

    /// <summary>
    /// No Items: the parameters name a single order.
    /// </summary>
    public static CanClosePurchaseOrderParameters CanClose(string purchId) => new() { Company = "C01", PurchID = purchId };

    public static CheckPurchaseOrderReleaseStatusParameters ReleaseStatus(params string[] salIds) => new()
    {
        Company = "C01",
        Items = salIds.Select((s, n) => new CheckPurchaseOrderReleaseStatusLine { Legacy = n + 1, SalId = s, Quantity = 1m }).ToList()
    };

    /// <summary>
    /// Both items belong to one invoice entity, and only the first carries RifNumADG; passing the
    /// same id twice makes both items refer to that invoice.
    /// </summary>
    public static CreateInvoiceParameters Invoice(string invoiceId, string secondInvoiceId) => new()
    {
        Entities = new List<CreateInvoiceEntity>
        {
            new()
            {
                AdapterId = "A", InvoiceDate = new DateTime(2026, 12, 1), InvoiceId = invoiceId, LegalEntity = "C01",
                Items = new List<CreateInvoiceItem>
                {
                    new() { InvoiceId = invoiceId, InvoiceRifNumLine = 1, RifNumADG = 3.5m },
                    new() { InvoiceId = secondInvoiceId, InvoiceRifNumLine = 2 }
                }
            }
        }
    };

    /// <summary>
    /// Each header gets 90 minutes and one overtime of 30, and the Azure test looks for the 90 in
    /// the stored Notes.
    /// </summary>
    public static SendPunchDataParameters Punch(params string[] legacies) => new()
    {
        Data = new DateTime(2026, 12, 1), Matricola = "M1",
        Headers = legacies.Select(l => new SendPunchDataHeader
        {
            Data = new DateTime(2026, 12, 1), Legacy = l, Matricola = "M1", MinutiIntervento = 90,
            Overtimes = new List<SendPunchDataOvertime> { new() { Data = new DateTime(2026, 12, 1), Matricola = "M1", MinutiStraordinario = 30, TipoStraordinario = "T" } }
        }).ToList()
    };

    /// <summary>
    /// The casts set TechnicalStatus and TaskStatus by number, whatever members those values are.
    /// </summary>
    public static SendTrayDataParameters Tray(string taskCode, string resourceCode) => new()
    {
        Origin = "GFA", SubProjectCode = "SP", Object = "Obj", WorkCode = "W1", TechnicalStatus = (SendTrayDataTechnicalStatus)2,
        Tasks = new List<SendTrayDataTask>
        {
            new()
            {
                CommercialTaskCode = taskCode, TechnicalTaskCode = "TT", TaskStatus = (SendTrayDataTaskStatus)1,
                Parameters = new List<KeyValuePair<string, decimal>> { new("Km", 12.5m) }
            }
        },
        Teams = new List<SendTrayDataTeam> { new() { ResourceCode = resourceCode, StartDate = new DateTime(2026, 12, 1) } }
    };
}
