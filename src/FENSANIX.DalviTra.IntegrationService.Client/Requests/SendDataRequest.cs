using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il DTO per la richiesta del servizio "SendData", 
    ///   richiesta anch'essa chiamata "SendData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "SendData")]
    [XmlRoot("SendData")]
    public sealed class SendDataRequest {
        #region Fields
        /// <summary>
        /// Serialized as a child element, not an attribute. The root name SendData is also used by
        /// the Punch and Tray requests, which carry an Entity element instead.
        /// </summary>
        [XmlElement("updates")]
        [SerializeAs(Name = "updates")]
        public string Updates { get; set; }
        #endregion
    }
}
