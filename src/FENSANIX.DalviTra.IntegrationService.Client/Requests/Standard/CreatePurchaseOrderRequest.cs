/*
 * Wraps a payload in a Create root as the text of one Entity element. Markup placed in that string
 * is written escaped, not nested.
 */
using System;
using System.Xml.Serialization;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("Create")]
    [SerializeAs(Name = "Create")]
    public sealed class CreatePurchaseOrderRequest
    {
        [XmlElement("Entity")]
        [SerializeAs(Name = "Entity")]
        public string Entity { get; set; }
    }
}
