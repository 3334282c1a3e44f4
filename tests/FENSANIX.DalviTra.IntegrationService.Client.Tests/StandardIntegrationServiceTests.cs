/*
 * Exercises the standard client against one stub host, which the class fixture starts once and
 * shares across every test in the class. Each test creates its entities and keys with NewId so
 * that rows written by other tests in the shared stub do not disturb its filters or counts. Most
 * tests write through a send operation and read back through GetData, checking overall and
 * per-item statuses, legacy ids and the text form of stored values. Some also check the XML shape
 * that CustomXmlSerializer gives request nodes.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Core;
using FENSANIX.DalviTra.IntegrationService.Client.Exceptions;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;
using Xunit;
using static FENSANIX.DalviTra.IntegrationService.Client.Tests.Inputs;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

public sealed class StandardIntegrationServiceTests : IClassFixture<StandIn>
{
    private readonly IIntegrationService _service;

    /// <summary>
    /// xUnit builds a new test class instance per test, so each test gets its own client while the
    /// StandIn fixture, and the stub's stored data, stay shared.
    /// </summary>
    public StandardIntegrationServiceTests(StandIn standIn) => _service = standIn.Standard();

    [Fact]
    public void SendData_stores_each_row_and_updates_a_known_key()
    {
        var entity = NewId("Item");
        // The first send creates both rows (operation C); resending B on the same entity is
        // answered as an update (U) with the Dynamics id B received the first time.
        var first = _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B") });
        var again = _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("B") });

        Assert.Equal(SendDataStatus.Ok, first.OverallStatus);
        Assert.Equal(new[] { "A", "B" }, first.Items.Select(i => i.LegacyId));
        Assert.All(first.Items, i => Assert.Equal(SendDataOperation.C, i.Operation));
        Assert.Equal(SendDataOperation.U, again.Items.Single().Operation);
        // Index 1 is B because answer items keep the order of the sent rows, as the LegacyId check
        // above shows.
        Assert.Equal(first.Items[1].DynamicsId, again.Items.Single().DynamicsId);
    }

    [Fact]
    public void GetData_reads_back_the_rows_that_pass_the_filter()
    {
        var entity = NewId("Item");
        _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B") });
        var p = Read(entity, "Code", "Amount", "Day");
        // Only B passes Amount > 11; the asserted values show the stub answers with lower-case
        // keys and values as text, such as 11,5 with a comma.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "Amount", Operator = GetDataFilterOperator.GreaterThan, Values = new object[] { 11m } } };

        var row = Assert.Single(_service.GetData(p).Items);

        Assert.Equal("B", row["code"]);
        Assert.Equal("11,5", row["amount"]);
        Assert.Equal("02/12/2026 00:00:00", row["day"]);
    }

    [Fact]
    public void GetData_of_T_converts_the_italian_values()
    {
        var entity = NewId("Agreement");
        _service.SendData(new SendDataParameters
        {
            EntityName = entity,
            Items = new List<IDictionary<string, object>>
            {
                new Dictionary<string, object> { ["idconvenzione"] = "C1", ["prezzo"] = 12.5m, ["data_pres"] = new DateTime(2026, 2, 1, 10, 0, 0) },
                new Dictionary<string, object> { ["idconvenzione"] = "C2", ["prezzo"] = 7m }
            }
        });

        // GetData<T> maps each row onto the interface; C2 sends no data_pres, so the typed value
        // comes back null rather than failing.
        var items = _service.GetData<IAgreement>(Read(entity, "idconvenzione", "prezzo", "data_pres")).Items.ToList();

        Assert.Equal(new[] { "C1", "C2" }, items.Select(i => i.idconvenzione));
        Assert.Equal(new decimal?[] { 12.5m, 7m }, items.Select(i => i.prezzo));
        Assert.Equal(new DateTime(2026, 2, 1, 10, 0, 0), items[0].data_pres);
        Assert.Null(items[1].data_pres);
    }

    [Fact]
    public void SendData_of_T_stores_the_typed_items()
    {
        // Both keys go to the shared "Account" entity, so the read below filters on ids[1] to
        // isolate one row.
        var ids = new[] { NewId("A"), NewId("A") };
        var result = _service.SendData(new SendDataParameters<Account>
        {
            EntityName = "Account",
            Items = ids.Select(id => new Account { ID_CLIENTE = id, RAGSOC = "Name " + id }).ToList()
        });

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        Assert.Equal(ids, result.Items.Select(i => i.LegacyId));
        var p = Read("Account", "ID_CLIENTE", "RAGSOC");
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "ID_CLIENTE", Operator = GetDataFilterOperator.Equal, Values = new object[] { ids[1] } } };
        // The column is requested as RAGSOC but read back under the lower-case key.
        Assert.Equal("Name " + ids[1], Assert.Single(_service.GetData(p).Items)["ragsoc"]);
    }

    [Fact]
    public void CreatePurchaseOrder_stores_its_lines()
    {
        var (po1, po2) = (NewId("PO"), NewId("PO"));
        // Each tuple is an order id and a SalId; the second order has none.
        var result = _service.CreatePurchaseOrder(PurchaseOrder((po1, "S1"), (po2, null)));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        Assert.Equal(new[] { po1, po2 }, result.Items.Select(i => i.LegacyId));
        var p = Read("PurchaseOrder", "PurchId", "Quantity");
        // An Equal filter with two values matches rows equal to either, so both lines come back.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "PurchId", Operator = GetDataFilterOperator.Equal, Values = new object[] { po1, po2 } } };
        Assert.Equal(new[] { "2,5", "2,5" }, _service.GetData(p).Items.Select(r => r["quantity"]));

        // The purchase order nodes serialize through the custom XML serializer too, their items as elements.
        var items = new[] { new Requests.Standard.CreatePurchaseOrderItem { PurchId = po1 } };
        Assert.Contains($"<item PurchId=\"{po1}\" />", new CustomXmlSerializer().Serialize(new Requests.Standard.CreatePurchaseOrderNode { RemoveMe = items }));
        var oldItems = new[] { new Requests.CreatePurchaseOrderItem { PurchId = po1 } };
        // The node type outside the Standard namespace gives the same element and attribute shape.
        Assert.Contains($"<item PurchId=\"{po1}\" />", new CustomXmlSerializer().Serialize(new Requests.CreatePurchaseOrderNode { RemoveMe = oldItems }));
    }

    [Fact]
    public void CreatePurchaseOrderReceipt_accepts_known_orders_only()
    {
        var (po1, po2) = (NewId("PO"), NewId("PO"));
        _service.CreatePurchaseOrder(PurchaseOrder((po1, null), (po2, null)));

        var result = _service.CreatePurchaseOrderReceipt(Receipt(po1, po2));
        // The second receipt mixes a known order with an unknown one, which yields Wr overall with
        // the failure reported on the unknown item only.
        var unknown = _service.CreatePurchaseOrderReceipt(Receipt(po1, NewId("PO")));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        Assert.Equal(new[] { po1, po2 }, result.Items.Select(i => i.LegacyId));
        Assert.Equal(SendDataStatus.Wr, unknown.OverallStatus);
        Assert.Equal("Purchase order not found", unknown.Items[1].Message);
    }

    [Fact]
    public void CanClosePurchaseOrder_once_its_receipt_exists()
    {
        var po = NewId("PO");
        // Before the order exists the whole call answers Ko.
        Assert.Equal(SendDataStatus.Ko, _service.CanClosePurchaseOrder(CanClose(po)).OverallStatus);
        _service.CreatePurchaseOrder(PurchaseOrder((po, null), (NewId("PO"), null)));

        // Once the order exists but has no receipt, the call succeeds yet reports the order as not
        // closable; the receipt then flips it.
        var before = _service.CanClosePurchaseOrder(CanClose(po));
        _service.CreatePurchaseOrderReceipt(Receipt(po));
        var after = _service.CanClosePurchaseOrder(CanClose(po));

        Assert.Equal(SendDataStatus.Ok, before.OverallStatus);
        Assert.False(before.Items.Single().CanClosePO);
        Assert.True(after.Items.Single().CanClosePO);

        // The node serializes through the custom XML serializer too, in the shape that is sent.
        var node = new Requests.Standard.CanClosePurchaseOrderNode { Company = "C01", RemoveMe = new[] { new Requests.Standard.CanClosePurchaseOrderItem { PurchID = po } } };
        // The attribute name is upper-case PURCHID in the output although the property is PurchID.
        Assert.Contains($"<item PURCHID=\"{po}\" />", new CustomXmlSerializer().Serialize(node));
    }

    [Fact]
    public void CheckPurchaseOrderReleaseStatus_by_SalId()
    {
        var salId = NewId("SAL");
        _service.CreatePurchaseOrder(PurchaseOrder((NewId("PO"), salId), (NewId("PO"), null)));

        // The first SalId belongs to an order created above and the second is unknown.
        var result = _service.CheckPurchaseOrderReleaseStatus(ReleaseStatus(salId, NewId("SAL")));

        // Legacy ids here are the positions 1 and 2 of the requested items, not the SalIds.
        Assert.Equal(new[] { "1", "2" }, result.Items.Select(i => i.LegacyId));
        Assert.Equal(new[] { true, false }, result.Items.Select(i => i.POReleaseStatusCheck));
    }

    [Fact]
    public void CreateInvoice_answers_each_item()
    {
        var invoiceId = NewId("INV");
        // With null as the second argument, the second item fails while the first succeeds, giving
        // Wr overall.
        var result = _service.CreateInvoice(Invoice(invoiceId, null));

        Assert.Equal(SendDataStatus.Wr, result.OverallStatus);
        Assert.Equal(new[] { SendDataStatus.Ok, SendDataStatus.Ko }, result.Items.Select(i => i.Status));
        Assert.Equal(invoiceId, result.Items[0].LegacyId);
    }

    [Fact]
    public void SendPunchData_answers_each_punch()
    {
        var (a, b) = (NewId("P"), NewId("P"));
        var result = _service.SendPunchData(Punch(a, b));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        Assert.Equal(new[] { a, b }, result.Items.Select(i => i.LegacyId));
        // Reading the stored punch back for b confirms the minutes were kept, returned as text
        // under a lower-case key.
        Assert.Equal("90", Assert.Single(_service.GetData(PunchRead(b)).Items)["minuti_intervento"]);
    }

    [Fact]
    public void SendTrayData_answers_its_task_and_team()
    {
        var (task, resource) = (NewId("T"), NewId("R"));
        var result = _service.SendTrayData(Tray(task, resource));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        // Order() sorts the ids, so the check does not depend on the order in which the stub
        // answers task and team.
        Assert.Equal(new[] { resource, task }, result.Items.Select(i => i.LegacyId).Order());
    }

    [Fact]
    public void GetData_pages_until_a_page_is_not_full()
    {
        var entity = NewId("Item");
        _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B", "C", "D", "E") });
        var pages = new List<int>();
        var p = Read(entity, "Code");
        p.EnablePaging = true;
        p.PageSize = 2;
        // The callback records each page's item count as it arrives.
        p.PageReceived = e => pages.Add(e.PageItemCount);

        var result = _service.GetData(p);

        // Five rows at page size 2 give pages of 2, 2 and 1; the short third page ends the paging,
        // and the combined result keeps the sent order.
        Assert.Equal(new[] { 2, 2, 1 }, pages);
        Assert.Equal(new[] { "A", "B", "C", "D", "E" }, result.Items.Select(r => r["code"]));
    }

    [Fact]
    public void SendData_pages_and_warns_when_a_page_fails()
    {
        var pages = new List<PageEventArgs>();
        var items = Rows("A");
        // An empty row is added as the second item; with PageSize 1 it travels alone in page 2.
        items.Add(new Dictionary<string, object>());

        // PageSent is given the list's Add method, so every sent page's event args are kept for
        // the checks below.
        var result = _service.SendData(new SendDataParameters { EntityName = NewId("Item"), Items = items, PageSize = 1, PageSent = pages.Add });

        Assert.Equal(SendDataStatus.Wr, result.OverallStatus);
        Assert.Equal(new[] { 1, 2 }, pages.Select(e => e.PageNumber));
        // Page 2 is answered with 400; the client records this on that page and marks its item Ko
        // instead of throwing, so the overall status becomes Wr.
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, pages[1].ResponseStatusCode);
        Assert.Equal(new[] { SendDataStatus.Ok, SendDataStatus.Ko }, result.Items.Select(i => i.Status));
    }

    [Fact]
    public void A_fault_answer_raises_ServiceErrorException()
    {
        // Reading an entity the stub does not know produces a fault answer with status 500, which
        // the client raises as ServiceErrorException.
        var e = Assert.Throws<ServiceErrorException>(() => _service.GetData(Read(NewId("Unknown"), "Code")));

        Assert.Contains("not found", e.Message);
        Assert.Equal(System.Net.HttpStatusCode.InternalServerError, e.ResponseStatusCode);
    }

    /// <summary>
    /// Builds a PunchInfo read that asks for LEGACY and MINUTI_INTERVENTO and keeps only rows whose
    /// LEGACY equals the given id.
    /// </summary>
    private static GetDataParameters PunchRead(string legacy)
    {
        var p = Read("PunchInfo", "LEGACY", "MINUTI_INTERVENTO");
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "LEGACY", Operator = GetDataFilterOperator.Equal, Values = new object[] { legacy } } };
        return p;
    }
}
