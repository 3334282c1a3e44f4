/*
 * Wraps a tray payload as the text of one Entity element under a SendData root. Markup in it is
 * escaped rather than nested.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("SendData")]
    [SerializeAs(Name = "SendData")]
    public sealed class SendTrayDataRequest
    {
        [XmlElement("Entity")]
        [SerializeAs(Name = "Entity")]
        public string Entity { get; set; }
    }
}
