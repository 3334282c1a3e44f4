/*
 * Sends a payload as the text of a single updates element under a SendData root. Markup in the
 * string is escaped, not nested.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("SendData")]
    [SerializeAs(Name = "SendData")]
    public sealed class SendDataRequest
    {
        [XmlElement("updates")]
        [SerializeAs(Name = "updates")]
        public string Updates { get; set; }
    }
}
