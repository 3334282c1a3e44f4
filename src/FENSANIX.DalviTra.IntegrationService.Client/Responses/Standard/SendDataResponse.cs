/*
 * Defines XML envelopes for SendData replies. SendDataResponse exposes its Result element text
 * through GetResult, as declared on the abstract base that the other standard responses also
 * extend. SendDataOverallResult and SendDataOverall model an Overall element with Status and
 * Message.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Standard
{
    /// <summary>
    ///     Response Envelope using the xml schemas as defined in the WSDL file
    /// </summary>
    [XmlRoot(ElementName = "SendDataResponse")]
    [SerializeAs(Name = "SendDataResponse")]
    [Serializable]
    public sealed class SendDataResponse : AbstractSendDataResponse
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
    public sealed class SendDataOverallResult
    {
        [XmlElement(ElementName = "Overall")]
        [SerializeAs(Name = "Overall")]
        public SendDataOverall Overall { get; set; }
    }

    [Serializable]
    public sealed class SendDataOverall
    {
        [XmlAttribute(AttributeName = "Status")]
        [SerializeAs(Name = "Status")]
        public string Status { get; set; }

        [XmlAttribute(AttributeName = "Message")]
        [SerializeAs(Name = "Message")]
        public string Message { get; set; }

        /// <summary>
        /// With no XML attribute, XmlSerializer maps this property to a child element named Value
        /// rather than to the element's text.
        /// </summary>
        public string Value { get; set; }
    }

    [Serializable]
    public abstract class AbstractSendDataResponse : IIntegrationResponse
    {
        /// <summary>
        /// Each derived envelope returns the text of whichever element carries its payload, such as
        /// Result or output.
        /// </summary>
        public abstract string GetResult();
    }
}
