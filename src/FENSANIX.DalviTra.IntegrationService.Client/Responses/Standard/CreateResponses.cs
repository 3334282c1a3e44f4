/*
 * Defines four responses that read a Result element into a string, mapped the same way for
 * XmlSerializer and RestSharp, and hand that string back from GetResult. The classes differ only
 * in their names.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Standard
{
    // Responses of the Create operations, whose result is the element Result like CreatePurchaseOrderResponse.

    [Serializable]
    public sealed class CanClosePurchaseOrderResponse : AbstractSendDataResponse
    {
        /// <summary>
        /// XmlSerializer reads Result only as a child element, so a Result given as an attribute is
        /// not picked up.
        /// </summary>
        [XmlElement(ElementName = "Result")]
        [SerializeAs(Name = "Result")]
        public string Result { get; set; }

        /// <summary>
        /// Returns the text as read, without parsing it. It stays null when the response had no
        /// Result element.
        /// </summary>
        public override string GetResult()
        {
            return Result;
        }
    }

    [Serializable]
    public sealed class CheckPurchaseOrderReleaseStatusResponse : AbstractSendDataResponse
    {
        [XmlElement(ElementName = "Result")]
        [SerializeAs(Name = "Result")]
        public string Result { get; set; }

        public override string GetResult()
        {
            return Result;
        }
    }

    [Serializable]
    public sealed class CreateInvoiceResponse : AbstractSendDataResponse
    {
        [XmlElement(ElementName = "Result")]
        [SerializeAs(Name = "Result")]
        public string Result { get; set; }

        public override string GetResult()
        {
            return Result;
        }
    }

    [Serializable]
    public sealed class CreatePurchaseOrderReceiptResponse : AbstractSendDataResponse
    {
        [XmlElement(ElementName = "Result")]
        [SerializeAs(Name = "Result")]
        public string Result { get; set; }

        public override string GetResult()
        {
            return Result;
        }
    }
}
