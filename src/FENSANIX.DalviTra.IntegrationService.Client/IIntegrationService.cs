/*
 * Declares eleven methods, each taking its own parameters type and returning its own result type.
 * GetData and SendData each have an untyped overload that works on dictionaries, and a generic
 * overload whose TItem must be a reference type.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;

namespace FENSANIX.DalviTra.IntegrationService.Client
{
    /// <summary>
    ///     The operations offered by the Integration Service.
    /// </summary>
    public interface IIntegrationService
    {
        CanClosePurchaseOrderResult CanClosePurchaseOrder(CanClosePurchaseOrderParameters p);

        CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatus(CheckPurchaseOrderReleaseStatusParameters p);

        CreateInvoiceResult CreateInvoice(CreateInvoiceParameters p);

        CreatePurchaseOrderResult CreatePurchaseOrder(CreatePurchaseOrderParameters p);

        CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceipt(CreatePurchaseOrderReceiptParameters p);

        GetDataResult GetData(GetDataParameters p);

        GetDataResult<TItem> GetData<TItem>(GetDataParameters p) where TItem : class;

        SendDataResult SendData(SendDataParameters p);

        /// <summary>
        /// SendDataParameters derives from SendDataParameters of string-to-object dictionaries, so
        /// both SendData overloads share the same settings. The untyped one also has
        /// IgnoredAttributes.
        /// </summary>
        SendDataResult SendData<TItem>(SendDataParameters<TItem> p) where TItem : class;

        SendPunchDataResult SendPunchData(SendPunchDataParameters p);

        SendTrayDataResult SendTrayData(SendTrayDataParameters p);
    }
}
