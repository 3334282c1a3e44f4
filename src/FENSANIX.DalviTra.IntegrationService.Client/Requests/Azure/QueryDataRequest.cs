/*
 * Paged query request with column selection, filters and an optional user id. Without
 * DataContract, every public property serializes under its own name, and Page and PageSize default
 * to 0.
 */
using System;
using System.Collections.Generic;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Azure
{
    [Serializable]
    public sealed class QueryDataRequest
    {
        public Boolean AllColumns { get; set; }

        public IList<String> Columns { get; set; }

        public IEnumerable<QueryDataSearchFilter> Filters { get; set; }

        public String Metadata { get; set; }

        public Int32 Page { get; set; }

        public Int32 PageSize { get; set; }

        public Guid? UserId { get; set; }
    }
}
