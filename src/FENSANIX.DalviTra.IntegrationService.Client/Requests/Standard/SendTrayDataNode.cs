/*
 * Describes a Tray element with text attributes such as WorkCode, TechnicalStatus and the start
 * and end dates, plus two child lists of team items and tray items. Each member carries matching
 * XmlSerializer and RestSharp names, so a rename must change both strings. All scalar values are
 * strings and are written exactly as the caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("Tray")]
    [SerializeAs(Name = "Tray")]
    public sealed class SendTrayDataNode
    {
        [XmlAttribute("CostCenterResponsibleOffice")]
        [SerializeAs(Name = "CostCenterResponsibleOffice", Attribute = true)]
        public string CostCenterResponsibleOffice { get; set; }
        [XmlAttribute("Object")]
        [SerializeAs(Name = "Object", Attribute = true)]
        public string Object { get; set; }
        [XmlAttribute("Origin")]
        [SerializeAs(Name = "Origin", Attribute = true)]
        public string Origin { get; set; }
        /// <summary>
        /// Both lists use SerializeAs without the Attribute flag, so RestSharp writes them as
        /// elements named RemoveMeTeamItems and RemoveMeTrayItems rather than as attributes.
        /// </summary>
        [XmlAttribute("RemoveMeTeamItems")]
        [SerializeAs(Name = "RemoveMeTeamItems")]
        public IList<SendTrayDataTeamItem> RemoveMeTeamItems { get; set; }
        [XmlAttribute("RemoveMeTrayItems")]
        [SerializeAs(Name = "RemoveMeTrayItems")]
        public IList<SendTrayDataTrayItem> RemoveMeTrayItems { get; set; }
        [XmlAttribute("SubProjectCode")]
        [SerializeAs(Name = "SubProjectCode", Attribute = true)]
        public string SubProjectCode { get; set; }
        [XmlAttribute("TechnicalStatus")]
        [SerializeAs(Name = "TechnicalStatus", Attribute = true)]
        public string TechnicalStatus { get; set; }
        [XmlAttribute("WorkCode")]
        [SerializeAs(Name = "WorkCode", Attribute = true)]
        public string WorkCode { get; set; }
        /// <summary>
        /// The start and end dates are plain strings with no ordering check, so a WorkEndDate
        /// earlier than WorkStartDate passes through unchanged.
        /// </summary>
        [XmlAttribute("WorkEndDate")]
        [SerializeAs(Name = "WorkEndDate", Attribute = true)]
        public string WorkEndDate { get; set; }
        [XmlAttribute("WorkOwner")]
        [SerializeAs(Name = "WorkOwner", Attribute = true)]
        public string WorkOwner { get; set; }
        [XmlAttribute("WorkStartDate")]
        [SerializeAs(Name = "WorkStartDate", Attribute = true)]
        public string WorkStartDate { get; set; }
    }
}
