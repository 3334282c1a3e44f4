/*
 * One TeamItem entry, written as an element with ResourceCode and start and end dates as text
 * attributes. The dates pass through as given, with no format or order check.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("TeamItem")]
    [SerializeAs(Name = "TeamItem")]
    public sealed class SendTrayDataTeamItem
    {
        [XmlAttribute("EndDate")]
        [SerializeAs(Name = "EndDate", Attribute = true)]
        public string EndDate { get; set; }
        [XmlAttribute("ResourceCode")]
        [SerializeAs(Name = "ResourceCode", Attribute = true)]
        public string ResourceCode { get; set; }
        [XmlAttribute("StartDate")]
        [SerializeAs(Name = "StartDate", Attribute = true)]
        public string StartDate { get; set; }
    }
}
