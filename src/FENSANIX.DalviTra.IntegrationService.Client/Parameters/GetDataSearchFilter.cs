/*
 * One named filter condition in a data query: a field name, an operator and a list of values whose
 * element types are decided only at run time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class GetDataSearchFilter
    {
        [DataMember(Name = "name", Order = 0)]
        [Required]
        public String Name { get; set; }

        /// <summary>
        /// StringEnumConverter makes Newtonsoft.Json write the operator as its enum name rather
        /// than its number.
        /// </summary>
        [DataMember(Name = "operator", Order = 1)]
        [Required]
        [JsonConverter(typeof(StringEnumConverter))]
        public GetDataFilterOperator Operator { get; set; }

        [DataMember(Name = "values", Order = 2)]
        [Required]
        public IList<Object> Values { get; set; }
    }
}
