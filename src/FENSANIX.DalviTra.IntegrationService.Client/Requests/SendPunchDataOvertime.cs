using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il nodo (previsto) del DTO per la richiesta del servizio "SendData", 
    ///   relativa ai Punch, richiesta anch'essa chiamata "SendData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "PunchInfoOvertime")]
    [XmlRoot("PunchInfoOvertime")]
    public sealed class SendPunchDataOvertime {
        /// <summary>
        ///   Data del Punch.
        /// </summary>
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }

        /// <summary>
        ///   Minuti di straordinario.
        /// </summary>
        [XmlAttribute("MINUTI_STRAORDINARIO")]
        [SerializeAs(Name = "MINUTI_STRAORDINARIO", Attribute = true)]
        public string MinutiStraordinario { get; set; }

        /// <summary>
        ///   Matricola.
        /// </summary>
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }

        /// <summary>
        ///   Tipo di straordinario.
        /// </summary>
        [XmlAttribute("TIPO_STRAORDINARIO")]
        [SerializeAs(Name = "TIPO_STRAORDINARIO", Attribute = true)]
        public string TipoStraordinario { get; set; }
    }
}
