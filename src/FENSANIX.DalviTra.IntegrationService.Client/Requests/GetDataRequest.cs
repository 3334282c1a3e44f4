/*
 * Describes the GetData request: GetDataRequest serializes, for both XmlSerializer and RestSharp,
 * to a GetData root with three string elements, while the internal filter classes give the JSON
 * shape of a search filter whose operator text comes from FilterMappings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il DTO per la richiesta del servizio "GetData", 
    ///   richiesta anch'essa chiamata "GetData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "GetData")]
    [XmlRoot("GetData")]
    public sealed class GetDataRequest {
        [XmlElement("inEntityName")]
        [SerializeAs(Name = "inEntityName")]
        public string EntityName { get; set; }

        [XmlElement("inEntityAttributes")]
        [SerializeAs(Name = "inEntityAttributes")]
        public string EntityAttributes { get; set; }

        [XmlElement("inUpdatedFilter")]
        [SerializeAs(Name = "inUpdatedFilter")]
        public string UpdatedFilter { get; set; }
    }

    /// <summary>
    /// Wraps the filters so the JSON is one object holding a "filter" array, e.g.
    /// {"filter":[{"Name":"X","Operator":"eq","Value":[1]}]}.
    /// </summary>
    internal sealed class GetDataSearchFilters {
        [JsonProperty("filter")]
        public IEnumerable<GetDataSearchFilter> Filters { get; set; }
    }

    internal sealed class GetDataSearchFilter {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Operator")]
        public string Operator { get; set; }

        /// <summary>
        /// Written as a JSON array under the singular name "Value", even when it holds one value.
        /// </summary>
        [JsonProperty("Value")]
        public IEnumerable<Object> Values { get; set; }

        /// <summary>
        /// Gives each operator its short code, e.g. GreaterThanOrEqual becomes "ge"; the field is
        /// static and writable, so every user shares any change to it.
        /// </summary>
        public static Dictionary<GetDataFilterOperator, string> FilterMappings = new Dictionary<GetDataFilterOperator, string> {
            { GetDataFilterOperator.Equal, "eq" },
            { GetDataFilterOperator.GreaterThan, "gt" },
            { GetDataFilterOperator.GreaterThanOrEqual, "ge" },
            { GetDataFilterOperator.LessThan, "lt" },
            { GetDataFilterOperator.LessThanOrEqual, "le" },
            { GetDataFilterOperator.NotEqual, "ne" }
        };
    }
}
