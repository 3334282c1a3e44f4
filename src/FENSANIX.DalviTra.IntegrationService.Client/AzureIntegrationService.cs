/*
 * Talks to a REST integration service through RestSharp, getting a client-credentials token from
 * the authentication URI before each operation and then POSTing JSON to entity/{name}/send or
 * entity/{name}/query on the integration URI. The invoice, purchase order, receipt, punch and tray
 * methods each build one anonymous payload and send it in a single request, and the purchase order
 * closability check reuses the untyped query. The generic GetData and SendData methods loop over
 * pages and refresh the token whenever fewer than ten minutes remain on it. Every integration call
 * goes through TryExecute, which retries when CheckResponse throws ServiceErrorException.
 * ExtractSendDataResult turns each send response into per-item Ok/Ko results with an Ok, Ko or Wr
 * overall status. Raw request and response texts are collected for diagnostics, and
 * SafeStringConcat caps their length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using FENSANIX.DalviTra.IntegrationService.Client.Core;
using FENSANIX.DalviTra.IntegrationService.Client.Exceptions;
using FENSANIX.DalviTra.IntegrationService.Client.Logging;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Requests.Azure;
using FENSANIX.DalviTra.IntegrationService.Client.Responses.Azure;
using FENSANIX.DalviTra.IntegrationService.Client.Results;

namespace FENSANIX.DalviTra.IntegrationService.Client
{
    /// <summary>
    /// Azure Integration Service
    /// </summary>
    public sealed class AzureIntegrationService : AbstractIntegrationService
    {
        /// <summary>
        /// Azure IS constructor
        /// </summary>
        /// <param name="integrationServiceUri">IS's URI</param>
        /// <param name="authenticationServiceUri">Authentication service's URI</param>
        /// <param name="clientId">Client id</param>
        /// <param name="clientSecret">Client secret</param>
        /// <param name="resource">Resource</param>
        public AzureIntegrationService(
            Uri integrationServiceUri,
            Uri authenticationServiceUri,
            string clientId,
            string clientSecret,
            string resource)
        {
            // Each argument is checked in the order given, and the first null one causes an
            // ArgumentNullException naming it. Empty strings and any URI form are accepted
            // unchecked. Both URIs become the base address of a new RestClient on every call.
            IntegrationServiceUri         = integrationServiceUri ?? throw new ArgumentNullException(nameof(integrationServiceUri));
            AuthenticationServiceUri      = authenticationServiceUri ?? throw new ArgumentNullException(nameof(authenticationServiceUri));
            // The three credential strings are read only by RetrieveAccessToken, which sends them
            // in the form body of every token request.
            _clientId                     = clientId ?? throw new ArgumentNullException(nameof(clientId));
            _clientSecret                 = clientSecret ?? throw new ArgumentNullException(nameof(clientSecret));
            _resource                     = resource ?? throw new ArgumentNullException(nameof(resource));
        }

        /// <summary>
        /// Authentication service's URI
        /// </summary>
        public Uri AuthenticationServiceUri { get; }

        /// <summary>
        /// Integration Service's URI
        /// </summary>
        public Uri IntegrationServiceUri    { get; }

        /// <summary>
        /// Check if a purchase order is closable or not
        /// </summary>
        /// <param name="p">Input parameters</param>
        /// <returns><see cref="CanClosePurchaseOrderResult"/> with results</returns>
        protected override CanClosePurchaseOrderResult CanClosePurchaseOrderInternal(CanClosePurchaseOrderParameters p)
        {
            // Runs the untyped GetDataInternal against the CanClosePO entity, asking for all
            // columns with "*" and filtering on company and purchase order id. Retry count,
            // schema, timeout and user come straight from p. PageSize and EnablePaging are not set
            // here, so they keep the values GetDataParameters starts with.
            var getDataResult = GetDataInternal(new GetDataParameters
            {
                EntityName       = "CanClosePO",
                EntityAttributes = new List<string> { "*" },
                RetryCount       = p.RetryCount,
                RequestXmlSchema = p.RequestXmlSchema,
                SearchFilters    = new[]
                {
                    new GetDataSearchFilter
                    {
                        // Each filter carries exactly one value, so GetDataInternal keeps the
                        // Equal operator instead of turning it into In.
                        Name          = "companyID",
                        Operator      = GetDataFilterOperator.Equal,
                        Values        = new[] { p.Company }
                    },
                    new GetDataSearchFilter
                    {
                        Name          = "purchID",
                        Operator      = GetDataFilterOperator.Equal,
                        Values        = new[] { p.PurchID }
                    }
                },
                TimeoutMinutes   = p.TimeoutMinutes,
                UserId           = p.UserId
            });

            // canClose stays false on every failure path, so the single result item reports false
            // whenever the status is Ko.
            var canClose = false;
            SendDataStatus overallStatus;
            string overallMessage;
            // No rows means the company and order pair matched nothing, and this is reported as Ko
            // with a message rather than as an exception.
            if (!getDataResult.Items.Any())
            {
                overallStatus  = SendDataStatus.Ko;
                overallMessage = "Purchase Order was not found";
            }
            else
            {
                // Single throws InvalidOperationException if the query returns more than one row,
                // so this path relies on company plus order id matching at most one record.
                var item = getDataResult.Items.Single();
                // Row dictionaries from GetDataInternal have lowercased keys and an
                // OrdinalIgnoreCase comparer, so "CanClose" finds the "canclose" column. A row
                // without that column counts as a failed check, not as a closable order.
                if (item.TryGetValue("CanClose", out var value))
                {
                    overallStatus = SendDataStatus.Ok;
                    // The comparison is ordinal and case-sensitive: "Yes" gives true, while "yes",
                    // "YES" or an empty value give false, and the status stays Ok in all of these
                    // cases.
                    canClose      = !string.IsNullOrEmpty(value) && value == "Yes";
                    overallMessage = canClose
                        ? string.Empty
                        : "Purchar Order cannot be closed";
                }
                else
                {
                    overallStatus  = SendDataStatus.Ko;
                    overallMessage = "An error occurred while checking Purchase Order";
                }
            }

            // Raw texts, status code and elapsed time are copied from the query result. Items
            // always holds exactly one element, whatever the status.
            return new CanClosePurchaseOrderResult
            {
                RawResponse        = getDataResult.RawResponse,
                RawRequest         = getDataResult.RawRequest,
                Items              = new List<CanClosePurchaseOrderItem> { new CanClosePurchaseOrderItem { CanClosePO = canClose } },
                ResponseStatusCode = getDataResult.ResponseStatusCode,
                ElapsedTime        = getDataResult.ElapsedTime,
                OverallStatus      = overallStatus,
                OverallMessage     = overallMessage
            };
        }

        /// <summary>
        /// Create an invoice
        /// </summary>
        /// <param name="p">Input parameters</param>
        /// <returns><see cref="CreateInvoiceResult"/> with results</returns>
        protected override CreateInvoiceResult CreateInvoiceInternal(CreateInvoiceParameters p)
        {
            // One token is fetched for this call, and since only one request follows, its expiry
            // is not checked again.
            var tokenResponse = RetrieveAccessToken();

            // The operations are gathered into a single request; the correlation id is created
            // once, before the loops, so every operation in the request carries the same value.
            var operations     = new List<SendDataOperation<object>>();
            var correlationId  = Guid.NewGuid();
            // Entities and their items are flattened: each item of each entity becomes its own
            // operation, which repeats the entity's invoice date, id and legal entity. Two
            // entities with three items each give six operations.
            foreach (var entity in p.Entities)
            {
                foreach (var item in entity.Items)
                {
                    // InvoiceDate is read through .Value, so an entity without a date throws
                    // InvalidOperationException before anything is sent. Optional item dates
                    // become null, and the serializer settings then leave those fields out of the
                    // JSON entirely.
                    operations.Add(new SendDataOperation<object>
                    {
                        CorrelationID = correlationId,
                        Data          = new
                        {
                            InvoiceDate      = entity.InvoiceDate.Value.ToString("yyyy-MM-dd"),
                            InvoiceId        = entity.InvoiceId,
                            LegalEntity      = entity.LegalEntity,
                            CigCodeDContratto= item.CigCodeDContratto,
                            CigCodeDConv     = item.CigCodeDConv,
                            CigCodeDOA       = item.CigCodeDOA,
                            CigCodeDR        = item.CigCodeDR,
                            ContractCodeDContratto      = item.ContractCodeDContratto,
                            ContractCodeDConv           = item.ContractCodeDConv,
                            ContractCodeDOA             = item.ContractCodeDOA,
                            ContractCodeDR              = item.ContractCodeDR,
                            CupCodeDContratto           = item.CupCodeDContratto,
                            CupCodeDConv                = item.CupCodeDConv,
                            CupCodeDOA                  = item.CupCodeDOA,
                            CupCodeDR                   = item.CupCodeDR,
                            DataTypeADG                 = item.DataTypeADG,
                            DateDContratto              = item.DateDContratto?.ToString("yyyy-MM-dd"),
                            DateDConv                   = item.DateDConv?.ToString("yyyy-MM-dd"),
                            DateDOA                     = item.DateDOA?.ToString("yyyy-MM-dd"),
                            DateDR                      = item.DateDR?.ToString("yyyy-MM-dd"),
                            IdDocumentDContratto        = item.IdDocumentDContratto,
                            IdDocumentDConv             = item.IdDocumentDConv,
                            IdDocumentDOA               = item.IdDocumentDOA,
                            IdDocumentDR                = item.IdDocumentDR,
                            ItemIdDContratto            = item.ItemIdDContratto,
                            ItemIdDConv                 = item.ItemIdDConv,
                            ItemIdDDOA                  = item.ItemIdDDOA,
                            ItemIdDR                    = item.ItemIdDR,
                            RifDateADG                  = item.RifDateADG?.ToString("yyyy-MM-dd"),
                            RifNumADG                   = item.RifNumADG,
                            RifNumLineDContratto        = item.RifNumLineDContratto,
                            RifNumLineDConv             = item.RifNumLineDConv,
                            RifNumLineDOA               = item.RifNumLineDOA,
                            RifNumLineDR                = item.RifNumLineDR,
                            RifTextADG                  = item.RifTextADG,
                            InvoiceRifNumLine           = item.InvoiceRifNumLine
                        }
                    });
                }
            }

            // The request pairs the flattened operations with the caller's user id.
            var sdr = new SendDataRequest<object>
            {
                Operations = operations,
                UserId     = p.UserId
            };

            // create the client and send the request
            var client = new RestClient(IntegrationServiceUri);

            // create the request
            var request = new RestRequest("entity/{erId}/send", Method.POST);
            // The body is serialized once with the shared settings and then added as the literal
            // request body, so the rawRequest stored in the result is exactly the text that went
            // out.
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            // The header value is the token type and the access token joined by a space, as
            // returned by the authentication server.
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // {erId} is replaced by this fixed entity name, giving entity/Invoice/send relative to
            // IntegrationServiceUri.
            request.AddUrlSegment("erId", "Invoice");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            // No Timeout is set on this request, unlike the paged methods, so RestSharp's default
            // applies. TryExecute makes up to p.RetryCount attempts.
            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, CreateInvoiceResult, Results.CreateInvoiceItem>("create_invoice", rawRequest, exec, (i, x) => i);
        }

        /// <summary>
        /// Create a purchase order
        /// </summary>
        /// <param name="p">Input parameters</param>
        /// <returns><see cref="CreatePurchaseOrderResult"/> with results</returns>
        protected override CreatePurchaseOrderResult CreatePurchaseOrderInternal(CreatePurchaseOrderParameters p)
        {
            // One token is fetched for this single request.
            var tokenResponse = RetrieveAccessToken();
            // One correlation id for the whole order. It is placed inside the Data payload next to
            // the header fields, while the operation's own CorrelationID property is left unset.
            var correlationId = Guid.NewGuid();

            // Inside Lines, missing numeric values are sent as 0 rather than omitted. Each
            // optional date goes through ToUniversalTime and then into a DateTimeOffset with zero
            // offset; a DateTime of Unspecified kind is treated as local time by that conversion.
            // Lines is a lazy Select that runs when the request is serialized.
            var sdr = new SendDataRequest<object>
            {
                Operations = new List<SendDataOperation<object>>
                {
                    new SendDataOperation<object>
                    {
                        // The whole order travels as one operation. The company and project header
                        // fields come from the first item, so with items from several legal
                        // entities or work codes only the first one's values are sent. With no
                        // items both are null and dropped from the JSON, and Lines is empty.
                        Data = new
                        {
                            AscesiCompanyId = p.Items
                                .Select(l => l.LegalEntity)
                                .FirstOrDefault(),

                            AscesiSkillProjectId = p.Items
                                .Select(l => l.WorkCode)
                                .FirstOrDefault(),

                            Lines = p.Items
                                .Select(i => new
                                {
                                    LineId                  = i.LineId,
                                    RequesterCode           = i.RequesterCode,
                                    AscesiVisitDescription  = i.AscesiVisitDescription,
                                    MaterialCategoryID      = i.MaterialCategoryID,
                                    AscesiNotes             = i.AscesiNotes,
                                    AscesiInventColorId     = i.AscesiInventColorId,
                                    AscesiInventSizeId      = i.AscesiInventSizeId,
                                    Coefficient             = i.Coefficient ?? 0,
                                    PurchAgreementLineId    = Convert.ToInt64(i.PurchAgreementLineId),
                                    Currency                = i.Currency,
                                    AscesiInventStyleId     = i.AscesiInventStyleId,
                                    ExtDescriptionLegacy    = i.ExtDescriptionLegacy,
                                    Denomination            = i.Denomination ?? 0,
                                    Status                  = i.Status,
                                    VendAccount             = i.VendAccount,
                                    LanguageId              = i.LanguageId,
                                    PurchId                 = i.PurchId,
                                    AscesiVisitPk           = i.AscesiVisitPk,
                                    Resource                = i.Resource,
                                    Legacy                  = i.Legacy,
                                    PurchName               = i.PurchName,
                                    LineDiscPerc            = i.LineDiscPerc ?? 0,
                                    AscesiCompetence        = i.AscesiCompetence,
                                    CostCenter              = i.CostCenter,
                                    AscesiInventNESNationalityId = i.AscesiInventNESNationalityId,
                                    LegacyPurchId           = i.LegacyPurchId,
                                    AscesiInventSeniorityId = i.AscesiInventSeniorityId,
                                    AscesiExpectedStartDate = i.AscesiExpectedStartDate != null ? (DateTimeOffset?) new DateTimeOffset(i.AscesiExpectedStartDate.Value.ToUniversalTime()) : null,
                                    AscesiExpectedEndDate   = i.AscesiExpectedEndDate != null ? (DateTimeOffset?) new DateTimeOffset(i.AscesiExpectedEndDate.Value.ToUniversalTime()) : null,
                                    AscesiDominantItemId    = i.AscesiDominantItemId,
                                    AscesiBusinessNorm      = i.AscesiBusinessNorm,
                                    TotalDiscPerc           = i.TotalDiscPerc ?? 0,
                                    UnitPrice               = i.UnitPrice ?? 0,
                                    Date                    = i.Date != null ?(DateTimeOffset?) new DateTimeOffset(i.Date.Value.ToUniversalTime()) : null,
                                    Quantity                = i.Quantity ?? 0
                                }),

                            CorrelationID = correlationId
                        }
                    }
                }
            };

            // Same request shape as the other single-request sends: the body is serialized with
            // the shared settings and posted as-is.
            var client     = new RestClient(IntegrationServiceUri);
            var request    = new RestRequest("entity/{erId}/send", Method.POST);
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // The fixed segment is lowercase "purchaseorder"; it is inserted as written, giving
            // entity/purchaseorder/send.
            request.AddUrlSegment("erId", "purchaseorder");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            // The returned pair holds the response and the time of the successful attempt only,
            // which becomes ElapsedTime of the result.
            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, CreatePurchaseOrderResult, CreatePurchaseOrderItem>("create_oda", rawRequest,
                exec, (i, x) => i);
        }

        /// <summary>
        /// Check whether the release of purchase order lines has been done
        /// </summary>
        /// <param name="p">Input parameters</param>
        /// <returns><see cref="CheckPurchaseOrderReleaseStatusResult"/> with results</returns>
        protected override CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatusInternal(CheckPurchaseOrderReleaseStatusParameters p)
        {
            // One token is fetched for this single request.
            var tokenResponse = RetrieveAccessToken();

            // Produces one operation per item, each with its own fresh correlation id. Company
            // comes from p and is repeated in every operation beside the item's own CompanyId. A
            // null ServiceDate becomes null and is dropped from the JSON by the shared settings.
            var sdr = new SendDataRequest<object>
            {
                Operations = p.Items.Select(i => new SendDataOperation<object>
                {
                    CorrelationID = Guid.NewGuid(),
                    Data          = new
                    {
                        SalId                = i.SalId,
                        Company              = p.Company,
                        Legacy               = i.Legacy,
                        AgreementLineRecId   = i.AgreementLineRecId,
                        CompanyId            = i.CompanyId,
                        CostCenter           = i.CostCenter,
                        CurrencyCode         = i.CurrencyCode,
                        Description          = i.Description,
                        InventCategory       = i.InventCategory,
                        InventCountry        = i.InventCountry,
                        InventDetail         = i.InventDetail,
                        InventNESNationality = i.InventNESNationality,
                        InventRole           = i.InventRole,
                        ItemId               = i.ItemId,
                        LanguageId           = i.LanguageId,
                        PurchUnit            = i.PurchUnit,
                        Quantity             = i.Quantity,
                        Requester            = i.Requester,
                        Resource             = i.Resource,
                        ServiceDate          = i.ServiceDate?.ToString("yyyy-MM-dd"),
                        VendAccount          = i.VendAccount,
                        WorkCode             = i.WorkCode
                    }
                }).ToList(),
                UserId     = p.UserId
            };

            var client     = new RestClient(IntegrationServiceUri);
            var request    = new RestRequest("entity/{erId}/send", Method.POST);
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // The fixed entity segment selects the release-status check endpoint.
            request.AddUrlSegment("erId", "poreleasestatuscheck");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, CheckPurchaseOrderReleaseStatusResult, CheckPurchaseOrderReleaseStatusItem>("check_po_release_status", rawRequest,
                exec, (i, x) =>
                {
                    // The callback marks an item as released exactly when the server reported no
                    // error for it, so POReleaseStatusCheck always matches the item's Ok status.
                    i.POReleaseStatusCheck = x.Error == null;
                    return i;
                });
        }

        /// <summary>
        /// Create the receipt of purchase orders
        /// </summary>
        /// <param name="p">Input parameters</param>
        /// <returns><see cref="CreatePurchaseOrderReceiptResult"/> with results</returns>
        protected override CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceiptInternal(CreatePurchaseOrderReceiptParameters p)
        {
            // One token is fetched for this single request.
            var tokenResponse = RetrieveAccessToken();

            // Produces one operation per item, and only PurchId varies between them: company, SAL
            // id and receipt date come from p and are copied into each operation. ReceiptDate is a
            // plain date here, so it is always present and formatted as yyyy-MM-dd.
            var sdr = new SendDataRequest<object>
            {
                Operations = p.Items.Select(i => new SendDataOperation<object>
                {
                    CorrelationID = Guid.NewGuid(),
                    Data          = new
                    {
                        PurchId     = i.PurchId,
                        Company     = p.Company,
                        SalId       = p.SalId,
                        ReceiptDate = p.ReceiptDate.ToString("yyyy-MM-dd")
                    }
                }).ToList(),
                UserId     = p.UserId
            };

            var client     = new RestClient(IntegrationServiceUri);
            var request    = new RestRequest("entity/{erId}/send", Method.POST);
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // The fixed entity segment selects the purchase order receipt endpoint.
            request.AddUrlSegment("erId", "poreceipt");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            // Retries and failure handling come from TryExecute, and the identity callback leaves
            // the mapped items unchanged.
            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, CreatePurchaseOrderReceiptResult, CreatePurchaseOrderReceiptItem>("create_po_receipt", rawRequest,
                exec, (i, x) => i);
        }

        /// <summary>
        /// Builds one QueryDataRequest and reposts it for each page. A single "*" attribute means
        /// all columns: Columns is sent empty with AllColumns true. Any other list is sent
        /// uppercased, so ["Name","*"] sends the columns NAME and *. A filter with several values
        /// and the Equal operator is sent as In, so purchID Equal {"A","B"} becomes purchID In
        /// {"A","B"}. Other operators pass unchanged, cast to byte.
        /// </summary>
        protected override GetDataResult GetDataInternal(GetDataParameters p)
        {
            // ensure token is not/going to expire
            var tokenResponse = RetrieveAccessToken();

            // prepare the base GetData request
            var request = new QueryDataRequest
            {
                Columns    = p.EntityAttributes.Count == 1 && p.EntityAttributes[0] == "*"
                    ? new List<string>()
                    : p.EntityAttributes.Select(x => x.ToUpper()).ToList(),
                AllColumns = p.EntityAttributes.Count == 1 && p.EntityAttributes[0] == "*",
                Metadata   = string.Empty,
                Page       = 1,
                PageSize   = p.PageSize,
                UserId     = p.UserId,
                Filters    = p.SearchFilters.Select(x => new QueryDataSearchFilter
                {
                    Column        = x.Name,
                    Condition     = (byte)(x.Values.Count > 1 && x.Operator == GetDataFilterOperator.Equal ? GetDataFilterOperator.In : x.Operator),
                    Value         = x.Values,
                    ColumnCompare = string.Empty
                }).ToList()
            };

            // prepare task and result buffer
            var getDataResult = new GetDataResult
            {
                RawRequest         = string.Empty,
                RawResponse        = string.Empty,
                ResponseStatusCode = System.Net.HttpStatusCode.OK,
                Items              = Enumerable.Empty<IDictionary<string, string>>()
            };

            // pageNumber starts at 0 and is incremented before each request, so the first request
            // asks for page 1. elapsed adds up only the HTTP time of each page's successful
            // attempt.
            var doPaging = true;
            var pageNumber = 0;
            var elapsed = TimeSpan.Zero;
            while (doPaging)
            {
                // ensure token did not expire
                tokenResponse = EnsureTokenIsValid(tokenResponse);

                // update the request with page number
                request.Page = ++pageNumber;
                // This trace is written for every page, whatever EnablePageLogging says.
                Log.Trace($"[{p.EntityName}] Reading page {pageNumber}...");

                // create the client and prepare the request
                var client = new RestClient(IntegrationServiceUri);
                // A fresh client and request are built for every page, so each page uses the token
                // that EnsureTokenIsValid returned at the top of the loop.
                var restRequest = new RestRequest("entity/{erId}/query", Method.POST);
                restRequest.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
                // The entity name is lowercased for the path: CanClosePO gives
                // entity/canclosepo/query.
                restRequest.AddUrlSegment("erId", p.EntityName.ToLowerInvariant());
                // AddJsonBody lets RestSharp serialize the request. rawRequest below is a separate
                // Json.NET serialization with default settings, kept only for the raw log.
                restRequest.AddJsonBody(request);
                // TimeoutMinutes is converted to milliseconds for both timeouts: 5 minutes gives
                // 300000 ms.
                restRequest.Timeout = restRequest.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;
                var rawRequest = JsonConvert.SerializeObject(request);

                // TryExecute has already rejected timed-out, aborted and undeserializable
                // responses, retrying them up to RetryCount times before throwing, so a response
                // that reaches here has Data.
                var resp = TryExecute<QueryDataResponse>(client, restRequest, rawRequest, p.RetryCount);
                elapsed  = elapsed.Add(resp.Elapsed);

                var rawResponse = resp.Response.Content;
                // Logs are numbered from zero, so page 1 appears as "Request #0". SafeStringConcat
                // stops appending once the collected text or the new chunk reaches the limit, so
                // later pages can be missing from the log while their rows are still returned.
                getDataResult.RawRequest  = SafeStringConcat(getDataResult.RawRequest,  $"Request #{pageNumber - 1}: {rawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                getDataResult.RawResponse = SafeStringConcat(getDataResult.RawResponse, $"Response #{pageNumber - 1}: {rawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);
                // The status code is overwritten on each page, so the result carries the status
                // code of the last page read.
                getDataResult.ResponseStatusCode = resp.Response.StatusCode;

                // act on the response
                var data = resp.Response.Data;
                try
                {
                    // Paging stops when it is disabled, when the server reports no more records,
                    // or when a page's row count differs from PageSize. With PageSize 100, a page
                    // of 100 rows with MoreRecords true continues, and a page of 37 rows stops.
                    // The current page is still processed either way.
                    if (!p.EnablePaging || !data.MoreRecords || data.Result.Count != p.PageSize)
                    {
                        doPaging = false;
                    }

                    // Each row becomes a new dictionary with lowercased keys and an
                    // OrdinalIgnoreCase comparer. Two source keys that differ only by case make
                    // Add throw, and the catch below logs and rethrows that.
                    var pageData = data.Result.Select(d =>
                    {
                        IDictionary<string, string> dic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var kvp in d)
                        {
                            object o = kvp.Value;
                            // Only strings that match yyyy-MM-ddTHH:mm:ssZ exactly become dates; a
                            // value with fractional seconds or a numeric offset stays a plain
                            // string. Parsed with DateTimeStyles.None, the value has Kind
                            // Unspecified, so ToUniversalTime treats it as local time.
                            if (o is string  s && DateTime.TryParseExact(s, "yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
                            {
                                o = date.ToUniversalTime();
                            }

                            // Every value is turned into text with
                            // ExchangeFormatHandler.ItalianCultureInfo, so numbers and dates
                            // follow that culture's format. A null value becomes an empty string,
                            // because string.Format renders null that way.
                            dic.Add(kvp.Key.ToLowerInvariant(), string.Format(ExchangeFormatHandler.ItalianCultureInfo, "{0}", o));
                        }

                        return dic;
                    }).ToList();

                    // PageReceived gets only this page's rows, but RawRequest and RawResponse hold
                    // the collected texts of every page so far, and the status is always reported
                    // as OK. The handler runs synchronously inside the try, so an exception it
                    // throws is logged and rethrown like a parse error.
                    p.PageReceived?.Invoke(new PageEventArgs
                    {
                        RawRequest        = getDataResult.RawRequest,
                        RawResponse       = getDataResult.RawResponse,
                        ResponseStatusCode = System.Net.HttpStatusCode.OK,
                        PageItems         = pageData,
                        PageItemCount     = pageData.Count,
                        PageNumber        = pageNumber
                    });

                    if (data.Result.Count > 0)
                    {
                        // Union is lazy and adds one link per page. Each row is a new Dictionary
                        // compared by reference, so no rows are removed as duplicates. Each page
                        // was already turned into a list, so the chain holds finished rows.
                        getDataResult.Items = getDataResult.Items.Union(pageData);
                    }

                    // The message reports the server's TotalRecordCount, not the number of rows in
                    // this page.
                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {pageNumber} successfully read {data.TotalRecordCount} items in {resp.Elapsed.TotalMilliseconds} msec");
                    }
                }
                catch (Exception e) // this should not happen in this context
                {
                    // Any failure while reading the page, such as a null Result, is logged with
                    // the entity name and rethrown unchanged, so the caller gets no partial
                    // result.
                    Log.ErrorException($"[{p.EntityName}] Response is missing or it does not match the exchange format", e);

                    throw;
                }
            }

            // Local conversion time is not part of this sum, only the HTTP attempts.
            getDataResult.ElapsedTime = elapsed;

            return getDataResult;
        }

        /// <summary>
        /// Works like the untyped GetDataInternal for request building, paging, logging and token
        /// refresh. Only the row conversion differs: values stay objects, and each row is wrapped
        /// into a TItem adapter instead of a string dictionary.
        /// </summary>
        protected override GetDataResult<TItem> GetDataInternal<TItem>(GetDataParameters p)
        {
            // ensure token is not/going to expire
            var tokenResponse = RetrieveAccessToken();

            // prepare the base GetData request
            var request = new QueryDataRequest
            {
                Columns    = p.EntityAttributes.Count == 1 && p.EntityAttributes[0] == "*"
                    ? new List<string>()
                    : p.EntityAttributes.Select(x => x.ToUpper()).ToList(),
                AllColumns = p.EntityAttributes.Count == 1 && p.EntityAttributes[0] == "*",
                Metadata   = string.Empty,
                Page       = 1,
                PageSize   = p.PageSize,
                UserId     = p.UserId,
                Filters    = p.SearchFilters.Select(x => new QueryDataSearchFilter
                {
                    Column        = x.Name,
                    Condition     = (byte)(x.Values.Count > 1 && x.Operator == GetDataFilterOperator.Equal ? GetDataFilterOperator.In : x.Operator),
                    Value         = x.Values,
                    ColumnCompare = string.Empty
                }).ToList()
            };

            // prepare task and result buffer
            var getDataResult = new GetDataResult<TItem>
            {
                RawRequest         = string.Empty,
                RawResponse        = string.Empty,
                ResponseStatusCode = System.Net.HttpStatusCode.OK,
                Items              = Enumerable.Empty<TItem>()
            };

            // pageNumber is incremented before each request, so the first request asks for page 1.
            // elapsed adds up only the HTTP time of the successful attempts.
            var doPaging = true;
            var pageNumber = 0;
            var elapsed = TimeSpan.Zero;
            while (doPaging)
            {
                // ensure token did not expire
                tokenResponse = EnsureTokenIsValid(tokenResponse);

                // update the request with page number
                request.Page = ++ pageNumber;
                Log.Trace($"[{p.EntityName}] Reading page {pageNumber}...");

                // create the client and prepare the request
                var client = new RestClient(IntegrationServiceUri);
                var restRequest = new RestRequest("entity/{erId}/query", Method.POST);
                restRequest.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
                // The lowercased entity name fills {erId}, as in the untyped query.
                restRequest.AddUrlSegment("erId", p.EntityName.ToLowerInvariant());
                restRequest.AddJsonBody(request);
                // Minutes are turned into milliseconds: 2 minutes gives 120000 ms for both the
                // connect and the read-write timeout.
                restRequest.Timeout = restRequest.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;
                var rawRequest = JsonConvert.SerializeObject(request);

                var resp = TryExecute<QueryDataResponse>(client, restRequest, rawRequest, p.RetryCount);
                elapsed  = elapsed.Add(resp.Elapsed);

                var rawResponse = resp.Response.Content;
                // Pages are numbered from zero in the raw logs, and SafeStringConcat stops
                // appending once the limit is reached.
                getDataResult.RawRequest  = SafeStringConcat(getDataResult.RawRequest,  $"Request #{pageNumber - 1}: {rawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                getDataResult.RawResponse = SafeStringConcat(getDataResult.RawResponse, $"Response #{pageNumber - 1}: {rawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);
                getDataResult.ResponseStatusCode = resp.Response.StatusCode;

                // act on the response
                var data = resp.Response.Data;
                try
                {
                    // Same stop rule as the untyped query: paging off, no more records reported,
                    // or a page that is not exactly full.
                    if (!p.EnablePaging || !data.MoreRecords || data.Result.Count != p.PageSize)
                    {
                        doPaging = false;
                    }

                    var pageData = data.Result.Select(d =>
                    {
                        // Values are kept as objects rather than text, so nulls stay null and
                        // value types reach the adapter intact.
                        var dic = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        foreach (var kvp in d)
                        {
                            object o = kvp.Value;
                            // The same exact-pattern date parse as the untyped query; matching
                            // strings become DateTime values converted with ToUniversalTime.
                            if (o is string  s && DateTime.TryParseExact(s, "yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
                            {
                                o = date.ToUniversalTime();
                            }
                            
                            // Primitive values are normalised to decimal through an
                            // invariant-culture text round trip: int 42 becomes 42m, and double
                            // 1.5 becomes 1.5m. A bool is primitive too, but "True" fails the
                            // parse and stays a bool. A double printed as 1E+20 also stays a
                            // double, because NumberStyles.Number allows no exponent. Strings,
                            // DateTimes and decimals are not primitive and are left as they are.
                            if (o != null && o.GetType().IsPrimitive && decimal.TryParse(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", o), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var dec))
                            {
                                o = dec;
                            }

                            dic.Add(kvp.Key.ToLowerInvariant(), o);
                        }

                        // The dictionary is handed to DictionaryAdapterFactory.GetAdapter<TItem>,
                        // and its result becomes the item for this row.
                        return ExchangeFormatHandler.DictionaryAdapterFactory.GetAdapter<TItem>(dic);
                    }).ToList();

                    // The page event carries the collected raw texts and always reports OK, as in
                    // the untyped query.
                    p.PageReceived?.Invoke(new PageEventArgs
                    {
                        RawRequest        = getDataResult.RawRequest,
                        RawResponse       = getDataResult.RawResponse,
                        ResponseStatusCode = System.Net.HttpStatusCode.OK,
                        PageItems         = pageData,
                        PageItemCount     = pageData.Count,
                        PageNumber        = pageNumber
                    });

                    if (data.Result.Count > 0)
                    {
                        // Union compares items with TItem's default equality, so whether equal
                        // items from different pages are dropped depends on how the adapter type
                        // compares.
                        getDataResult.Items = getDataResult.Items.Union(pageData);
                    }

                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {pageNumber} successfully read {data.TotalRecordCount} items in {resp.Elapsed.TotalMilliseconds} msec");
                    }
                }
                catch (Exception e) // this should not happen in this context
                {
                    // Conversion or adapter failures are logged with the entity name and rethrown,
                    // so no partial result is returned.
                    Log.ErrorException($"[{p.EntityName}] Response is missing or it does not match the exchange format", e);

                    throw;
                }
            }

            getDataResult.ElapsedTime = elapsed;

            return getDataResult;
        }

        /// <summary>
        /// Sends p.Items in pages of PageSize operations to entity/{name}/send, one HTTP request
        /// per page, then merges the page results into one SendDataResult. Keys listed in
        /// IgnoredAttributes are left out of each item before it is sent. The locals declared
        /// outside the try hold the latest page's operations and raw texts, so the catch can log
        /// them before rethrowing.
        /// </summary>
        protected override SendDataResult SendDataInternal(SendDataParameters p)
        {
            // ensure token is not/going to expire
            var tokenResponse = RetrieveAccessToken();

            // Assigned inside the loop and read only by the catch block for its error log.
            List<SendDataOperation<Dictionary<string, object>>> operationsList = null;
            string rawRequest = null;
            string rawResponse = null;

            try
            {
                var sendDataResults = new List<SendDataResult>();

                // paging can be implemented in several ways, depending on the
                // necessary 'granularity' of registration attempts

                var operations = p.Items;
                // One enumerator is shared across pages, so each page continues where the previous
                // one stopped, and p.Items is walked only once.
                var enumerator = operations.GetEnumerator();

                var doPaging = true;
                var pageNumber = 0;
                // The stopwatch times each whole page, including building and sending, but feeds
                // only the trace log. The result's elapsed time comes from the HTTP attempts.
                var sw = new Stopwatch();
                while (doPaging)
                {
                    // ensure token did not expire
                    tokenResponse = EnsureTokenIsValid(tokenResponse);

                    // begin a page
                    sw.Restart();
                    // operationsPage keeps the caller's original, unfiltered dictionaries for the
                    // PageSent event, while operationsList holds the filtered copies that are
                    // sent.
                    var operationsPage = new List<IDictionary<string, object>>();
                    operationsList = new List<SendDataOperation<Dictionary<string, object>>>();
                    // The count is tested before MoveNext, so no item is taken past the page
                    // limit. A PageSize of 0 or less never takes any item, so nothing is sent and
                    // an Ok result with no items comes back.
                    for (var i = 0; i < p.PageSize && enumerator.MoveNext(); i++)
                    {
                        operationsPage.Add(enumerator.Current);
                        var item = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        foreach (var kvp in enumerator.Current)
                        {
                            // Ignored keys are matched with IgnoredAttributes' own comparer, while
                            // the copy uses OrdinalIgnoreCase. A source item whose keys differ
                            // only by case therefore makes Add throw.
                            if (p.IgnoredAttributes.Contains(kvp.Key))
                            {
                                continue;
                            }

                            item.Add(kvp.Key, kvp.Value);
                        }

                        // Each operation gets its own new correlation id.
                        operationsList.Add(new SendDataOperation<Dictionary<string, object>>
                        {
                            Data          = item,
                            CorrelationID = Guid.NewGuid()
                        });
                    }

                    // we may have already reached the end of the provided items, stop the loop
                    if (operationsList.Count == 0)
                    {
                        // Reached when the items ran out right after a full page, or when there
                        // were none at all. With 250 items and PageSize 100 the pages are 100, 100
                        // and 50, and the loop ends on the short page. With 200 items, a third
                        // pass finds nothing and stops here.
                        Log.Debug($"[{p.EntityName}] No more items available, stopping send operation");
                        break;
                    }

                    // update the request with page number
                    doPaging = operationsList.Count == p.PageSize;
                    // The page number shown is one-based, because pageNumber is incremented only
                    // after the send.
                    Log.Trace($"[{p.EntityName}] Sending page {pageNumber + 1}...");

                    // prepare the data request with all the data to send
                    var sdr = new SendDataRequest<Dictionary<string, object>>
                    {
                        Operations = operationsList,
                        UserId     = p.UserId
                    };

                    // create the client and send the request
                    var client = new RestClient(IntegrationServiceUri);

                    // create the request
                    var request = new RestRequest("entity/{erId}/send", Method.POST);
                    // The current, possibly refreshed, token goes into the Authorization header.
                    request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
                    request.AddUrlSegment("erId", p.EntityName.ToLowerInvariant());
                    // AddJsonBody serializes sdr through RestSharp. rawRequest is a separate
                    // Json.NET serialization with default settings, used for the result, the event
                    // and the error log.
                    request.AddJsonBody(sdr);
                    request.Timeout = request.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;
                    rawRequest = JsonConvert.SerializeObject(sdr);

                    // Up to p.RetryCount attempts for this page. A final failure leaves the loop
                    // through the catch below.
                    var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

                    // logic to extract the response
                    var sendDataResult   = ExtractSendDataResult<SendDataResponse, SendDataResult, SendDataItem>(p.EntityName, rawRequest, exec, (i, x) => i);
                    // Page results are merged only after the loop, so an exception on a later page
                    // rethrows without returning the results of earlier pages, although those
                    // pages were already sent.
                    sendDataResults.Add(sendDataResult);

                    // Kept so the catch can log the most recent response text.
                    rawResponse = sendDataResult.RawResponse;

                    // The status shown to PageSent works like this: a non-OK HTTP status is passed
                    // through, an OK response whose overall status is not Ok is reported as
                    // BadRequest, and otherwise OK. HTTP 200 with one failed item therefore shows
                    // 400 to the handler.
                    var statusCode = sendDataResult.ResponseStatusCode != System.Net.HttpStatusCode.OK
                        ? sendDataResult.ResponseStatusCode
                        : sendDataResult.OverallStatus != SendDataStatus.Ok
                            ? System.Net.HttpStatusCode.BadRequest
                            : System.Net.HttpStatusCode.OK;

                    // Incremented before the event, so the event and the trace log see one-based
                    // page numbers.
                    pageNumber++;

                    // PageSent runs synchronously after each page. An exception from the handler
                    // ends the loop and goes through the catch below.
                    p.PageSent?.Invoke(new PageEventArgs
                    {
                        RawRequest         = sendDataResult.RawRequest,
                        RawResponse        = sendDataResult.RawResponse,
                        ResponseStatusCode = statusCode,
                        PageItems          = operationsPage,
                        PageItemCount      = operationsList.Count,
                        PageNumber         = pageNumber,
                        ResponseItems      = sendDataResult.Items,
                        ResponseItemCount  = sendDataResult.Items.Count
                    });

                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {pageNumber} successfully sent {operationsList.Count} items in {sw.ElapsedMilliseconds} msec");
                    }
                }

                // consolidate results
                var overallResult = new SendDataResult
                {
                    OverallMessage     = string.Empty,
                    OverallStatus      = SendDataStatus.Ok,
                    Items              = new List<SendDataItem>(),
                    RawRequest         = string.Empty,
                    RawResponse        = string.Empty,
                    ResponseStatusCode = System.Net.HttpStatusCode.OK
                };

                // Merging numbers the pages from zero in the message, request and response labels.
                pageNumber = 0;
                var items = new List<SendDataItem>();
                var elapsed = TimeSpan.Zero;
                foreach (var sendDataResult in sendDataResults)
                {
                    overallResult.OverallMessage += $"Message #{pageNumber}: {sendDataResult.OverallMessage}{Environment.NewLine}{Environment.NewLine}";

                    // Any page whose status is not Ok sets Wr, and Wr then stays. Two pages that
                    // are both Ko therefore give Wr, not Ko; only pages that are all Ok keep Ok.
                    if (sendDataResult.OverallStatus != SendDataStatus.Ok && overallResult.OverallStatus != SendDataStatus.Wr)
                    {
                        overallResult.OverallStatus = SendDataStatus.Wr;
                    }

                    items.AddRange(sendDataResult.Items);

                    // The same length cap as the query logs applies, so later pages can be missing
                    // from the merged raw texts.
                    overallResult.RawRequest  = SafeStringConcat(overallResult.RawRequest,  $"Request #{pageNumber}: {sendDataResult.RawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                    overallResult.RawResponse = SafeStringConcat(overallResult.RawResponse, $"Response #{pageNumber}: {sendDataResult.RawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);

                    // The last non-OK HTTP status wins. If every page returned 200, the result
                    // keeps OK even when items failed.
                    if (sendDataResult.ResponseStatusCode != System.Net.HttpStatusCode.OK)
                    {
                        overallResult.ResponseStatusCode = sendDataResult.ResponseStatusCode;
                    }

                    // The sum covers the HTTP time of each page's successful attempt.
                    elapsed = elapsed.Add(sendDataResult.ElapsedTime);

                    pageNumber++;
                }

                overallResult.Items       = items;
                overallResult.ElapsedTime = elapsed;

                return overallResult;
            }
            catch (Exception e)
            {
                // The exception is logged with the entity name, and throw at the end rethrows it
                // with its original stack.
                Log.ErrorException($"[{p.EntityName}] An error occurred while sending data", e);

                // operationsList is still null only when the failure came before the first page
                // was built, for example from the token refresh.
                if (operationsList != null)
                {
                    Log.Error($"[{p.EntityName}] Row count: {operationsList.Count}");
                }

                if (!string.IsNullOrWhiteSpace(rawRequest))
                {
                    Log.Error(
                        $"[{p.EntityName}] Raw request: {rawRequest}");
                }

                // rawResponse belongs to the last page whose result was extracted, which may be an
                // earlier page than the one that failed.
                if (!string.IsNullOrWhiteSpace(rawResponse))
                {
                    Log.Error(
                        $"[{p.EntityName}] Raw response: {rawResponse}");
                }

                throw;
            }
        }

        /// <summary>
        /// Pages and merges results like the dictionary overload, but sends each item unchanged as
        /// Data, with no IgnoredAttributes filtering. The request also sets an explicit
        /// Content-Type header. PageSent receives the wrapped operations, not the caller's original
        /// items.
        /// </summary>
        protected override SendDataResult SendDataInternal<TItem>(SendDataParameters<TItem> p)
        {
            // ensure token is not/going to expire
            var tokenResponse = RetrieveAccessToken();

            // Read only by the catch block, which logs the size and raw texts of the most recent
            // page.
            List<SendDataOperation<TItem>> operationsList = null;
            string rawRequest = null;
            string rawResponse = null;

            try
            {
                var sendDataResults = new List<SendDataResult>();

                // paging can be implemented in several ways, depending on the
                // necessary 'granularity' of registration attempts

                var operations = p.Items;
                // One enumerator is shared across pages, so p.Items is walked once and each page
                // continues where the last stopped.
                var enumerator = operations.GetEnumerator();

                var doPaging = true;
                var pageNumber = 0;
                var sw = new Stopwatch();
                while (doPaging)
                {
                    // ensure token did not expire
                    tokenResponse = EnsureTokenIsValid(tokenResponse);

                    // begin a page
                    sw.Restart();
                    operationsList = new List<SendDataOperation<TItem>>();
                    // The count is tested first, so no item is taken beyond PageSize. A PageSize
                    // of 0 or less sends nothing and returns an Ok result with no items.
                    for (var i = 0; i < p.PageSize && enumerator.MoveNext(); i++)
                    {
                        operationsList.Add(new SendDataOperation<TItem>
                        {
                            Data          = enumerator.Current,
                            CorrelationID = Guid.NewGuid()
                        });
                    }

                    // we may have already reached the end of the provided items, stop the loop
                    if (operationsList.Count == 0)
                    {
                        // Reached when the items ran out right after a full page, or when there
                        // were none at all.
                        Log.Debug($"[{p.EntityName}] No more items available, stopping send operation");
                        break;
                    }

                    // update the request with page number
                    doPaging = operationsList.Count == p.PageSize;
                    Log.Trace($"[{p.EntityName}] Sending page {pageNumber + 1}...");

                    // prepare the data request with all the data to send
                    var sdr = new SendDataRequest<TItem>
                    {
                        Operations = operationsList,
                        UserId     = p.UserId
                    };

                    // create the client and send the request
                    var client = new RestClient(IntegrationServiceUri);

                    // create the request
                    var request = new RestRequest("entity/{erId}/send", Method.POST);
                    request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
                    // Content-Type is set by hand here as well as by AddJsonBody below.
                    request.AddHeader("Content-Type", "application/json");
                    request.AddUrlSegment("erId", p.EntityName.ToLowerInvariant());
                    request.AddJsonBody(sdr);
                    request.Timeout = request.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;

                    // rawRequest is a separate default-settings serialization, kept for the
                    // result, the event and the error log.
                    rawRequest = JsonConvert.SerializeObject(sdr);

                    // Up to p.RetryCount attempts for this page before the exception reaches the
                    // catch.
                    var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

                    // logic to extract the response
                    var sendDataResult   = ExtractSendDataResult<List<SendDataResponse>, SendDataResult, SendDataItem>(p.EntityName, rawRequest, exec, (i, x) => i);
                    sendDataResults.Add(sendDataResult);

                    rawResponse = sendDataResult.RawResponse;

                    // A non-OK HTTP status is passed through, and HTTP 200 with any failed item
                    // becomes BadRequest for the page event.
                    var statusCode = sendDataResult.ResponseStatusCode != System.Net.HttpStatusCode.OK
                        ? sendDataResult.ResponseStatusCode
                        : sendDataResult.OverallStatus != SendDataStatus.Ok
                            ? System.Net.HttpStatusCode.BadRequest
                            : System.Net.HttpStatusCode.OK;

                    pageNumber++;

                    p.PageSent?.Invoke(new PageEventArgs
                    {
                        RawRequest         = sendDataResult.RawRequest,
                        RawResponse        = sendDataResult.RawResponse,
                        ResponseStatusCode = statusCode,
                        PageItems          = operationsList,
                        PageItemCount      = operationsList.Count,
                        PageNumber         = pageNumber,
                        ResponseItems      = sendDataResult.Items,
                        ResponseItemCount  = sendDataResult.Items.Count
                    });

                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {pageNumber} successfully sent {operationsList.Count} items in {sw.ElapsedMilliseconds} msec");
                    }
                }

                // consolidate results
                var overallResult = new SendDataResult
                {
                    OverallMessage     = string.Empty,
                    OverallStatus      = SendDataStatus.Ok,
                    Items              = new List<SendDataItem>(),
                    RawRequest         = string.Empty,
                    RawResponse        = string.Empty,
                    ResponseStatusCode = System.Net.HttpStatusCode.OK
                };

                pageNumber = 0;
                var items = new List<SendDataItem>();
                var elapsed = TimeSpan.Zero;
                foreach (var sendDataResult in sendDataResults)
                {
                    overallResult.OverallMessage += $"Message #{pageNumber}: {sendDataResult.OverallMessage}{Environment.NewLine}{Environment.NewLine}";

                    // Any page that is not fully Ok turns the merged status into Wr, and it stays
                    // Wr. All-Ko pages also give Wr.
                    if (sendDataResult.OverallStatus != SendDataStatus.Ok && overallResult.OverallStatus != SendDataStatus.Wr)
                    {
                        overallResult.OverallStatus = SendDataStatus.Wr;
                    }

                    items.AddRange(sendDataResult.Items);

                    overallResult.RawRequest  = SafeStringConcat(overallResult.RawRequest,  $"Request #{pageNumber}: {sendDataResult.RawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                    overallResult.RawResponse = SafeStringConcat(overallResult.RawResponse, $"Response #{pageNumber}: {sendDataResult.RawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);

                    // The last non-OK HTTP status among the pages is kept. If every page returned
                    // 200, OK stays.
                    if (sendDataResult.ResponseStatusCode != System.Net.HttpStatusCode.OK)
                    {
                        overallResult.ResponseStatusCode = sendDataResult.ResponseStatusCode;
                    }

                    elapsed  = elapsed.Add(sendDataResult.ElapsedTime);

                    pageNumber++;
                }

                overallResult.Items       = items;
                overallResult.ElapsedTime = elapsed;

                return overallResult;
            }
            catch (Exception e)
            {
                Log.ErrorException($"[{p.EntityName}] An error occurred while sending data", e);

                if (operationsList != null)
                {
                    Log.Error($"[{p.EntityName}] Row count: {operationsList.Count}");
                }

                if (!string.IsNullOrWhiteSpace(rawRequest))
                {
                    Log.Error($"[{p.EntityName}] Raw request: {rawRequest}");
                }

                if (!string.IsNullOrWhiteSpace(rawResponse))
                {
                    Log.Error($"[{p.EntityName}] Raw response: {rawResponse}");
                }

                // Rethrown after logging the row count and the latest raw request and response.
                throw;
            }
        }

        /// <summary>
        /// Sends one operation carrying the working date, the employee id and every header as a
        /// Notes entry. Each header's overtimes are nested inside it.
        /// </summary>
        protected override SendPunchDataResult SendPunchDataInternal(SendPunchDataParameters p)
        {
            var tokenResponse = RetrieveAccessToken();

            // prepare the data request
            var sdr = new SendDataRequest<object>
            {
                Operations = new List<SendDataOperation<object>>
                {
                    new SendDataOperation<object>
                    {
                        // An empty AbsenceCode and an empty overtime list are replaced by null,
                        // and the shared serializer settings drop nulls, so those fields are
                        // absent from the JSON rather than sent empty.
                        Data = new
                        {
                            WorkingDate   = p.Data.ToString("yyyy-MM-dd"),
                            EmployeeId    = p.Matricola,
                            Notes   = p.Headers.Select(h =>
                            {
                                // The overtime projection is turned into a list so its Count can
                                // decide between the list and null.
                                var overtimes = h.Overtimes.Select(i => new
                                {
                                    Data = i.Data.ToString("yyyy-MM-dd"),
                                    Matricola = i.Matricola,
                                    MinutiStraordinario = i.MinutiStraordinario,
                                    TipoStraordinario = i.TipoStraordinario,
                                })
                                .ToList();

                                return new
                                {
                                    Data              = h.Data.ToString("yyyy-MM-dd"),
                                    Matricola         = h.Matricola,
                                    MinutiIntervento  = h.MinutiIntervento,
                                    Legacy            = h.Legacy,
                                    AbsenceCode       = string.IsNullOrEmpty(h.AbsenceCode) ? null : h.AbsenceCode,
                                    Overtimes         = overtimes.Count == 0 ? null : overtimes
                                };
                            }).ToList()
                        }
                    }
                }
            };

            // create the client and send the request
            var client = new RestClient(IntegrationServiceUri);

            // create the request
            var request = new RestRequest("entity/{erId}/send", Method.POST);
            // Serialized once with the shared settings and posted verbatim, so the stored
            // rawRequest matches the body.
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // The fixed entity segment selects the punch endpoint.
            request.AddUrlSegment("erId", "punch");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, SendPunchDataResult, SendPunchDataItem>("punch_data", rawRequest, exec, (i, x) => i);
        }

        /// <summary>
        /// Sends one operation made of a Work header, Assets built from Tasks and Resources built
        /// from Teams. Null Tasks or Teams become empty lists.
        /// </summary>
        protected override SendTrayDataResult SendTrayDataInternal(SendTrayDataParameters p)
        {
            var tokenResponse = RetrieveAccessToken();

            // prepare the data request
            var sdr = new SendDataRequest<object>
            {
                Operations = new List<SendDataOperation<object>>
                {
                    new SendDataOperation<object>
                    {
                        // Empty strings become null and are left out of the JSON. Status enums are
                        // sent as their integer text through ToString("D"): a status whose value
                        // is 3 becomes "3". Only the first ten parameters are mapped, into
                        // String1-String10 and Value1-Value10. With three parameters, String1-3
                        // and Value1-3 are set and the rest are omitted. With null Parameters,
                        // ?.Count compared to a number is false, so all twenty fields are null.
                        Data = new
                        {
                            Work = new
                            {
                                Origin                  = string.IsNullOrEmpty(p.Origin) ? null : p.Origin,
                                SubProject              = string.IsNullOrEmpty(p.SubProjectCode) ? null : p.SubProjectCode,
                                Name                    = string.IsNullOrEmpty(p.Object) ? null : p.Object,
                                Code                    = string.IsNullOrEmpty(p.WorkCode) ? null : p.WorkCode,
                                TechnicalStatusId       = ((int) p.TechnicalStatus).ToString("D"),
                                StartDate               = p.WorkStartDate != null ? p.WorkStartDate.Value.ToString("yyyy-MM-dd") : null,
                                EndDate                 = p.WorkEndDate != null ? p.WorkEndDate.Value.ToString("yyyy-MM-dd") : null,
                                OperationalOffice       = string.IsNullOrEmpty(p.CostCenterResponsibleOffice) ? null : p.CostCenterResponsibleOffice,
                                SourcingManager         = string.IsNullOrEmpty(p.WorkOwner) ? null : p.WorkOwner
                            },
                            Assets = (p.Tasks ?? Enumerable.Empty<SendTrayDataTask>()).Select(i => new
                            {
                                CommercialTaskId   = string.IsNullOrEmpty(i.CommercialTaskCode) ? null : i.CommercialTaskCode,
                                Code               = string.IsNullOrEmpty(i.AssetId) ? null : i.AssetId,
                                TechnicalTaskId    = string.IsNullOrEmpty(i.TechnicalTaskCode) ? null : i.TechnicalTaskCode,
                                StartDate          = i.TaskStartDate != null ? i.TaskStartDate.Value.ToString("yyyy-MM-dd") : null,
                                EndDate            = i.TaskCloseDate != null ? i.TaskCloseDate.Value.ToString("yyyy-MM-dd"): null,
                                StatusId           = ((int) i.TaskStatus).ToString("D"),
                                String1 = i.Parameters?.Count > 0 ? i.Parameters[0].Key : null,
                                String2 = i.Parameters?.Count > 1 ? i.Parameters[1].Key : null,
                                String3 = i.Parameters?.Count > 2 ? i.Parameters[2].Key : null,
                                String4 = i.Parameters?.Count > 3 ? i.Parameters[3].Key : null,
                                String5 = i.Parameters?.Count > 4 ? i.Parameters[4].Key : null,
                                String6 = i.Parameters?.Count > 5 ? i.Parameters[5].Key : null,
                                String7 = i.Parameters?.Count > 6 ? i.Parameters[6].Key : null,
                                String8 = i.Parameters?.Count > 7 ? i.Parameters[7].Key : null,
                                String9 = i.Parameters?.Count > 8 ? i.Parameters[8].Key : null,
                                String10 = i.Parameters?.Count > 9 ? i.Parameters[9].Key : null,
                                Value1 = i.Parameters?.Count > 0 ? i.Parameters[0].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value2 = i.Parameters?.Count > 1 ? i.Parameters[1].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value3 = i.Parameters?.Count > 2 ? i.Parameters[2].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value4 = i.Parameters?.Count > 3 ? i.Parameters[3].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value5 = i.Parameters?.Count > 4 ? i.Parameters[4].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value6 = i.Parameters?.Count > 5 ? i.Parameters[5].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value7 = i.Parameters?.Count > 6 ? i.Parameters[6].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value8 = i.Parameters?.Count > 7 ? i.Parameters[7].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value9 = i.Parameters?.Count > 8 ? i.Parameters[8].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                Value10 = i.Parameters?.Count > 9 ? i.Parameters[9].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                            }).ToList(),
                            Resources = (p.Teams ?? Enumerable.Empty<SendTrayDataTeam>()).Select(i => new
                            {
                                ResourceId      = string.IsNullOrEmpty(i.ResourceCode) ? null : i.ResourceCode,
                                StartDate       = i.StartDate != null ? i.StartDate.Value.ToString("yyyy-MM-dd") : null,
                                EndDate         = i.EndDate != null ? i.EndDate.Value.ToString("yyyy-MM-dd") : null
                            }).ToList()
                        }
                    }
                }
            };

            // create the client and send the request
            var client = new RestClient(IntegrationServiceUri);

            // create the request
            var request = new RestRequest("entity/{erId}/send", Method.POST);
            // Serialized with the shared settings, so every null field is omitted from the body.
            var rawRequest = JsonConvert.SerializeObject(sdr, JsonSerializerSettings);
            request.AddHeader("Authorization", $"{tokenResponse.Token_Type} {tokenResponse.Access_Token}");
            // The fixed entity segment selects the tray endpoint.
            request.AddUrlSegment("erId", "tray");
            request.AddParameter("application/json", rawRequest, ParameterType.RequestBody);

            var exec = TryExecute<List<SendDataResponse>>(client, request, rawRequest, p.RetryCount);

            // logic to extract the response
            return ExtractSendDataResult<List<SendDataResponse>, SendTrayDataResult, SendTrayDataItem>("tray_data", rawRequest, exec,
                (i, x) => i);
        }

        /// <summary>
        /// Gets a new token when fewer than 10 minutes remain before Expiration, including tokens
        /// that have already expired; otherwise it returns the same instance. With 8 minutes left a
        /// new token is fetched, and with 30 minutes left the old one is kept.
        /// </summary>
        private TokenResponse EnsureTokenIsValid(TokenResponse tokenResponse)
        {
            if ((tokenResponse.Expiration - DateTimeOffset.UtcNow).TotalMinutes < 10)
            {
                tokenResponse = RetrieveAccessToken();
            }

            return tokenResponse;
        }

        /// <summary>
        /// Concatenate two strings, unless either of them reaches the given maxLength
        /// </summary>
        private static string SafeStringConcat(string source, string toBeAdded, int maxLength)
        {
            // A null source is treated as empty, so the first append on a null log still works.
            if (source == null)
            {
                source = string.Empty;
            }

            // Each piece is checked against maxLength separately, not their sum, so the result can
            // grow past the limit. With max 100, source 90 and a 50-character chunk, 140
            // characters come back. The next call with that 140-character source returns it
            // unchanged. A chunk of maxLength or more is never added.
            if (source.Length < maxLength && toBeAdded.Length < maxLength)
            {
                return source + toBeAdded;
            }

            return source;
        }

        /// <summary>
        /// Compact output with nulls omitted. These settings apply only where a body is serialized
        /// explicitly here; the paged methods let RestSharp serialize the body.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// One logger shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogProvider.For<AzureIntegrationService>();

        /// <summary>
        /// The transport outcomes that CheckResponse turns into ServiceErrorException, which makes
        /// TryExecute retry.
        /// </summary>
        private static readonly HashSet<ResponseStatus> NotAvailableStatus = new HashSet<ResponseStatus>
        {
            ResponseStatus.Aborted,
            ResponseStatus.TimedOut
        };

        /// <summary>
        /// Builds a TRes from a send response. The raw texts, status code and elapsed time are set
        /// before parsing, so they are present even if mapping the items fails.
        /// </summary>
        private TRes ExtractSendDataResult<TResp, TRes, TResItem>(
            string entityName,
            string rawRequest,
            ResponseAndElapsed<List<SendDataResponse>> exec,
            Func<TResItem, SendDataResponse, TResItem> onItemDeserialized) 
            where TResItem : AbstractSendDataItem, new()
            where TRes : AbstractSendDataResult<TResItem>, new()
        {
            var result = new TRes
            {
                RawRequest         = rawRequest,
                RawResponse        = exec.Response.Content,
                ResponseStatusCode = exec.Response.StatusCode,
                ElapsedTime        = exec.Elapsed
            };

            try
            {
                // Each response entry becomes one item. LegacyId comes from CorrelationId, and
                // DynamicsId is Id as text, or null when there is no Id. Operation is C when
                // RecordCreated and U otherwise. Status is Ok when Error is null and Ko when it is
                // not. The callback can then change the item, as the release-status check does.
                var data = exec.Response.Data;
                result.Items = data
                    .Select(x => onItemDeserialized(new TResItem
                    {
                        LegacyId   = x.CorrelationId,
                        DynamicsId = x.Id?.ToString(),
                        Operation  = x.RecordCreated ? SendDataOperation.C : SendDataOperation.U,
                        Status     = x.Error == null ? SendDataStatus.Ok : SendDataStatus.Ko,
                        Message    = x.Error
                    },x))
                    .ToList();

                result.OverallMessage = string.Empty;
                // Overall status: all items Ok gives Ok, all Ko gives Ko, a mix gives Wr. An empty
                // response list gives Ok, because All is true for an empty sequence.
                result.OverallStatus  = result.Items.All(i => i.Status == SendDataStatus.Ok)
                    ? SendDataStatus.Ok
                    : result.Items.All(i => i.Status == SendDataStatus.Ko)
                        ? SendDataStatus.Ko
                        : SendDataStatus.Wr;
            }
            catch (Exception e)
            {
                // The parse error is only logged. The result is still returned with its raw data,
                // while Items and OverallStatus keep TRes's initial values.
                Log.ErrorException($"[{entityName}] Response could not be parsed or it does not match the exchange format", e);
            }

            return result;
        }

        /// <summary>
        /// Retrieve an access token
        /// </summary>
        /// <returns>An access token</returns>
        private TokenResponse RetrieveAccessToken()
        {
            try
            {
                // A client-credentials grant built from the credentials stored by the constructor.
                var tokenRequest = new TokenRequest
                {
                    GrantType    = "client_credentials",
                    ClientId     = _clientId,
                    ClientSecret = _clientSecret,
                    Resource     = _resource
                };

                var client             = new RestClient(AuthenticationServiceUri);
                var request            = new RestRequest(Method.POST);
                // Every value is escaped with Uri.EscapeDataString, so a secret containing & is
                // sent as %26 and cannot split the form body.
                request.AddParameter("application/x-www-form-urlencoded", $"grant_type={Uri.EscapeDataString(tokenRequest.GrantType)}&client_id={Uri.EscapeDataString(tokenRequest.ClientId)}&client_secret={Uri.EscapeDataString(tokenRequest.ClientSecret)}&resource={Uri.EscapeDataString(tokenRequest.Resource)}", ParameterType.RequestBody);

                // Each call makes a new POST to the authentication server; tokens are not cached
                // between operations.
                var resp = client.Execute<TokenResponse>(request);
                // On a non-success response the body is logged and an exception is thrown. The
                // outer catch logs again and wraps it, so callers always see
                // InvalidOperationException with the original as inner exception.
                if (!resp.IsSuccessful)
                {
                    Log.ErrorException("Authentication server responded with an error: {ErrorResponseContent}", resp.ErrorException, resp.Content);
                    throw new Exception("Authentication server responded with an error", resp.ErrorException);
                }

                // Returns the deserialized token, whose Expiration EnsureTokenIsValid later
                // checks.
                return resp.Data;
            }
            catch (Exception e)
            {
                Log.ErrorException("An error occurred while retrieving a valid access token", e);
                throw new InvalidOperationException("An error occurred while retrieving a valid access token", e);
            }
        }

        /// <summary>
        /// Aborted and timed-out responses throw ServiceErrorException with RestSharp's error
        /// message. Otherwise a response whose Data could not be deserialized throws too.
        /// StatusCode itself is not checked, so an HTTP error whose body still deserializes passes,
        /// and its code ends up in the result.
        /// </summary>
        private void CheckResponse<T>(string rawRequest, IRestResponse<T> response, TimeSpan elapsedTime)
        {
            if (NotAvailableStatus.Contains(response.ResponseStatus))
            {
                Log.ErrorException($"Wrong response status '{response.ResponseStatus}' - {response.ErrorMessage}", response.ErrorException);

                throw new ServiceErrorException(
                    response.ErrorMessage,
                    response.ErrorException,
                    rawRequest,
                    response.Content,
                    response.StatusCode,
                    elapsedTime);
            }

            if (response.Data == null)
            {
                Log.Error("Response data is null, client probably received an error message from the Integration service. Please check RawResponse property to inspect the full response.");

                throw new ServiceErrorException(
                    "Response data is null, which means client received an unexpected message. Please check RawResponse property to inspect the full response.",
                    rawRequest,
                    response.Content,
                    response.StatusCode,
                    elapsedTime);
            }
        }

        /// <summary>
        /// Pairs a response with the duration of the attempt that produced it.
        /// </summary>
        public struct ResponseAndElapsed<T>
        {
            public IRestResponse<T> Response { get; set; }
            public TimeSpan         Elapsed  { get; set; }
        }

        /// <summary>
        /// Makes up to retryCount attempts, one right after another with no delay. A
        /// ServiceErrorException on any attempt but the last is logged as a warning and the request
        /// is sent again; on the last attempt it propagates. Other exceptions propagate at once.
        /// With retryCount 3, failures on attempts 1 and 2 are retried and a failure on attempt 3
        /// is thrown. With zero or less, no request is sent and a plain Exception is thrown.
        /// </summary>
        private ResponseAndElapsed<T> TryExecute<T>(
            IRestClient client,
            IRestRequest request,
            string rawRequest,
            int retryCount) where T : new()
        {
            var sw = Stopwatch.StartNew();
            for (var count = 1; count <= retryCount; count ++)
            {
                try
                {
                    // Reset and Start make Elapsed measure only this attempt's Execute, not
                    // earlier failed attempts.
                    sw.Reset();
                    sw.Start();
                    var response = client.Execute<T>(request);
                    sw.Stop();

                    // this may throw a ServiceErrorException that we are catching right after
                    CheckResponse(rawRequest, response, sw.Elapsed);

                    return new ResponseAndElapsed<T>
                    {
                        Response = response,
                        Elapsed  = sw.Elapsed
                    };
                }
                catch (ServiceErrorException e) when (count < retryCount)
                {
                    // Reached only while attempts remain, because the filter excludes the final
                    // attempt.
                    Log.WarnException("Received an error response from the Integration Service, retrying the same request", e);
                }
            }

            throw new Exception();
        }

        /// <summary>
        /// Holds the four form values for the token request.
        /// </summary>
        private sealed class TokenRequest
        {
            public string ClientId     { get; set; }
            public string ClientSecret { get; set; }
            public string GrantType    { get; set; }
            public string Resource     { get; set; }
        }

        /// <summary>
        /// The deserialized token reply. Expires_On is read as seconds since the Unix epoch.
        /// </summary>
        private sealed class TokenResponse
        {
            public string Access_Token { get; set; }

            /// <summary>
            /// Computed on each read as the Unix epoch in UTC plus Expires_On seconds, so it is
            /// always an offset-zero value.
            /// </summary>
            public DateTimeOffset Expiration => 
                new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero).AddSeconds(Expires_On);

            public long Expires_On { get; set; }

            public string Token_Type { get; set; }
        }

        /// <summary>
        /// Set once in the constructor and read by every RetrieveAccessToken call.
        /// </summary>
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _resource;
    }
}
