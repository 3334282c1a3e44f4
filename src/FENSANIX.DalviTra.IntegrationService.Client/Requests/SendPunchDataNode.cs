using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il nodo del DTO per la richiesta del servizio "SendData", relativa ai Punch,
    ///   richiesta anch'essa chiamata "SendData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "PunchInfo")]
    [XmlRoot("PunchInfo")]
    public sealed class SendPunchDataNode {
        /// <summary>
        ///   Data del Punch.
        /// </summary>
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }

        /// <summary>
        ///   Durata in minuti dell'intervento.
        /// </summary>
        [XmlAttribute("MINUTI_INTERVENTO")]
        [SerializeAs(Name = "MINUTI_INTERVENTO", Attribute = true)]
        public string MinutiIntervento { get; set; }

        /// <summary>
        ///   Matricola.
        /// </summary>
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }

        /// <summary>
        ///   Legacy (RIC-ECM-BC-DCM).
        /// </summary>
        [XmlAttribute("LEGACY")]
        [SerializeAs(Name = "LEGACY", Attribute = true)]
        public string Legacy { get; set; }

        /// <summary>
        ///   Codice assenza.
        /// </summary>
        [XmlAttribute("ABSENCE_CODE")]
        [SerializeAs(Name = "ABSENCE_CODE", Attribute = true)]
        public string AbsenceCode { get; set; }

        #region Object Fields
        /// <summary>
        /// The second level of nesting is PunchHeader, then PunchInfo, then PunchInfoOvertime. DATA
        /// and MATRICOLA appear at every level as separate strings, and nothing here keeps them
        /// equal to the header's values, so callers must set each copy themselves. As in the
        /// header, SerializeAs lacks Attribute = true, so RestSharp writes the list as nested
        /// content.
        /// </summary>
        [XmlAttribute("RemoveMe")]
        [SerializeAs(Name = "RemoveMe")]
        public IList<SendPunchDataOvertime> RemoveMe { get; set; }
        #endregion
    }
}
