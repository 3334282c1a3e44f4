/*
 * Runs each IIntegrationService job against the AzureIntegrationService that the shared StandIn
 * fixture builds, then reads the stored data back with GetData to check what the service kept.
 * Entity names and keys mostly come from NewId, because IClassFixture gives every test of the
 * class one StandIn, so fixed names would let the rows of other tests match the filters. Several
 * tests depend on the order of calls: a purchase order must exist before its receipt is accepted,
 * and the receipt must exist before the order can be closed.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;
using Xunit;
using static FENSANIX.DalviTra.IntegrationService.Client.Tests.Inputs;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

/// <summary>
/// xUnit creates one StandIn for the whole class and passes that same instance to the constructor
/// of every test.
/// </summary>
public sealed class AzureIntegrationServiceTests : IClassFixture<StandIn>
{
    /// <summary>
    /// Kept for the tests that need a second service (Standard) or an Azure service built with
    /// another token endpoint.
    /// </summary>
    private readonly StandIn _standIn;
    private readonly IIntegrationService _service;

    public AzureIntegrationServiceTests(StandIn standIn)
    {
        _standIn = standIn;
        // xUnit constructs the class again for each test, so Azure() is called once per test,
        // always over the same fixture.
        _service = standIn.Azure();
    }

    [Fact]
    public void SendData_stores_each_row_and_updates_a_known_key()
    {
        // A fresh entity name keeps the create and update counts below dependent only on the two
        // sends of this test.
        var entity = NewId("item");
        var first = _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B") });
        // Rows("B") builds B as row 0, so its Amount and Day differ from the B sent first; the
        // test still expects the row to be recognised and answered as an update.
        var again = _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("B") });

        Assert.Equal(SendDataStatus.Ok, first.OverallStatus);
        Assert.Equal(2, first.Items.Select(i => i.LegacyId).Distinct().Count());
        Assert.All(first.Items, i => Assert.Equal(SendDataOperation.C, i.Operation));
        Assert.Equal(SendDataOperation.U, again.Items.Single().Operation);
        // first.Items[1] answers B, the second row sent, so an equal DynamicsId means the update
        // reached the record created first.
        Assert.Equal(first.Items[1].DynamicsId, again.Items.Single().DynamicsId);
    }

    [Fact]
    public void GetData_reads_back_the_rows_that_pass_the_filter()
    {
        var entity = NewId("item");
        _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B") });
        var p = Read(entity, "Code", "Amount");
        // Rows("A","B") gives A an Amount of 10.5 and B an Amount of 11.5, so LessThan 11 keeps
        // only A.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "Amount", Operator = GetDataFilterOperator.LessThan, Values = new object[] { 11m } } };

        var row = Assert.Single(_service.GetData(p).Items);

        // Keys of the read rows are lower case, although the attributes were sent and asked for as
        // Code and Amount.
        Assert.Equal("A", row["code"]);
        // Values come back as text in Italian form: 10.5 reads as 10,5.
        Assert.Equal("10,5", row["amount"]);
        // Day was stored but not asked for, so it is left out of the row.
        Assert.False(row.ContainsKey("day"));
    }

    [Fact]
    public void GetData_of_T_reads_typed_items()
    {
        var entity = NewId("agreement");
        _service.SendData(new SendDataParameters
        {
            EntityName = entity,
            Items = new List<IDictionary<string, object>>
            {
                new Dictionary<string, object> { ["idconvenzione"] = "C1", ["prezzo"] = 12.5m },
                new Dictionary<string, object> { ["idconvenzione"] = "C2", ["prezzo"] = 7m }
            }
        });

        // "*" asks for every attribute, and the items are expected in the order they were sent.
        var items = _service.GetData<IAgreement>(Read(entity, "*")).Items.ToList();

        Assert.Equal(new[] { "C1", "C2" }, items.Select(i => i.idconvenzione));
        // prezzo is a decimal?, so the stored 12,5 has to be converted back to 12.5.
        Assert.Equal(new decimal?[] { 12.5m, 7m }, items.Select(i => i.prezzo));
    }

    [Fact]
    public void SendData_of_T_stores_the_typed_items()
    {
        // The entity name Account is the same in every test and run, so only unique customer ids
        // keep the rows of this test apart.
        var ids = new[] { NewId("A"), NewId("A") };
        var result = _service.SendData(new SendDataParameters<Account>
        {
            EntityName = "Account",
            Items = ids.Select(id => new Account { ID_CLIENTE = id, RAGSOC = "Name " + id }).ToList()
        });

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        // Both ids are new, so both rows are expected as creates.
        Assert.Equal(2, result.Items.Count(i => i.Operation == SendDataOperation.C));
        var p = Read("Account", "RAGSOC");
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "ID_CLIENTE", Operator = GetDataFilterOperator.Equal, Values = new object[] { ids[0] } } };
        // The filter on the first id should find exactly one row, read back under the lower-case
        // key ragsoc.
        Assert.Equal("Name " + ids[0], Assert.Single(_service.GetData(p).Items)["ragsoc"]);
    }

    [Fact]
    public void CreatePurchaseOrder_stores_its_lines()
    {
        // Both lines get a null SalId, so neither line carries a release id.
        var (po1, po2) = (NewId("PO"), NewId("PO"));
        var result = _service.CreatePurchaseOrder(PurchaseOrder((po1, null), (po2, null)));

        // The two lines of the order are expected to come back as a single answer item.
        Assert.Equal(SendDataStatus.Ok, Assert.Single(result.Items).Status);
        var p = Read("PurchaseOrder", "PurchId", "Quantity");
        // Equal with two values matches either PurchId, so both stored lines come back, in the
        // order they were sent.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "PurchId", Operator = GetDataFilterOperator.Equal, Values = new object[] { po1, po2 } } };
        Assert.Equal(new[] { po1, po2 }, _service.GetData(p).Items.Select(r => r["purchid"]));
    }

    [Fact]
    public void CreatePurchaseOrderReceipt_accepts_known_orders_only()
    {
        var (po1, po2) = (NewId("PO"), NewId("PO"));
        // Only po1 becomes a known order; the second id of the receipt has no order behind it.
        _service.CreatePurchaseOrder(PurchaseOrder((po1, null), (po2, null)));

        var result = _service.CreatePurchaseOrderReceipt(Receipt(po1, NewId("PO")));

        // One Ok line and one Ko line give the overall status Wr.
        Assert.Equal(SendDataStatus.Wr, result.OverallStatus);
        Assert.Equal(new[] { SendDataStatus.Ok, SendDataStatus.Ko }, result.Items.Select(i => i.Status));
        Assert.Equal("Purchase order not found", result.Items[1].Message);
    }

    [Fact]
    public void CanClosePurchaseOrder_once_its_receipt_exists()
    {
        var po = NewId("PO");
        // Before any order exists, the call answers Ko overall.
        Assert.Equal(SendDataStatus.Ko, _service.CanClosePurchaseOrder(CanClose(po)).OverallStatus);
        _service.CreatePurchaseOrder(PurchaseOrder((po, null), (NewId("PO"), null)));

        // The order now exists but has no receipt, so CanClosePO is expected to be false.
        var before = _service.CanClosePurchaseOrder(CanClose(po));
        _service.CreatePurchaseOrderReceipt(Receipt(po));
        var after = _service.CanClosePurchaseOrder(CanClose(po));

        Assert.False(before.Items.Single().CanClosePO);
        Assert.Equal(SendDataStatus.Ok, after.OverallStatus);
        Assert.True(after.Items.Single().CanClosePO);
    }

    [Fact]
    public void CheckPurchaseOrderReleaseStatus_by_SalId()
    {
        var salId = NewId("SAL");
        // The order is created through the Standard service and checked through the Azure one, so
        // the test expects both services to reach the same orders.
        _standIn.Standard().CreatePurchaseOrder(PurchaseOrder((NewId("PO"), salId), (NewId("PO"), null)));

        // salId belongs to a stored line and the new SAL id to none, so the checks come back true
        // and then false, and the overall status is Wr.
        var result = _service.CheckPurchaseOrderReleaseStatus(ReleaseStatus(salId, NewId("SAL")));

        Assert.Equal(new[] { true, false }, result.Items.Select(i => i.POReleaseStatusCheck));
        Assert.Equal(SendDataStatus.Wr, result.OverallStatus);
    }

    [Fact]
    public void CreateInvoice_answers_each_item()
    {
        var invoiceId = NewId("INV");
        // Both items carry the same invoice id, so both answers share one LegacyId.
        var result = _service.CreateInvoice(Invoice(invoiceId, invoiceId));

        Assert.Equal(new[] { SendDataStatus.Ok, SendDataStatus.Ok }, result.Items.Select(i => i.Status));
        Assert.Single(result.Items.Select(i => i.LegacyId).Distinct());
        // The read has no filter, so the single row holds only while no other test of this class
        // stores invoices.
        Assert.Equal(invoiceId, Assert.Single(_service.GetData(Read("Invoice", "InvoiceId")).Items)["invoiceid"]);
    }

    [Fact]
    public void SendPunchData_sends_the_day_of_punches()
    {
        // Two headers are sent, yet the unfiltered read below expects a single punch row for the
        // employee.
        var result = _service.SendPunchData(Punch(NewId("P"), NewId("P")));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        var row = Assert.Single(_service.GetData(Read("punch", "EmployeeId", "Notes")).Items);
        Assert.Equal("M1", row["employeeid"]);
        // The MinutiIntervento of the headers is expected inside Notes as a quoted name and its
        // value.
        Assert.Contains("\"MinutiIntervento\":90", row["notes"]);
    }

    [Fact]
    public void SendTrayData_sends_the_work()
    {
        var (task, resource) = (NewId("T"), NewId("R"));
        var result = _service.SendTrayData(Tray(task, resource));

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        // Contains instead of Single, because the tray read has no filter; the new task and
        // resource codes pick out the row of this test.
        Assert.Contains(_service.GetData(Read("tray", "Assets", "Resources")).Items, r => r["assets"].Contains(task) && r["resources"].Contains(resource));
    }

    [Fact]
    public void GetData_pages_while_more_records_come()
    {
        var entity = NewId("item");
        // Five rows with a PageSize of 2 should arrive in pages of 2, 2 and 1.
        _service.SendData(new SendDataParameters { EntityName = entity, Items = Rows("A", "B", "C", "D", "E") });
        var pages = new List<int>();
        var p = Read(entity, "Code");
        p.EnablePaging = true;
        p.PageSize = 2;
        p.PageReceived = e => pages.Add(e.PageItemCount);

        var result = _service.GetData(p);

        Assert.Equal(new[] { 2, 2, 1 }, pages);
        // The pages are joined, in order, into the final Items.
        Assert.Equal(new[] { "A", "B", "C", "D", "E" }, result.Items.Select(r => r["code"]));
    }

    [Fact]
    public void SendData_pages_and_warns_when_a_page_fails()
    {
        var pages = new List<PageEventArgs>();
        var items = Rows("A");
        // An empty row is added, which the service refuses with the message checked below.
        items.Add(new Dictionary<string, object>());

        // With a PageSize of 1, each row goes in its own page, so PageSent fires twice, for pages
        // 1 and 2.
        var result = _service.SendData(new SendDataParameters { EntityName = NewId("item"), Items = items, PageSize = 1, PageSent = pages.Add });

        // One page succeeded and one failed, so the overall status is Wr, not Ko.
        Assert.Equal(SendDataStatus.Wr, result.OverallStatus);
        Assert.Equal(new[] { 1, 2 }, pages.Select(e => e.PageNumber));
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, pages[1].ResponseStatusCode);
        Assert.Equal("Row has no attributes", result.Items[1].Message);
    }

    [Fact]
    public void Token_endpoint_out_of_reach_raises_InvalidOperationException()
    {
        // Building the service does not throw; the error is expected only on the first call that
        // needs a token.
        var service = _standIn.Azure("http://127.0.0.1:9/token");

        Assert.Throws<InvalidOperationException>(() => service.GetData(Read("item", "Code")));

        // An HTTP error of the token endpoint (400: no client id) gives no token either.
        var refused = new AzureIntegrationService(new Uri(_standIn.Url + "/"), new Uri(_standIn.Url + "/token"), "", "secret", "resource");
        // Both failures are expected as InvalidOperationException, not as network or HTTP
        // exceptions.
        Assert.Throws<InvalidOperationException>(() => refused.GetData(Read("item", "Code")));
    }
}
