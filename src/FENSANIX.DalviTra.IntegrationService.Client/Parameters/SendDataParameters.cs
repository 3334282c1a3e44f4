/*
 * Carries a send: the required entity name and items, a page size of 100, and raw length limits of
 * int.MaxValue by default. The non-generic form fixes the items as string-to-object dictionaries
 * and adds attribute names to leave out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public class SendDataParameters<TItem> : AbstractParameters
    {
        [DataMember]
        public bool EnablePageLogging { get; set; }

        [DataMember]
        [Required]
        public string EntityName { get; set; }

        [DataMember]
        [Required]
        public IEnumerable<TItem> Items { get; set; }

        [DataMember]
        public int MaxRawRequestLength { get; set; } = int.MaxValue;

        [DataMember]
        public int MaxRawResponseLength { get; set; } = int.MaxValue;

        public Action<PageEventArgs> PageSent { get; set; }

        [DataMember]
        public int PageSize { get; set; } = 100;
    }

    [Serializable]
    [DataContract]
    public sealed class SendDataParameters : SendDataParameters<IDictionary<string, object>>
    {
        /// <summary>
        /// The default HashSet compares names case-sensitively, so ExchangeFormatHandler.Serialize
        /// skips a key only when its case matches exactly.
        /// </summary>
        [DataMember]
        public ICollection<string> IgnoredAttributes { get; set; } = new HashSet<string>();
    }
}
