/*
 * Defines the GetData request, whose three string elements are written in a fixed order. It also
 * defines the JSON shapes for a list of search filters and the short operator codes they use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using RestSharp.Serializers;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    [Serializable]
    [XmlRoot("GetData")]
    [SerializeAs(Name = "GetData")]
    public sealed class GetDataRequest
    {
        /// <summary>
        /// Once any member sets an XmlElement Order, XmlSerializer requires every serialized member
        /// to have one. Order and the RestSharp Index make the output inEntityName,
        /// inEntityAttributes, inUpdatedFilter, whatever the declaration order.
        /// </summary>
        [XmlElement("inEntityAttributes", Order = 2)]
        [SerializeAs(Name = "inEntityAttributes", Index = 2)]
        public string EntityAttributes { get; set; }

        [XmlElement("inEntityName", Order = 1)]
        [SerializeAs(Name = "inEntityName", Index = 1)]
        public string EntityName { get; set; }

        [XmlElement("inUpdatedFilter", Order = 3)]
        [SerializeAs(Name = "inUpdatedFilter", Index = 3)]
        public string UpdatedFilter { get; set; }
    }

    internal sealed class GetDataSearchFilter
    {
        /// <summary>
        /// Maps each operator to its short code, for example GreaterThanOrEqual to "ge". Operator
        /// itself is a plain string.
        /// </summary>
        public static Dictionary<GetDataFilterOperator, string> FilterMappings = new Dictionary<GetDataFilterOperator, string>
        {
            { GetDataFilterOperator.Equal, "eq" },
            { GetDataFilterOperator.GreaterThan, "gt" },
            { GetDataFilterOperator.GreaterThanOrEqual, "ge" },
            { GetDataFilterOperator.LessThan, "lt" },
            { GetDataFilterOperator.LessThanOrEqual, "le" },
            { GetDataFilterOperator.NotEqual, "ne" }
        };

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Operator")]
        public string Operator { get; set; }

        /// <summary>
        /// Serialized under the JSON name Value as an array. For example, Name "X", Operator "eq"
        /// and Values [5] give {"Name":"X","Operator":"eq","Value":[5]}.
        /// </summary>
        [JsonProperty("Value")]
        public IEnumerable<object> Values { get; set; }
    }

    internal sealed class GetDataSearchFilters
    {
        [JsonProperty("filter")]
        public IEnumerable<GetDataSearchFilter> Filters { get; set; }
    }
}
