/*
 * Answers integration-service calls locally without any network traffic. GetData and SendData read
 * a per-entity JSON file from the folder given at construction, and the purchase-order, invoice,
 * receipt, tray and punch operations return canned success items built from the request. GetData
 * filters the file's rows by the search filters and returns the requested attributes plus the
 * entity's key columns. The typed overload reuses that result and wraps each row dictionary in a
 * Castle dictionary adapter. SendData reports Ok for each item unless the file has an override
 * whose key matches the item's key values, and its typed overload feeds FastMember accessors into
 * the same matching code. The JSON file is read again on every GetData or SendData call, so the
 * only state kept between calls is the folder path and one shared adapter factory.
 */
using Castle.Components.DictionaryAdapter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PommaLabs.Thrower;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

namespace FENSANIX.DalviTra.IntegrationService.Client
{
    /// <summary>
    ///     Mock client for the RIN&lt;integration&gt;Service.
    /// </summary>
    public class MockIntegrationService : AbstractIntegrationService
    {
        /// <summary>
        /// path is the folder that holds one &lt;EntityName&gt;.json file per entity. It is not
        /// checked here, so a missing folder or file only shows up when GetData or SendData reads
        /// it.
        /// </summary>
        public MockIntegrationService(string path)
        {
            EntitiesPath = path;
        }

        public string EntitiesPath { get; }

        #region GetDataInternal

        protected override GetDataResult GetDataInternal(GetDataParameters p)
        {
            // Sample code, overwrite in project source to customize return values!
            p.EntityAttributes = p.EntityAttributes.Select(x => x.ToLower()).ToList();
            // The requested attribute names were just lowercased in place on the caller's
            // parameters, so columns are looked up by their lowercase spelling. The file is parsed
            // on every call, so edits to the JSON apply at once, and a missing file throws from
            // File.ReadAllText.
            var mockData = JsonConvert.DeserializeObject<MockData>(File.ReadAllText(Path.Combine(EntitiesPath, p.EntityName) + ".json"));
            var items = new List<IDictionary<string, string>>();
            var filteredItems = new List<IDictionary<string, string>>();
            var buffer = new List<IDictionary<string, string>>();

            // A file whose JSON is null yields no MockData, and the result is then an empty item
            // list with status OK.
            if (mockData != null)
            {
                // Each filter narrows the previous filter's output, so several filters combine as
                // AND.
                if (p.SearchFilters != null && p.SearchFilters.Count > 0)
                {
                    // The rows are copied into a new list, so the deserialized array is never
                    // modified while filters run.
                    filteredItems = new List<IDictionary<string, string>>(mockData.GetDataItems);
                    foreach (var filter in p.SearchFilters)
                    {
                        filteredItems = ApplyFilter(filter, filteredItems);
                    }
                }
                else
                {
                    buffer = new List<IDictionary<string, string>>(mockData.GetDataItems);
                }

                // Only a non-empty filter result replaces buffer. When the filters match nothing,
                // buffer stays empty and no rows come back, rather than all rows.
                if (filteredItems.Count != 0)
                {
                    buffer = filteredItems;
                }

                // isKey starts true before the row loop and can only turn false. Each row tests
                // the same key list against the same attributes, so its value is settled after the
                // first row.
                var isKey = true;
                if (buffer.Count != 0)
                {
                    for (var i = 0; i < buffer.Count; i++)
                    {
                        var x = new Dictionary<string, string>();

                        foreach (var key in mockData.GetDataKey)
                        {
                            isKey &= p.EntityAttributes.Contains(key);
                        }

                        // A requested attribute that a row lacks is skipped rather than returned
                        // as null. Example: attributes [name, city] on row {id: 1, name: A} give
                        // {name: A}.
                        foreach (var m in p.EntityAttributes)
                        {
                            string n;

                            if (buffer[i].TryGetValue(m, out n))
                            {
                                x.Add(m, n);
                            }
                        }

                        // Key columns that were not requested are added anyway. Example:
                        // GetDataKey [id], attributes [name] and row {id: 1, name: A, city: X}
                        // give {name: A, id: 1}. Assigning through the indexer avoids a
                        // duplicate-key error for a key column that was also requested.
                        if (!isKey)
                        {
                            foreach (var key in mockData.GetDataKey)
                            {
                                string value;

                                if (buffer[i].TryGetValue(key, out value))
                                {
                                    x[key] = value;
                                }
                            }
                        }

                        items.Add(x);
                    }
                }
            }

            // RawRequest and RawResponse are indented JSON of the parameters and of the rows built
            // above, and the status is OK on every path through this method.
            var result = new GetDataResult
            {
                Items = items,
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                RawResponse = JsonConvert.SerializeObject(items, Formatting.Indented),
                ResponseStatusCode = HttpStatusCode.OK
            };

            return result;
        }

