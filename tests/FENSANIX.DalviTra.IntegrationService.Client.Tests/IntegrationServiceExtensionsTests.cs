/*
 * Exercises the CreateAccount and CreateWork extension methods over the Standard service of the
 * fixture. Each send is read back by its key through GetData. A send that the service answers as
 * not ok must surface as an IntegrationServiceException carrying the failure summary.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Exceptions;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using Xunit;
using static FENSANIX.DalviTra.IntegrationService.Client.Tests.Inputs;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

public sealed class IntegrationServiceExtensionsTests : IClassFixture<StandIn>
{
    private readonly IIntegrationService _service;

    public IntegrationServiceExtensionsTests(StandIn standIn) => _service = standIn.Standard();

    [Fact]
    public void CreateAccount_stores_the_account()
    {
        var id = NewId("A");

        // A fresh id lets the key filter in ReadBack find only this row.
        _service.CreateAccount(new Account { ID_CLIENTE = id, RAGSOC = "Rossi" });

        Assert.Equal("Rossi", ReadBack("Account", "ID_CLIENTE", id, "RAGSOC"));
    }

    [Fact]
    public void CreateWork_stores_the_work()
    {
        var code = NewId("W");

        _service.CreateWork(new Work { CODICEWORKTECNICO = code, SUBJECT = "Cabling" });

        Assert.Equal("Cabling", ReadBack("Work", "CODICEWORKTECNICO", code, "SUBJECT"));
    }

    [Fact]
    public void A_send_that_is_not_ok_raises_IntegrationServiceException()
    {
        // An empty Work has only null properties, which are left out, so its single row fails and
        // the extension throws instead of returning a result.
        var e = Assert.Throws<IntegrationServiceException>(() => _service.CreateWork(new Work()));

        Assert.Equal("1 of 1 rows failed", e.Message);
    }

    private string ReadBack(string entityName, string keyName, string key, string attribute)
    {
        var p = Read(entityName, attribute);
        p.SearchFilters = new[] { new GetDataSearchFilter { Name = keyName, Operator = GetDataFilterOperator.Equal, Values = new object[] { key } } };
        // The value is looked up under the attribute in its given case, such as RAGSOC, which
        // relies on the row dictionary ignoring key case.
        return Assert.Single(_service.GetData(p).Items)[attribute];
    }
}
