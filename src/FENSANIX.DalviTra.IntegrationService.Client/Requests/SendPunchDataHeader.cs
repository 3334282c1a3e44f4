using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta l'Header del DTO per la richiesta del servizio "SendData", relativa ai Punch,
    ///   richiesta anch'essa chiamata "SendData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "PunchHeader")]
    [XmlRoot("PunchHeader")]
    public sealed class SendPunchDataHeader {
        /// <summary>
        ///   Data del Punch.
        /// </summary>
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }

        /// <summary>
        ///   Matricola.
        /// </summary>
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }

        #region Object Fields
        /// <summary>
        /// Unlike the scalar fields, this list's SerializeAs has no Attribute = true, so RestSharp
        /// writes it as nested content rather than as an attribute. Each entry is a
        /// SendPunchDataNode serialized under its own PunchInfo name.
        /// </summary>
        [XmlAttribute("RemoveMe")]
        [SerializeAs(Name = "RemoveMe")]
        public IList<SendPunchDataNode> RemoveMe { get; set; }
        #endregion
    }
}