        /// <summary>
        /// The typed overload runs GetData with the same parameters and wraps the resulting rows
        /// instead of deserializing anything itself.
        /// </summary>
        protected override GetDataResult<TItem> GetDataInternal<TItem>(GetDataParameters parameters)
        {
            // Throws ArgumentException when Thrower's validation rejects the parameters, before
            // any file is read.
            Raise.ArgumentException.IfIsNotValid(parameters, nameof(parameters), "Parameters are not valid");

            // Sample code, overwrite in project source to customize return values!
            var rows = GetData(parameters).Items.Cast<IDictionary>().ToList();
            // Cast<IDictionary> needs each row to implement the non-generic IDictionary, which
            // Dictionary<string,string> does. The Castle adapter then lets TItem's properties read
            // from the row's keys. Select is lazy, so new adapters are created each time Items is
            // enumerated.
            var items = rows.Select(data => DictionaryAdapterFactory.GetAdapter<TItem>(data));

            // RawResponse serializes the plain row dictionaries, not the adapters.
            var result = new GetDataResult<TItem>
            {
                Items = items,
                RawRequest = JsonConvert.SerializeObject(parameters, Formatting.Indented),
                RawResponse = JsonConvert.SerializeObject(rows, Formatting.Indented),
                ResponseStatusCode = HttpStatusCode.OK
            };

            return result;
        }

        /// <summary>
        /// Keeps the rows in which the column named f.Name satisfies the operator against at least
        /// one of f.Values. NotEqual instead requires the value to differ from every one of them.
        /// Rows that lack the column are dropped.
        /// </summary>
        private static List<IDictionary<string, string>> ApplyFilter(GetDataSearchFilter f,
            IEnumerable<IDictionary<string, string>> ParsedGetDataItems)
        {
            var result = new List<IDictionary<string, string>>();

            foreach (var row in ParsedGetDataItems)
            {
                foreach (var k in row)
                {
                    // Both names are lowercased, so the column match ignores case, and every
                    // column of the row is scanned to find it.
                    if (k.Key.ToLower() == f.Name.ToLower())
                    {
                        // An operator value that has no case here adds no rows, so the filter
                        // empties the result.
                        switch (f.Operator)
                        {
                            case GetDataFilterOperator.Equal:
                                // Each matching value adds the row again. Values [A, B] on a row
                                // holding A add it once, while [A, A] add it twice.
                                foreach (var v in f.Values)
                                {
                                    if (CustomCompare(k.Value, v) == 0)
                                    {
                                        result.Add(row);
                                    }
                                }
                                break;
                            // For values that are not dates the comparison is ordinal, so "10" is
                            // not greater than "9", because '1' sorts before '9'.
                            case GetDataFilterOperator.GreaterThan:
                                foreach (var v in f.Values)
                                {
                                    if (CustomCompare(k.Value, v) > 0)
                                    {
                                        result.Add(row);
                                    }
                                }
                                break;
                            case GetDataFilterOperator.GreaterThanOrEqual:
                                foreach (var v in f.Values)
                                {
                                    if (CustomCompare(k.Value, v) >= 0)
                                    {
                                        result.Add(row);
                                    }
                                }
                                break;
                            case GetDataFilterOperator.LessThan:
                                foreach (var v in f.Values)
                                {
                                    if (CustomCompare(k.Value, v) < 0)
                                    {
                                        result.Add(row);
                                    }
                                }
                                break;
                            case GetDataFilterOperator.LessThanOrEqual:
                                foreach (var v in f.Values)
                                {
                                    if (CustomCompare(k.Value, v) <= 0)
                                    {
                                        result.Add(row);
                                    }
                                }
                                break;
                            // Unlike the other operators, NotEqual must hold for every value.
                            // NotEqual [A, B] keeps a row only if its value is neither A nor B.
                            case GetDataFilterOperator.NotEqual:
                                if (f.Values.All(v => CustomCompare(k.Value, v) != 0))
                                {
                                    result.Add(row);
                                }
                                break;
                        }
                    }
                }
            }

            return result;
        }

