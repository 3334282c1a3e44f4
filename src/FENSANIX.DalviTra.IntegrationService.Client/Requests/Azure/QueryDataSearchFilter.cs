/*
 * One column filter for a query request. Each JsonProperty name matches its property, and
 * ColumnCompare, which lacks the attribute, is still serialized by Newtonsoft.Json under its own
 * name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Azure
{
    public sealed class QueryDataSearchFilter
    {
        [JsonProperty(PropertyName = "Column")]
        public string Column { get; set; }

        public string ColumnCompare { get; set; }

        [JsonProperty(PropertyName = "Condition")]
        public int Condition { get; set; }

        [JsonProperty(PropertyName = "Value")]
        public IEnumerable<object> Value { get; set; }
    }
}
