/*
 * Holds a query page: its rows as name-to-value dictionaries, whether more rows follow, and the
 * total count.
 */
using System;
using System.Collections.Generic;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Azure
{
    [Serializable]
    public sealed class QueryDataResponse
    {
        public bool MoreRecords { get; set; }

        public List<Dictionary<string, object>> Result { get; set; }

        public int TotalRecordCount { get; set; }
    }
}