        private static int CustomCompare<T>(string item1, T item2)
        {
            // A DateTime filter value requires the row text to be exactly dd/MM/yyyy HH:mm:ss, or
            // ParseExact throws FormatException. The parsed time has no kind, so ToUniversalTime
            // treats it as local: on a machine two hours ahead of UTC, 10:00:00 becomes 08:00:00.
            // DateTime.Compare looks only at ticks, so the filter value's kind is ignored.
            if (item2 is DateTime)
            {
                return DateTime.Compare(
                    DateTime.ParseExact(item1, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToUniversalTime(),
                    Convert.ToDateTime(item2));
            }

            // Every other value is compared by its ToString() text, ordinally and
            // case-sensitively.
            return string.Compare(item1, item2.ToString(), StringComparison.Ordinal);
        }

        #endregion

        #region SendData

        /// <summary>
        /// Each item is answered as created with status Ok unless an override in the entity's JSON
        /// changes it. OverallStatus becomes Ko as soon as any one item is Ko.
        /// </summary>
        protected override SendDataResult SendDataInternal(SendDataParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var mockData = SendData_ReadMockData(p.EntityName);
            // The untyped items are already string-to-object dictionaries, so they go straight
            // into the shared matching code.
            var response = SendData_PrepareResponseItems(p.EntityName, mockData, p.Items.ToArray());
            var result = new SendDataResult
            {
                OverallStatus = response.Any(i => i.Status == SendDataStatus.Ko) ? SendDataStatus.Ko : SendDataStatus.Ok,
                OverallMessage = string.Empty,
                Items = response,
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                RawResponse = JsonConvert.SerializeObject(response, Formatting.Indented),
                ResponseStatusCode = HttpStatusCode.OK
            };

            return result;
        }

        protected override SendDataResult SendDataInternal<TItem>(SendDataParameters<TItem> p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var mockData = SendData_ReadMockData(p.EntityName);
            // Each typed item is wrapped in a FastMember ObjectAccessor, which is passed where a
            // dictionary is expected, so key fields are looked up by member name just as in the
            // untyped overload.
            var accessors = p.Items.Select(i => PommaLabs.Thrower.Reflection.FastMember.ObjectAccessor.Create(i)).ToArray();
            var response = SendData_PrepareResponseItems(p.EntityName, mockData, accessors);
            var result = new SendDataResult
            {
                OverallStatus = response.Any(i => i.Status == SendDataStatus.Ko) ? SendDataStatus.Ko : SendDataStatus.Ok,
                OverallMessage = string.Empty,
                Items = response,
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                RawResponse = JsonConvert.SerializeObject(response, Formatting.Indented),
                ResponseStatusCode = HttpStatusCode.OK
            };

            return result;
        }

        /// <summary>
        /// Null key or override arrays in the JSON become empty arrays, so the matching code runs
        /// without null checks.
        /// </summary>
        private MockData SendData_ReadMockData(string entityName)
        {
            var mockData = JsonConvert.DeserializeObject<MockData>(File.ReadAllText(Path.Combine(EntitiesPath, entityName) + ".json"));
            mockData.SendDataKey = mockData.SendDataKey ?? new string[0];
            mockData.SendDataOverrides = mockData.SendDataOverrides ?? new SendDataOverride[0];
            return mockData;
        }

        /// <summary>
        /// Builds one response per item in input order. Each starts as Ok with operation C, a new
        /// GUID as DynamicsId and the entity name as LegacyId, and then takes the first override
        /// whose Key matches.
        /// </summary>
        private IList<SendDataItem> SendData_PrepareResponseItems(string entityName, MockData mockData, IDictionary<string, object>[] items)
        {
            var response = new List<SendDataItem>();
            foreach (var item in items)
            {
                var i = new SendDataItem
                {
                    Message = string.Empty,
                    Operation = SendDataOperation.C,
                    Status = SendDataStatus.Ok,
                    DynamicsId = Guid.NewGuid().ToString(),
                    LegacyId = entityName
                };

                // Every item must carry all SendDataKey fields. Otherwise the whole call throws,
                // with the key list and the item shown as JSON, and no response is produced for
                // any item.
                if (mockData.SendDataKey.Any(k => !item.ContainsKey(k)))
                {
                    var keyString = JsonConvert.SerializeObject(mockData.SendDataKey, Formatting.None);
                    var itemString = JsonConvert.SerializeObject(item, Formatting.None);
                    throw new ArgumentException($"The SendDataKey '{keyString}' specified in the mock JSON file cannot be found in item '{itemString}'");
                }
                // The key values follow SendDataKey order. With an empty SendDataKey, every item's
                // key is an empty array.
                var itemKey = mockData.SendDataKey.Select(k => item[k]).ToArray();

                // SequenceEqual compares with object.Equals, so both order and type matter: Key
                // ["5"] matches an item value that is the string "5" but not the integer 5. An
                // override with an empty Key matches every item when SendDataKey is empty.
                var mockOverride = mockData.SendDataOverrides.FirstOrDefault(o => o.Key.SequenceEqual(itemKey));

                if (mockOverride != null)
                {
                    // Override fields left at their default value keep the generated values, so an
                    // override can change only the status or only the message.
                    if (mockOverride.ResponseData.Status != default(SendDataStatus))
                    {
                        i.Status = mockOverride.ResponseData.Status;
                    }

                    if (!string.IsNullOrEmpty(mockOverride.ResponseData.Message))
                    {
                        i.Message = mockOverride.ResponseData.Message;
                    }

                    if (mockOverride.ResponseData.Operation != default(SendDataOperation))
                    {
                        i.Operation = mockOverride.ResponseData.Operation;
                    }
                }

                response.Add(i);
            }

            return response;
        }

        #endregion

        #region CreatePurchaseOrder

        /// <summary>
        /// Returns one Ok item per purchase-order line, with a fixed LegacyId. A null Items list
        /// gives null Items rather than an empty list.
        /// </summary>
        protected override CreatePurchaseOrderResult CreatePurchaseOrderInternal(CreatePurchaseOrderParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new CreatePurchaseOrderResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = p.Items?.Select(i => new CreatePurchaseOrderItem
                {
                    LegacyId = "Legacy",
                    DynamicsId = Guid.NewGuid().ToString("D"),
                    Message = "Sample message",
                    Operation = SendDataOperation.C,
                    Status = SendDataStatus.Ok
                }).ToList()
            };

            return result;
        }

