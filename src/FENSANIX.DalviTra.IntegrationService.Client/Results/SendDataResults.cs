/*
 * Gives every operation a result type, derived from AbstractSendDataResult over its own item type,
 * and an item type derived from AbstractSendDataItem. As a result, all of them share the overall
 * status and message, the per-item status, operation, ids and message, and the raw trace. Most of
 * these types add nothing of their own.
 */
namespace FENSANIX.DalviTra.IntegrationService.Client.Results
{
    public sealed class SendDataResult : AbstractSendDataResult<SendDataItem>
    {
    }

    public sealed class SendDataItem : AbstractSendDataItem
    {
    }

    public sealed class CanClosePurchaseOrderResult : AbstractSendDataResult<CanClosePurchaseOrderItem>
    {
    }

    /// <summary>
    /// Shares its name with the request item in Requests.Standard, and only the namespace tells
    /// them apart, so code that uses both must qualify one of them.
    /// </summary>
    public sealed class CanClosePurchaseOrderItem : AbstractSendDataItem
    {
        /// <summary>
        /// This is a bool, so it reads false both when the answer was no and when it was never set.
        /// </summary>
        public bool CanClosePO { get; set; }
    }

    public sealed class CheckPurchaseOrderReleaseStatusResult : AbstractSendDataResult<CheckPurchaseOrderReleaseStatusItem>
    {
    }

    public sealed class CheckPurchaseOrderReleaseStatusItem : AbstractSendDataItem
    {
        public bool POReleaseStatusCheck { get; set; }
    }

    public sealed class CreateInvoiceResult : AbstractSendDataResult<CreateInvoiceItem>
    {
    }

    public sealed class CreateInvoiceItem : AbstractSendDataItem
    {
    }

    public sealed class CreatePurchaseOrderResult : AbstractSendDataResult<CreatePurchaseOrderItem>
    {
    }

    public sealed class CreatePurchaseOrderItem : AbstractSendDataItem
    {
    }

    public sealed class CreatePurchaseOrderReceiptResult : AbstractSendDataResult<CreatePurchaseOrderReceiptItem>
    {
    }

    public sealed class CreatePurchaseOrderReceiptItem : AbstractSendDataItem
    {
    }

    public sealed class SendPunchDataResult : AbstractSendDataResult<SendPunchDataItem>
    {
    }

    public sealed class SendPunchDataItem : AbstractSendDataItem
    {
    }

    public sealed class SendTrayDataResult : AbstractSendDataResult<SendTrayDataItem>
    {
    }

    public sealed class SendTrayDataItem : AbstractSendDataItem
    {
    }
}
