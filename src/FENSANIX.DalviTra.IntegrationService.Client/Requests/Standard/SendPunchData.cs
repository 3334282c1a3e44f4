/*
 * Models punch data in three levels: a PunchHeader holds PunchInfo entries, and each PunchInfo
 * holds PunchInfoOvertime entries, with all scalar values as text attributes. SendPunchDataRequest
 * carries a payload as one Entity string under a SendData root, the same root name the other
 * SendData requests use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("PunchHeader")]
    [SerializeAs(Name = "PunchHeader")]
    public sealed class SendPunchDataHeader
    {
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }
        /// <summary>
        /// For RestSharp, SerializeAs here has no Attribute flag, so the list goes out as an
        /// element named RemoveMe rather than as an attribute.
        /// </summary>
        [XmlAttribute("RemoveMe")]
        [SerializeAs(Name = "RemoveMe")]
        public IList<SendPunchDataNode> RemoveMe { get; set; }
    }

    [Serializable]
    [XmlRoot("PunchInfo")]
    [SerializeAs(Name = "PunchInfo")]
    public sealed class SendPunchDataNode
    {
        [XmlAttribute("ABSENCE_CODE")]
        [SerializeAs(Name = "ABSENCE_CODE", Attribute = true)]
        public string AbsenceCode { get; set; }
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }
        [XmlAttribute("LEGACY")]
        [SerializeAs(Name = "LEGACY", Attribute = true)]
        public string Legacy { get; set; }
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }
        /// <summary>
        /// MinutiIntervento is text, so a count of minutes must already be formatted by the caller,
        /// for example "90".
        /// </summary>
        [XmlAttribute("MINUTI_INTERVENTO")]
        [SerializeAs(Name = "MINUTI_INTERVENTO", Attribute = true)]
        public string MinutiIntervento { get; set; }
        [XmlAttribute("RemoveMe")]
        [SerializeAs(Name = "RemoveMe")]
        public IList<SendPunchDataOvertime> RemoveMe { get; set; }
    }

    [Serializable]
    [XmlRoot("PunchInfoOvertime")]
    [SerializeAs(Name = "PunchInfoOvertime")]
    public sealed class SendPunchDataOvertime
    {
        /// <summary>
        /// DATA and MATRICOLA appear at each of the three levels, and nothing here keeps them
        /// equal; each level writes whatever its own property holds.
        /// </summary>
        [XmlAttribute("DATA")]
        [SerializeAs(Name = "DATA", Attribute = true)]
        public string Data { get; set; }
        [XmlAttribute("MATRICOLA")]
        [SerializeAs(Name = "MATRICOLA", Attribute = true)]
        public string Matricola { get; set; }
        [XmlAttribute("MINUTI_STRAORDINARIO")]
        [SerializeAs(Name = "MINUTI_STRAORDINARIO", Attribute = true)]
        public string MinutiStraordinario { get; set; }
        [XmlAttribute("TIPO_STRAORDINARIO")]
        [SerializeAs(Name = "TIPO_STRAORDINARIO", Attribute = true)]
        public string TipoStraordinario { get; set; }
    }

    /// <summary>
    /// Shares the SendData root name with SendDataRequest but carries an Entity element instead of
    /// updates, so the two shapes differ below the root.
    /// </summary>
    [Serializable]
    [XmlRoot("SendData")]
    [SerializeAs(Name = "SendData")]
    public sealed class SendPunchDataRequest
    {
        [XmlElement("Entity")]
        [SerializeAs(Name = "Entity")]
        public string Entity { get; set; }
    }
}
