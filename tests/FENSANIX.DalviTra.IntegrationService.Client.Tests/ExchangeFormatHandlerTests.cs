/*
 * Checks ExchangeFormatHandler without any service: Serialize turns rows or typed items into an
 * XML document with one item element per row, and Deserialize reads such a document back into
 * dictionaries or typed items. The expected strings fix the Italian value format that both
 * directions share, with a decimal comma and dates written day/month/year.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Core;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using Xunit;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

public sealed class ExchangeFormatHandlerTests
{
    [Fact]
    public void Serialize_writes_italian_values_and_leaves_out_nulls_and_ignored_attributes()
    {
        IDictionary<string, object> row = new Dictionary<string, object>
        {
            ["Code"] = "A", ["Amount"] = 12.5m, ["Day"] = new DateTime(2026, 12, 1, 8, 30, 0), ["Done"] = true, ["Note"] = null, ["Secret"] = "x"
        };

        // The empty second row is still counted in RowCount and becomes an empty item element;
        // Note is left out because it is null, and Secret because it is ignored.
        var result = ExchangeFormatHandler.Serialize("Item", new[] { row, new Dictionary<string, object>() }, new HashSet<string> { "Secret" });

        Assert.Equal(2, result.RowCount);
        // Amount 12.5 is written as 12,5, and true is written as lower-case true.
        Assert.Equal("<Item><item Code=\"A\" Amount=\"12,5\" Day=\"01/12/2026 08:30:00\" Done=\"true\" /><item /></Item>", result.Message);
    }

    [Fact]
    public void Serialize_of_T_writes_the_public_properties()
    {
        // ID_CLIENTE_DYN is ignored, and the other Account properties are null, so only ID_CLIENTE
        // and DATA_AGG are written.
        var result = ExchangeFormatHandler.Serialize("Account", new[] { new Account { ID_CLIENTE = "A1", DATA_AGG = new DateTime(2026, 1, 2) } }, new HashSet<string> { "ID_CLIENTE_DYN" });

        Assert.Equal("<Account><item ID_CLIENTE=\"A1\" DATA_AGG=\"02/01/2026 00:00:00\" /></Account>", result.Message);
    }

    [Fact]
    public void Deserialize_gives_every_expected_attribute_and_the_overall_outcome()
    {
        var overall = new Dictionary<string, string>();

        // The attributes of the root element fill the overall dictionary under lower-case names.
        var rows = ExchangeFormatHandler.Deserialize(
            "<Item STATUS=\"WR\" message=\"1 failed\"><item IdLegacy=\"A\" extra=\"x\" /><item /></Item>", new[] { "idlegacy", "Message" }, overall).ToList();

        Assert.Equal(new Dictionary<string, string> { ["status"] = "WR", ["message"] = "1 failed" }, overall);
        // IDLEGACY finds the value stored under idlegacy, so lookups in the row dictionary ignore
        // case.
        Assert.Equal("A", rows[0]["IDLEGACY"]);
        Assert.Equal("x", rows[0]["extra"]);
        // Expected attributes missing from an item are still present as keys with null values, and
        // unexpected ones such as extra are kept too.
        Assert.Null(rows[0]["message"]);
        Assert.Equal(new[] { "idlegacy", "message" }, rows[1].Keys);
    }

    [Fact]
    public void Deserialize_of_T_converts_italian_decimals_and_dates()
    {
        var items = ExchangeFormatHandler.Deserialize<IPurchaseOrder>(
            "<PurchaseOrder><item numero_oda=\"PO1\" prezzo=\"1234,5\" /><item numero_oda=\"PO2\" /></PurchaseOrder>", new[] { "numero_oda", "prezzo" }).ToList();
        var agreement = ExchangeFormatHandler.Deserialize<IAgreement>("<A><item data_pres=\"15/03/2026 10:20:30\" /></A>", new[] { "data_pres" }).Single();

        Assert.Equal(new[] { "PO1", "PO2" }, items.Select(i => i.numero_oda));
        // A missing prezzo becomes null in the decimal? property instead of failing.
        Assert.Equal(new decimal?[] { 1234.5m, null }, items.Select(i => i.prezzo));
        Assert.Equal(new DateTime(2026, 3, 15, 10, 20, 30), agreement.data_pres);
    }
}