        #endregion

        #region CanClosePurchaseOrder

        /// <summary>
        /// Whatever the request holds, the answer is a single item saying the order can be closed,
        /// echoing PurchID as LegacyId.
        /// </summary>
        protected override CanClosePurchaseOrderResult CanClosePurchaseOrderInternal(CanClosePurchaseOrderParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new CanClosePurchaseOrderResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = new List<CanClosePurchaseOrderItem>
                {
                    new CanClosePurchaseOrderItem
                    {
                        LegacyId = p.PurchID,
                        DynamicsId = Guid.NewGuid().ToString("D"),
                        Message = "Sample message",
                        Operation = SendDataOperation.None,
                        Status = SendDataStatus.Ok,
                        CanClosePO = true
                    }
                }
            };

            return result;
        }

        #endregion

        #region CheckPurchaseOrderReleaseStatus

        /// <summary>
        /// Returns one item per request item. POReleaseStatusCheck is true exactly when that item's
        /// SalId is non-empty.
        /// </summary>
        protected override CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatusInternal(CheckPurchaseOrderReleaseStatusParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new CheckPurchaseOrderReleaseStatusResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = p.Items.Select(i => new CheckPurchaseOrderReleaseStatusItem
                {
                    LegacyId = i.Legacy.ToString(CultureInfo.InvariantCulture),
                    DynamicsId = Guid.NewGuid().ToString("D"),
                    Message = "Sample message",
                    Operation = SendDataOperation.None,
                    Status = SendDataStatus.Ok,
                    POReleaseStatusCheck = !string.IsNullOrEmpty(i.SalId)
                }).ToList()
            };

