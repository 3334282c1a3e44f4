/*
 * Describes one tray item as a flat set of string attributes on a TrayItem XML element. Each
 * property carries two matching mappings, one for System.Xml.Serialization and one for RestSharp,
 * so the same element and attribute names come out whichever serializer writes it. Every value is
 * a string, including the task dates and status, so callers format values before assigning them.
 * Ten numbered name/value slots carry free-form parameters.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    /// <summary>
    /// XmlRoot and SerializeAs must name the same element; changing one without the other makes the
    /// two serializers disagree on the root name.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "TrayItem")]
    [SerializeAs(Name = "TrayItem")]
    public sealed class SendTrayDataTrayItem
    {
        /// <summary>
        /// Attribute names come from these mappings, not from the property name. XmlSerializer
        /// leaves out an attribute whose value is null.
        /// </summary>
        [XmlAttribute(AttributeName = "AssetId")] 
        [SerializeAs(Name = "AssetId", Attribute = true)] 
        public String AssetId { get; set; }

        [XmlAttribute(AttributeName = "CommercialTaskCode")]
        [SerializeAs(Name = "CommercialTaskCode", Attribute = true)] 
        public String CommercialTaskCode { get; set; }

        /// <summary>
        /// ParameterNameN pairs with ParameterValueN only by its number; nothing checks that a name
        /// has a value or that a value has a name.
        /// </summary>
        [XmlAttribute(AttributeName = "ParameterName1")]
        [SerializeAs(Name = "ParameterName1", Attribute = true)] 
        public String ParameterName1 { get; set; }

        /// <summary>
        /// Declaration order puts slot 10 between slots 1 and 2. XML attribute order carries no
        /// meaning, so this does not change how the item is read.
        /// </summary>
        [XmlAttribute(AttributeName = "ParameterName10")]
        [SerializeAs(Name = "ParameterName10", Attribute = true)] 
        public String ParameterName10 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName2")]
        [SerializeAs(Name = "ParameterName2", Attribute = true)] 
        public String ParameterName2 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName3")]
        [SerializeAs(Name = "ParameterName3", Attribute = true)] 
        public String ParameterName3 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName4")]
        [SerializeAs(Name = "ParameterName4", Attribute = true)] 
        public String ParameterName4 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName5")]
        [SerializeAs(Name = "ParameterName5", Attribute = true)] 
        public String ParameterName5 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName6")]
        [SerializeAs(Name = "ParameterName6", Attribute = true)] 
        public String ParameterName6 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName7")]
        [SerializeAs(Name = "ParameterName7", Attribute = true)] 
        public String ParameterName7 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName8")]
        [SerializeAs(Name = "ParameterName8", Attribute = true)] 
        public String ParameterName8 { get; set; }

        [XmlAttribute(AttributeName = "ParameterName9")]
        [SerializeAs(Name = "ParameterName9", Attribute = true)] 
        public String ParameterName9 { get; set; }

        /// <summary>
        /// ParameterValue1 holds the value for the name stored in ParameterName1.
        /// </summary>
        [XmlAttribute(AttributeName = "ParameterValue1")]
        [SerializeAs(Name = "ParameterValue1", Attribute = true)] 
        public String ParameterValue1 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue10")]
        [SerializeAs(Name = "ParameterValue10", Attribute = true)] 
        public String ParameterValue10 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue2")]
        [SerializeAs(Name = "ParameterValue2", Attribute = true)] 
        public String ParameterValue2 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue3")]
        [SerializeAs(Name = "ParameterValue3", Attribute = true)] 
        public String ParameterValue3 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue4")]
        [SerializeAs(Name = "ParameterValue4", Attribute = true)] 
        public String ParameterValue4 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue5")]
        [SerializeAs(Name = "ParameterValue5", Attribute = true)] 
        public String ParameterValue5 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue6")]
        [SerializeAs(Name = "ParameterValue6", Attribute = true)] 
        public String ParameterValue6 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue7")]
        [SerializeAs(Name = "ParameterValue7", Attribute = true)] 
        public String ParameterValue7 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue8")]
        [SerializeAs(Name = "ParameterValue8", Attribute = true)] 
        public String ParameterValue8 { get; set; }

        [XmlAttribute(AttributeName = "ParameterValue9")]
        [SerializeAs(Name = "ParameterValue9", Attribute = true)] 
        public String ParameterValue9 { get; set; }

        /// <summary>
        /// TaskCloseDate and TaskStartDate are plain strings, so no date format is imposed here,
        /// and the assigned text is written as is.
        /// </summary>
        [XmlAttribute(AttributeName = "TaskCloseDate")]
        [SerializeAs(Name = "TaskCloseDate", Attribute = true)] 
        public String TaskCloseDate { get; set; }

        [XmlAttribute(AttributeName = "TaskStartDate")]
        [SerializeAs(Name = "TaskStartDate", Attribute = true)] 
        public String TaskStartDate { get; set; }

        /// <summary>
        /// TaskStatus is also free text, with no set of allowed values in this type.
        /// </summary>
        [XmlAttribute(AttributeName = "TaskStatus")]
        [SerializeAs(Name = "TaskStatus", Attribute = true)] 
        public String TaskStatus { get; set; }

        [XmlAttribute(AttributeName = "TechnicalTaskCode")]
        [SerializeAs(Name = "TechnicalTaskCode", Attribute = true)] 
        public String TechnicalTaskCode { get; set; }
    }
}
