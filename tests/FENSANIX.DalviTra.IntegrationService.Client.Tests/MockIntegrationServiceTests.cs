/*
 * Runs each job of MockIntegrationService, which takes the Entities folder under the test output
 * directory, so no network is involved. The Agreement rows C1 and C2 found there are what the
 * filter and conversion tests count on. SendData answers each row with its own outcome, and the
 * last test checks that invalid parameters throw.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;
using Xunit;
using static FENSANIX.DalviTra.IntegrationService.Client.Tests.Inputs;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

public sealed class MockIntegrationServiceTests
{
    /// <summary>
    /// xUnit builds the class for each test, so every test gets a new service over the same folder.
    /// </summary>
    private readonly IIntegrationService _service = new MockIntegrationService(Path.Combine(AppContext.BaseDirectory, "Entities"));

    [Fact]
    public void GetData_filters_the_rows_and_adds_the_key()
    {
        var p = Read("Agreement", "Stato", "Prezzo");
        // The filter name is lower case while the attributes are asked for as Stato and Prezzo, so
        // matching ignores case.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "stato", Operator = GetDataFilterOperator.Equal, Values = new object[] { "B" } } };

        var row = Assert.Single(_service.GetData(p).Items);

        // idconvenzione and idrigaconvenzione were not asked for; they are added as the key of
        // Agreement, and all keys come back lower case.
        Assert.Equal(new Dictionary<string, string> { ["stato"] = "B", ["prezzo"] = "7", ["idconvenzione"] = "C2", ["idrigaconvenzione"] = "1" }, row);

        // Every key column is added once, when any of them is not asked for.
        p.EntityAttributes = new[] { "idrigaconvenzione", "stato" };
        // Asking for idrigaconvenzione alone still adds idconvenzione, and each key appears once.
        Assert.Equal(new Dictionary<string, string> { ["idrigaconvenzione"] = "1", ["stato"] = "B", ["idconvenzione"] = "C2" }, Assert.Single(_service.GetData(p).Items));

        // Each filter keeps only the rows that passed the filters before it.
        p.SearchFilters = new[]
        {
            new GetDataSearchFilter { Name = "stato", Operator = GetDataFilterOperator.Equal, Values = new object[] { "Z" } },
            new GetDataSearchFilter { Name = "idconvenzione", Operator = GetDataFilterOperator.Equal, Values = new object[] { "C1" } }
        };
        // Stato Z keeps no rows, so the idconvenzione filter finds nothing, although C1 exists.
        Assert.Empty(_service.GetData(p).Items);

        // A NotEqual row is kept once, when it differs from every value.
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = "idconvenzione", Operator = GetDataFilterOperator.NotEqual, Values = new object[] { "C1", "C3" } } };
        // C1 is dropped because it equals one of the values, and C3 matches no row.
        Assert.Equal(new[] { "C2" }, _service.GetData(p).Items.Select(i => i["idconvenzione"]));
    }

    [Fact]
    public void GetData_of_T_converts_the_italian_values()
    {
        // RawResponse holds 12,5 as text, while Items holds the converted decimal.
        var result = _service.GetData<IAgreement>(Read("Agreement", "idconvenzione", "prezzo", "data_pres"));

        Assert.Equal(new decimal?[] { 12.5m, 7m }, result.Items.Select(i => i.prezzo));
        Assert.Equal(new DateTime(2026, 3, 15), result.Items.Last().data_pres);
        Assert.Contains("\"prezzo\": \"12,5\"", result.RawResponse);
    }

    [Fact]
    public void SendData_answers_each_row_with_its_override()
    {
        var items = new List<IDictionary<string, object>>
        {
            new Dictionary<string, object> { ["idconvenzione"] = "C1" },
            new Dictionary<string, object> { ["idconvenzione"] = "C2" }
        };

        var result = _service.SendData(new SendDataParameters { EntityName = "Agreement", Items = items });

        // One Ok row and one Ko row give the overall status Ko here, whereas the Azure service
        // answers a mixed result with Wr.
        Assert.Equal(SendDataStatus.Ko, result.OverallStatus);
        Assert.Equal(new[] { SendDataStatus.Ok, SendDataStatus.Ko }, result.Items.Select(i => i.Status));
        // The message of the Ok row is the empty string, not null.
        Assert.Equal(new[] { "", "Rejected" }, result.Items.Select(i => i.Message));
    }

    [Fact]
    public void SendData_of_T_keys_the_items_by_their_properties()
    {
        var result = _service.SendData(new SendDataParameters<Account>
        {
            EntityName = "Account", Items = new[] { new Account { ID_CLIENTE = "A1" }, new Account { ID_CLIENTE = "A2" } }
        });

        Assert.Equal(SendDataStatus.Ok, result.OverallStatus);
        // The operations are checked in item order: C for A1 and U for A2.
        Assert.Equal(new[] { SendDataOperation.C, SendDataOperation.U }, result.Items.Select(i => i.Operation));
    }

    [Fact]
    public void CreatePurchaseOrder_answers_each_line()
    {
        // Each of the two lines gets its own answer, while the Azure service answers the whole
        // order with one item.
        var result = _service.CreatePurchaseOrder(PurchaseOrder(("PO1", null), ("PO2", null)));

        Assert.Equal(2, result.Items.Count(i => i.Status == SendDataStatus.Ok));
    }

    [Fact]
    public void CreatePurchaseOrderReceipt_answers_each_order()
    {
        var result = _service.CreatePurchaseOrderReceipt(Receipt("PO1", "PO2"));

        // Each receipt line is answered with its PurchId as the LegacyId.
        Assert.Equal(new[] { "PO1", "PO2" }, result.Items.Select(i => i.LegacyId));
    }

    [Fact]
    public void CanClosePurchaseOrder_answers_the_order()
    {
        var item = Assert.Single(_service.CanClosePurchaseOrder(CanClose("PO1")).Items);

        Assert.Equal("PO1", item.LegacyId);
        Assert.True(item.CanClosePO);
    }

    [Fact]
    public void CheckPurchaseOrderReleaseStatus_is_done_for_lines_with_a_SalId()
    {
        // The line with a null SalId is answered false.
        var result = _service.CheckPurchaseOrderReleaseStatus(ReleaseStatus("S1", null));

        Assert.Equal(new[] { true, false }, result.Items.Select(i => i.POReleaseStatusCheck));
    }

    [Fact]
    public void CreateInvoice_answers_each_item()
    {
        var result = _service.CreateInvoice(Invoice("INV1", "INV1"));

        Assert.Equal(new[] { "INV1", "INV1" }, result.Items.Select(i => i.LegacyId));
    }

    [Fact]
    public void SendPunchData_answers_each_punch()
    {
        Assert.Equal(2, _service.SendPunchData(Punch("P1", "P2")).Items.Count);
    }

    [Fact]
    public void SendTrayData_answers_its_task_and_team()
    {
        // One task and one team give two answer items.
        Assert.Equal(2, _service.SendTrayData(Tray("T1", "R1")).Items.Count);
    }

    [Fact]
    public void Arguments_are_checked_before_the_job_runs()
    {
        // A null parameter object throws ArgumentNullException, while present but invalid values
        // such as an empty EntityName throw ArgumentException.
        Assert.Throws<ArgumentNullException>(() => _service.CreateInvoice(null));
        Assert.Throws<ArgumentNullException>(() => _service.GetData(null));
        Assert.Throws<ArgumentException>(() => _service.GetData(Read("", "stato")));
        // GetData<T> without EntityAttributes throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => _service.GetData<IAgreement>(new GetDataParameters { EntityName = "Agreement" }));
        Assert.Throws<ArgumentException>(() => _service.SendData(new SendDataParameters { Items = new List<IDictionary<string, object>>() }));
        Assert.Throws<ArgumentNullException>(() => _service.SendData(new SendDataParameters<Account> { EntityName = "Account" }));
        // Without a Company, the parameters are invalid and throw ArgumentException.
        Assert.Throws<ArgumentException>(() => _service.CanClosePurchaseOrder(new CanClosePurchaseOrderParameters { PurchID = "PO1" }));
    }
}
