using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il nodo del DTO per la richiesta del servizio "SendData", relativa ai Tray.
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "Tray")]
    [XmlRoot("Tray")]
    public sealed class SendTrayDataNode {
        // Scalar Fields

        /// <summary>
        ///   Origine. 
        ///   Le possibili origini sono: GFA, DalviTra, TR (Trasferimento) sempre in maiuscolo.
        /// </summary>
        [XmlAttribute("Origin")]
        [SerializeAs(Name = "Origin", Attribute = true)]
        public string Origin { get; set; }

        /// <summary>
        ///   Codice SAL.
        /// </summary>
        [XmlAttribute("SubProjectCode")]
        [SerializeAs(Name = "SubProjectCode", Attribute = true)]
        public string SubProjectCode { get; set; }

        /// <summary>
        ///   Obiettivo.
        /// </summary>
        [XmlAttribute("Object")]
        [SerializeAs(Name = "Object", Attribute = true)]
        public string Object { get; set; }

        /// <summary>
        ///   Codice Commessa.
        /// </summary>
        [XmlAttribute("WorkCode")]
        [SerializeAs(Name = "WorkCode", Attribute = true)]
        public string WorkCode { get; set; }

        /// <summary>
        ///   Stato Productivity.
        /// </summary>
        [XmlAttribute("TechnicalStatus")]
        [SerializeAs(Name = "TechnicalStatus", Attribute = true)]
        public string TechnicalStatus { get; set; }

        /// <summary>
        ///   Data Inizio Lavoro.
        /// </summary>
        [XmlAttribute("WorkStartDate")]
        [SerializeAs(Name = "WorkStartDate", Attribute = true)]
        public string WorkStartDate { get; set; }

        /// <summary>
        ///   Data Fine Lavoro.
        /// </summary>
        [XmlAttribute("WorkEndDate")]
        [SerializeAs(Name = "WorkEndDate", Attribute = true)]
        public string WorkEndDate { get; set; }

        /// <summary>
        ///   Codice Ufficio Responsabile Centro di Costo.
        /// </summary>
        [XmlAttribute("CostCenterResponsibleOffice")]
        [SerializeAs(Name = "CostCenterResponsibleOffice", Attribute = true)]
        public string CostCenterResponsibleOffice { get; set; }

        /// <summary>
        ///   Ufficio Titolare Commessa.
        /// </summary>
        [XmlAttribute("WorkOwner")]
        [SerializeAs(Name = "WorkOwner", Attribute = true)]
        public string WorkOwner { get; set; }

        // Object Fields
        [XmlAttribute("RemoveMeTrayItems")]
        [SerializeAs(Name = "RemoveMeTrayItems")]
        public IList<SendTrayDataTrayItem> RemoveMeTrayItems { get; set; }

        /// <summary>
        /// Like the tray list above, RestSharp writes this list as an element named after the
        /// property, because its SerializeAs sets no Attribute flag. All scalar values of the node,
        /// dates and status included, are plain strings, so their text format is fixed wherever the
        /// node is filled.
        /// </summary>
        [XmlAttribute("RemoveMeTeamItems")]
        [SerializeAs(Name = "RemoveMeTeamItems")]
        public IList<SendTrayDataTeamItem> RemoveMeTeamItems { get; set; }
    }
}
