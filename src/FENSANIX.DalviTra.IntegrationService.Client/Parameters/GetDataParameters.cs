/*
 * Carries what a GetData call needs: the required entity name and attribute list, optional search
 * filters, and paging settings. The filter names for page size and page number start as PageSize
 * and PageNumber. Both raw length limits start at int.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class GetDataParameters : AbstractParameters
    {
        [DataMember]
        public bool EnablePageLogging { get; set; }

        [DataMember]
        public bool EnablePaging { get; set; }

        [DataMember]
        [Required]
        public IList<string> EntityAttributes { get; set; }

        [DataMember]
        [Required]
        public string EntityName { get; set; }

        [DataMember]
        public int MaxRawRequestLength { get; set; } = int.MaxValue;

        [DataMember]
        public int MaxRawResponseLength { get; set; } = int.MaxValue;

        [DataMember]
        public string PageNumberFilterName { get; set; } = "PageNumber";

        /// <summary>
        /// PageReceived is the only member without DataMember, so data-contract serialization
        /// leaves out any delegate set here.
        /// </summary>
        public Action<PageEventArgs> PageReceived { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public string PageSizeFilterName { get; set; } = "PageSize";

        [DataMember]
        public IList<GetDataSearchFilter> SearchFilters { get; set; }
    }
}