            return result;
        }

        #endregion

        #region CreateInvoice

        /// <summary>
        /// Flattens invoices into their line items. Two invoices with 3 and 2 items give 5 results,
        /// each carrying its parent's InvoiceId as LegacyId, and an invoice with no items adds
        /// nothing.
        /// </summary>
        protected override CreateInvoiceResult CreateInvoiceInternal(CreateInvoiceParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new CreateInvoiceResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = p.Entities.SelectMany(e => e.Items, (e, i) => new Results.CreateInvoiceItem
                {
                    LegacyId = e.InvoiceId,
                    DynamicsId = Guid.NewGuid().ToString("D"),
                    Message = "Sample message",
                    Operation = SendDataOperation.C,
                    Status = SendDataStatus.Ok
                }).ToList()
            };

            return result;
        }

        #endregion

        #region CreatePurchaseOrderReceipt

        /// <summary>
        /// Returns one Ok item per receipt item, echoing its PurchId as LegacyId.
        /// </summary>
        protected override CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceiptInternal(CreatePurchaseOrderReceiptParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new CreatePurchaseOrderReceiptResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = p.Items.Select(i => new CreatePurchaseOrderReceiptItem
                {
                    LegacyId = i.PurchId,
                    DynamicsId = Guid.NewGuid().ToString("D"),
                    Message = "Sample message",
                    Operation = SendDataOperation.C,
                    Status = SendDataStatus.Ok
                }).ToList()
            };

            return result;
        }

        #endregion

        #region SendTrayData

        /// <summary>
        /// Tasks and teams each map to sample items when they are present.
        /// </summary>
        protected override SendTrayDataResult SendTrayDataInternal(SendTrayDataParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var tasksOperationResults = p.Tasks?.Select(i => new SendTrayDataItem
            {
                LegacyId = "Legacy",
                DynamicsId = Guid.NewGuid().ToString("D"),
                Message = "Sample message",
                Operation = SendDataOperation.C,
                Status = SendDataStatus.Ok
            }).ToList();

            var teamsOperationResults = p.Teams?.Select(i => new SendTrayDataItem
            {
                LegacyId = "Legacy",
                DynamicsId = Guid.NewGuid().ToString("D"),
                Message = "Sample message",
                Operation = SendDataOperation.C,
                Status = SendDataStatus.Ok
            }).ToList();

            IList<SendTrayDataItem> responseItems;

            // The result lists tasks first and then teams, and it is null only when both inputs
            // are null.
            if (tasksOperationResults == null)
            {
                responseItems = teamsOperationResults;
            }
            else if (teamsOperationResults == null)
            {
                responseItems = tasksOperationResults;
            }
            else
            {
                // Both lists were created just above, so appending to the tasks list touches
                // nothing the caller holds.
                tasksOperationResults.AddRange(teamsOperationResults);
                responseItems = tasksOperationResults;
            }

            var result = new SendTrayDataResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = responseItems
            };

            return result;
        }

        #endregion

        #region SendPunchData

        /// <summary>
        /// Returns one sample Ok item per punch header.
        /// </summary>
        protected override SendPunchDataResult SendPunchDataInternal(SendPunchDataParameters p)
        {
            Raise.ArgumentException.IfIsNotValid(p, "parameters", "Parameters are not valid");

            var result = new SendPunchDataResult
            {
                OverallStatus = SendDataStatus.Ok,
                OverallMessage = "Sample overall message",
                RawRequest = JsonConvert.SerializeObject(p, Formatting.Indented),
                Items = p.Headers.Select(i => new SendPunchDataItem
                {
                    LegacyId = "Legacy",
                    DynamicsId = Guid.NewGuid().ToString("D"),
                    Message = "Sample message",
                    Operation = SendDataOperation.C,
                    Status = SendDataStatus.Ok
                }).ToList()
            };

            return result;
        }

        #endregion

        #region Datas and Methods

        /// <summary>
        /// One static factory serves every call and every instance. The field shares its type's
        /// name, so DictionaryAdapterFactory.GetAdapter above calls this instance.
        /// </summary>
        private static readonly DictionaryAdapterFactory DictionaryAdapterFactory = new DictionaryAdapterFactory();

        /// <summary>
        /// Shape of each &lt;EntityName&gt;.json file. GetDataKey lists the columns returned even
        /// when not requested, and GetDataItems holds the rows as string maps. SendDataKey names
        /// the item fields that form the override lookup key.
        /// </summary>
        public sealed class MockData
        {
            public string EntityName { get; set; }
            public string[] GetDataKey { get; set; }
            public IDictionary<string, string>[] GetDataItems { get; set; }
            public string[] SendDataKey { get; set; }
            public SendDataOverride[] SendDataOverrides { get; set; }
        }

        /// <summary>
        /// Key values are matched by position against SendDataKey. Non-default fields of
        /// ResponseData replace the generated response values.
        /// </summary>
        public sealed class SendDataOverride
        {
            public string[] Key { get; set; }
            public SendDataItem ResponseData { get; set; }
        }

        #endregion
    }
}
