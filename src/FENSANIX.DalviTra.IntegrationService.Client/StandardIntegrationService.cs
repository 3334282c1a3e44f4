/*
 * Talks to an Integration Service over HTTP POST with RestSharp, turning parameter objects into
 * XML bodies and replies into typed results. Single-entity operations serialize a node tree, strip
 * placeholder wrapper tags, embed the resulting string in an outer request and send it through
 * TryExecute, which retries on ServiceErrorException and validates each reply with CheckResponse;
 * ExtractSendDataResult then reads per-row and overall status. GetData pages by rewriting a shared
 * page-number filter value before each call, while SendData splits its input into pages and merges
 * their results. The only instance state is the service URL, and every request gets a new
 * RestClient.
 */
namespace FENSANIX.DalviTra.IntegrationService.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;

    using Newtonsoft.Json;

    using RestSharp;
    using RestSharp.Deserializers;
    using RestSharp.Serialization.Xml;
    using RestSharp.Serializers;

    using FENSANIX.DalviTra.IntegrationService.Client.Core;
    using FENSANIX.DalviTra.IntegrationService.Client.Exceptions;
    using FENSANIX.DalviTra.IntegrationService.Client.Logging;
    using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
    using FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard;
    using FENSANIX.DalviTra.IntegrationService.Client.Responses.Standard;
    using FENSANIX.DalviTra.IntegrationService.Client.Results;

    /// <summary>
    /// Provides the ability to connect to the standard Integration Service.
    /// </summary>
    public sealed class StandardIntegrationService : AbstractIntegrationService
    {
        /// <summary>
        /// Shared by all instances and used for retry warnings, errors logged just before
        /// rethrowing, and per-page trace messages.
        /// </summary>
        private static readonly ILog Log = LogProvider.For<StandardIntegrationService>();

        /// <summary>
        /// Empty set passed as the ignored-attribute list by the typed SendData overload, so every
        /// attribute of each item is serialized. It is shared by all calls, so adding anything to
        /// it would affect every later typed send.
        /// </summary>
        private static readonly HashSet<string> NoIgnoredParameters = new HashSet<string>();

        /// <summary>
        /// Column names requested from each row of a send-style reply in ExtractSendDataResult. The
        /// idlegacy, iddyn, operation and status keys are then read with the indexer, while message
        /// is read only after a ContainsKey check.
        /// </summary>
        private static readonly string[] ExpectedSendDataAttributes = { "idlegacy", "iddyn", "operation", "status", "message" };

        /// <summary>
        /// RestSharp transport outcomes that CheckResponse treats as the service being unreachable.
        /// Any of them raises ServiceErrorException before the body is inspected, and TryExecute
        /// may then retry the request.
        /// </summary>
        private static readonly HashSet<ResponseStatus> NotAvailableStatus = new HashSet<ResponseStatus> { ResponseStatus.Error, ResponseStatus.TimedOut, ResponseStatus.Aborted };

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardIntegrationService"/> class.
        /// </summary>
        /// <param name="serviceUrl">The service URL.</param>
        public StandardIntegrationService(string serviceUrl)
        {
            // Only null and empty strings are rejected here; a whitespace-only value passes this
            // check.
            if (string.IsNullOrEmpty(serviceUrl))
            {
                throw new ArgumentException("Service URL cannot be null or empty.", nameof(serviceUrl));
            }
            
            // Set once and read by every operation to build a fresh RestClient, so the target
            // cannot change after construction.
            ServiceUrl = serviceUrl;
        }

        /// <summary>
        /// Gets the url of the Integration Service.
        /// </summary>
        public string ServiceUrl { get; }
        
        /// <inheritdoc />
        protected override CanClosePurchaseOrderResult CanClosePurchaseOrderInternal(CanClosePurchaseOrderParameters p)
        {
            // The single item goes into the RemoveMe array so that, once the wrapper tags are
            // stripped from the serialized text, the item element sits directly under the company
            // node. Each call sends exactly one purchase ID.
            var requestNode = new CanClosePurchaseOrderNode
                                  {
                                      Company = p.Company, 
                                      RemoveMe = new[] { new Requests.Standard.CanClosePurchaseOrderItem { PurchID = p.PurchID } }
                                  };

            // Each call gets its own client; nothing is pooled or reused between operations.
            var client = new RestClient(ServiceUrl);
            // The plain RestSharp XML serializer is attached first only so it can turn the node
            // tree into a string; it is replaced before the body is added.
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            // Removing the opening, closing and self-closing RemoveMe tags flattens the array: the
            // text "<RemoveMe><X>…</X></RemoveMe>" becomes "<X>…</X>", and a self-closing RemoveMe
            // leaves nothing behind.
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMe>", string.Empty)
                .Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            // The swap must come after rawBody is produced. From here on the request is serialized
            // with the caller's schema, and GetRequestBody later uses this same serializer to
            // render RawRequest.
            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            // The flattened XML is assigned as a plain string to Entity; how that string is
            // written into the final body is decided by the custom serializer.
            request.AddXmlBody(new CanClosePurchaseOrderRequest { Entity = rawBody }, p.RequestXmlSchema);
            // Up to RetryCount attempts are made; a failure on the last attempt propagates to the
            // caller as ServiceErrorException.
            var resp = TryExecute<CanClosePurchaseOrderResponse>(client, request, p.RetryCount);

            // The name "canclosepo" is used only in the error log inside ExtractSendDataResult.
            // The callback receives each row's dictionary after the common fields have been
            // filled.
            var result = ExtractSendDataResult<CanClosePurchaseOrderResponse, CanClosePurchaseOrderResult, Results.CanClosePurchaseOrderItem>(
                "canclosepo",
                request,
                resp,
                (i, x) =>
                    {
                        // True only when the row has a canclosepo value that bool.TryParse reads
                        // as true, such as "true" or "True"; a missing key, "false", "1" or "yes"
                        // all give false.
                        i.CanClosePO = x.TryGetValue("canclosepo", out var a) && bool.TryParse(a, out var b) && b;
                        return i;
                    });
            return result;
        }

        /// <inheritdoc />
        protected override CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatusInternal(CheckPurchaseOrderReleaseStatusParameters p)
        {
            // One request item is built per input item. Every string field is normalized so that
            // an empty string and null both end up null, Legacy is always written through the
            // exchange culture, and Quantity and ServiceDate stay null when the input has no
            // value.
            var requestNode = new CheckPurchaseOrderReleaseStatusNode
                                  {
                                      Company = p.Company, 
                                      RemoveMe =
                                          p.Items
                                              .Select(
                                                  i => new Requests.Standard.CheckPurchaseOrderReleaseStatusItem
                                                           {
                                                               CompanyId =
                                                                   string.IsNullOrEmpty(i.CompanyId)
                                                                       ? null
                                                                       : i.CompanyId,
                                                               CostCenter =
                                                                   string.IsNullOrEmpty(i.CostCenter)
                                                                       ? null
                                                                       : i.CostCenter,
                                                               CurrencyCode =
                                                                   string.IsNullOrEmpty(i.CurrencyCode)
                                                                       ? null
                                                                       : i.CurrencyCode,
                                                               Description =
                                                                   string.IsNullOrEmpty(i.Description)
                                                                       ? null
                                                                       : i.Description,
                                                               InventCategory =
                                                                   string.IsNullOrEmpty(i.InventCategory)
                                                                       ? null
                                                                       : i.InventCategory,
                                                               InventCountry =
                                                                   string.IsNullOrEmpty(i.InventCountry)
                                                                       ? null
                                                                       : i.InventCountry,
                                                               InventDetail =
                                                                   string.IsNullOrEmpty(i.InventDetail)
                                                                       ? null
                                                                       : i.InventDetail,
                                                               InventNESNationality =
                                                                   string.IsNullOrEmpty(i.InventNESNationality)
                                                                       ? null
                                                                       : i.InventNESNationality,
                                                               InventRole =
                                                                   string.IsNullOrEmpty(i.InventRole)
                                                                       ? null
                                                                       : i.InventRole,
                                                               ItemId =
                                                                   string.IsNullOrEmpty(i.ItemId)
                                                                       ? null
                                                                       : i.ItemId,
                                                               LanguageId =
                                                                   string.IsNullOrEmpty(i.LanguageId)
                                                                       ? null
                                                                       : i.LanguageId,
                                                               Legacy = i.Legacy.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               PurchUnit = string.IsNullOrEmpty(i.PurchUnit)
                                                                               ? null
                                                                               : i.PurchUnit,
                                                               Quantity =
                                                                   i.Quantity?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               Requester =
                                                                   string.IsNullOrEmpty(i.Requester)
                                                                       ? null
                                                                       : i.Requester,
                                                               Resource =
                                                                   string.IsNullOrEmpty(i.Resource)
                                                                       ? null
                                                                       : i.Resource,
                                                               SalId =
                                                                   string.IsNullOrEmpty(i.SalId)
                                                                       ? null
                                                                       : i.SalId,
                                                               ServiceDate =
                                                                   i.ServiceDate?
                                                                       .ToString("yyyy-MM-dd"),
                                                               VendAccount =
                                                                   string.IsNullOrEmpty(i.VendAccount)
                                                                       ? null
                                                                       : i.VendAccount,
                                                               WorkCode =
                                                                   string.IsNullOrEmpty(i.WorkCode)
                                                                       ? null
                                                                       : i.WorkCode
                                                           }).ToArray()
                                  };

            // A new client per call, exactly as in the other single-entity operations.
            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            // With several items, stripping the RemoveMe tags leaves every item element as a
            // direct sibling under the node.
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMe>", string.Empty)
                .Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            // Swapped only after the flattened text exists, so the node tree itself is never
            // written by the schema-aware serializer.
            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            request.AddXmlBody(new CheckPurchaseOrderReleaseStatusRequest { Entity = rawBody }, p.RequestXmlSchema);
            // The response type passed here decides which root GetResult returns when
            // CheckResponse validates the reply.
            var resp = TryExecute<CheckPurchaseOrderReleaseStatusResponse>(client, request, p.RetryCount);

            // The name "check_po_release_status" appears only in error logs.
            var result = ExtractSendDataResult<CheckPurchaseOrderReleaseStatusResponse, CheckPurchaseOrderReleaseStatusResult, Results.CheckPurchaseOrderReleaseStatusItem>(
                "check_po_release_status",
                request,
                resp,
                (i, x) =>
                    {
                        // Reads the column poreleasestatuscheck, which differs from the entity
                        // name above; only a value that parses as true yields true.
                        i.POReleaseStatusCheck = x.TryGetValue("poreleasestatuscheck", out var a) && bool.TryParse(a, out var b) && b;
                        return i;
                    });
            return result;
        }

        /// <inheritdoc />
        protected override CreateInvoiceResult CreateInvoiceInternal(CreateInvoiceParameters p)
        {
            // Two levels of RemoveMe lists: the dummy root holds the invoices and each invoice
            // holds its lines, so the replacements below remove both wrapper levels in one pass,
            // leaving invoice elements under the root and line elements inside each invoice. Dates
            // use four-digit year, month and day; numbers go through the exchange culture; strings
            // are copied as given, empty strings included.
            var dummy = new CreateInvoiceDummy
            {
                RemoveMe = p.Entities.Select(
                    e => new CreateInvoiceParentNode
                        {
                            InvoiceDate = e.InvoiceDate?.ToString("yyyy-MM-dd"),
                            InvoiceId = e.InvoiceId,
                            LegalEntity = e.LegalEntity,
                            RemoveMe = e.Items.Select(
                                i => new CreateInvoiceChildNode
                                        {
                                            CigCodeDContratto = i.CigCodeDContratto,
                                            CigCodeDConv = i.CigCodeDConv,
                                            CigCodeDOA = i.CigCodeDOA,
                                            CigCodeDR = i.CigCodeDR,
                                            ContractCodeDContratto = i.ContractCodeDContratto,
                                            ContractCodeDConv = i.ContractCodeDConv,
                                            ContractCodeDOA = i.ContractCodeDOA,
                                            ContractCodeDR = i.ContractCodeDR,
                                            CupCodeDContratto = i.CupCodeDContratto,
                                            CupCodeDConv = i.CupCodeDConv,
                                            CupCodeDOA = i.CupCodeDOA,
                                            CupCodeDR = i.CupCodeDR,
                                            DataTypeADG = i.DataTypeADG,
                                            DateDContratto = i.DateDContratto?.ToString("yyyy-MM-dd"),
                                            DateDConv = i.DateDConv?.ToString("yyyy-MM-dd"),
                                            DateDOA = i.DateDOA?.ToString("yyyy-MM-dd"),
                                            DateDR = i.DateDR?.ToString("yyyy-MM-dd"),
                                            DatiContrattoDContratto = i.DatiContrattoDContratto?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                            IdDocumentDContratto = i.IdDocumentDContratto,
                                            IdDocumentDConv = i.IdDocumentDConv,
                                            IdDocumentDOA = i.IdDocumentDOA,
                                            IdDocumentDR = i.IdDocumentDR,
                                            InvoiceDate = i.InvoiceDate?.ToString("yyyy-MM-dd"),
                                            InvoiceId = i.InvoiceId,
                                            InvoiceRifNumLine = i.InvoiceRifNumLine?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                            ItemIdDContratto = i.ItemIdDContratto,
                                            ItemIdDConv = i.ItemIdDConv,
                                            ItemIdDDOA = i.ItemIdDDOA,
                                            ItemIdDR = i.ItemIdDR,
                                            LegalEntity = i.LegalEntity,
                                            RifDateADG = i.RifDateADG?.ToString("yyyy-MM-dd"),
                                            RifNumADG = i.RifNumADG?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                            RifNumLineDConv = i.RifNumLineDConv?.ToString(
                                                ExchangeFormatHandler.ItalianCultureInfo),
                                            RifNumLineDOA = i.RifNumLineDOA?.ToString(
                                                ExchangeFormatHandler.ItalianCultureInfo),
                                            RifNumLineDR = i.RifNumLineDR?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                            RifTextADG = i.RifTextADG
                                        }).ToList()
                        }).ToList()
            };

            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            // Because both list levels share the RemoveMe name, the same three replacements clean
            // the invoice level and the line level.
            var rawBody = request.XmlSerializer.Serialize(dummy).Replace("<RemoveMe>", string.Empty).Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            // The flattened XML goes into Entities here, where the other operations use Entity.
            request.AddXmlBody(new CreateInvoiceRequest { Entities = rawBody }, p.RequestXmlSchema);
            var resp = TryExecute<CreateInvoiceResponse>(client, request, p.RetryCount);

            // The callback returns each item unchanged, so invoice results carry only the common
            // row fields.
            var result = ExtractSendDataResult<CreateInvoiceResponse, CreateInvoiceResult, Results.CreateInvoiceItem>(
                "create_invoice",
                request,
                resp,
                (i, x) =>
                    {
                        return i;
                    });

            return result;
        }

        /// <inheritdoc />
        protected override CreatePurchaseOrderResult CreatePurchaseOrderInternal(CreatePurchaseOrderParameters p)
        {
            // Lines are mapped one to one. Legacy and LineId are always written through the
            // exchange culture, nullable numbers and dates stay null when missing, and every
            // string field turns empty into null.
            var requestNode = new CreatePurchaseOrderNode
                                  {
                                      Company = p.Company, 
                                      RemoveMe =
                                          p.Items
                                              .Select(
                                                  i => new Requests.Standard.CreatePurchaseOrderItem
                                                           {
                                                               Currency =
                                                                   string.IsNullOrEmpty(i.Currency)
                                                                       ? null
                                                                       : i.Currency,
                                                               Coefficient = i.Coefficient?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               CostCenter =
                                                                   string.IsNullOrEmpty(i.CostCenter)
                                                                       ? null
                                                                       : i.CostCenter,
                                                               Date = i.Date?.ToString("yyyy-MM-dd"),
                                                               Denomination = i.Denomination?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               ExtDescriptionLegacy =
                                                                   string.IsNullOrEmpty(i.ExtDescriptionLegacy) ? null : i.ExtDescriptionLegacy,
                                                               InventColorId =
                                                                   string.IsNullOrEmpty(i.InventColorId) ? null : i.InventColorId,
                                                               InventNesNationalityId =
                                                                   string.IsNullOrEmpty(i.InventNesNationalityId)
                                                                       ? null
                                                                       : i.InventNesNationalityId,
                                                               InventSeniorityId =
                                                                   string.IsNullOrEmpty(i.InventSeniorityId) ? null : i.InventSeniorityId,
                                                               InventSizeId =
                                                                   string.IsNullOrEmpty(i.InventSizeId) ? null : i.InventSizeId,
                                                               InventStyleId =
                                                                   string.IsNullOrEmpty(i.InventStyleId) ? null : i.InventStyleId,
                                                               LanguageId =
                                                                   string.IsNullOrEmpty(i.LanguageId) ? null : i.LanguageId,
                                                               Legacy = i.Legacy.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               PurchId = string.IsNullOrEmpty(i.PurchId) ? null : i.PurchId,
                                                               LegacyPurchId = string.IsNullOrEmpty(i.LegacyPurchId) ? null : i.LegacyPurchId,
                                                               PurchName = string.IsNullOrEmpty(i.PurchName) ? null : i.PurchName,
                                                               LegalEntity = string.IsNullOrEmpty(i.LegalEntity) ? null : i.LegalEntity,
                                                               LineDiscPerc =
                                                                   i.LineDiscPerc?.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               LineId =
                                                                   i.LineId.ToString(ExchangeFormatHandler.ItalianCultureInfo),
                                                               MaterialCategoryID = string.IsNullOrEmpty(i.MaterialCategoryID) ? null : i.MaterialCategoryID,
                                                               PurchAgreementLineID = string.IsNullOrEmpty(i.PurchAgreementLineId) ? null : i.PurchAgreementLineId,
                                                               Quantity = i.Quantity?.ToString(ExchangeFormatHandler.ItalianCultureInfo), 
                                                               RequesterCode = string.IsNullOrEmpty(i.RequesterCode) ? null : i.RequesterCode,
                                                               Resource = string.IsNullOrEmpty(i.Resource) ? null : i.Resource,
                                                               TotalDiscPerc = i.TotalDiscPerc?.ToString(ExchangeFormatHandler.ItalianCultureInfo), 
                                                               UnitPrice = i.UnitPrice?.ToString(ExchangeFormatHandler.ItalianCultureInfo), 
                                                               VendAccount = string.IsNullOrEmpty(i.VendAccount) ? null : i.VendAccount,
                                                               WorkCode = string.IsNullOrEmpty(i.WorkCode) ? null : i.WorkCode,
                                                               SalId = string.IsNullOrEmpty(i.SalId) ? null : i.SalId,
                                                               PurchUnit = string.IsNullOrEmpty(i.PurchUnit) ? null : i.PurchUnit,
                                                               AscesiBusinessNorm = string.IsNullOrEmpty(i.AscesiBusinessNorm) ? null : i.AscesiBusinessNorm,
                                                               AscesiCompetence = string.IsNullOrEmpty(i.AscesiCompetence) ? null : i.AscesiCompetence,
                                                               AscesiDominantItemId = string.IsNullOrEmpty(i.AscesiDominantItemId) ? null : i.AscesiDominantItemId,
                                                               AscesiNotes = string.IsNullOrEmpty(i.AscesiNotes) ? null : i.AscesiNotes,
                                                               AscesiVisitDescription = string.IsNullOrEmpty(i.AscesiVisitDescription) ? null : i.AscesiVisitDescription,
                                                               AscesiVisitPk = string.IsNullOrEmpty(i.AscesiVisitPk) ? null : i.AscesiVisitPk,
                                                               AscesiExpectedStartDate = i.AscesiExpectedStartDate?.ToString("yyyy-MM-dd"),
                                                               AscesiExpectedEndDate = i.AscesiExpectedEndDate?.ToString("yyyy-MM-dd"),
                                                               AscesiInventColorId = string.IsNullOrEmpty(i.AscesiInventColorId) ? null : i.AscesiInventColorId,
                                                               AscesiInventNESNationalityId = string.IsNullOrEmpty(i.AscesiInventNESNationalityId) ? null : i.AscesiInventNESNationalityId,
                                                               AscesiInventSeniorityId = string.IsNullOrEmpty(i.AscesiInventSeniorityId) ? null : i.AscesiInventSeniorityId,
                                                               AscesiInventSizeId = string.IsNullOrEmpty(i.AscesiInventSizeId) ? null : i.AscesiInventSizeId,
                                                               AscesiInventStyleId = string.IsNullOrEmpty(i.AscesiInventStyleId) ? null : i.AscesiInventStyleId
                                                           }).ToArray()
                                  };

            // Same request construction as the other single-entity operations: plain serializer
            // first, schema-aware serializer after flattening.
            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMe>", string.Empty)
                .Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            request.AddXmlBody(new CreatePurchaseOrderRequest { Entity = rawBody }, p.RequestXmlSchema);
            // Transport failures and replies without a root are retried up to RetryCount attempts.
            var resp = TryExecute<CreatePurchaseOrderResponse>(client, request, p.RetryCount);

            // "create_oda" appears only in error logs; rows are mapped with the common fields
            // only.
            var result = ExtractSendDataResult<CreatePurchaseOrderResponse, CreatePurchaseOrderResult, Results.CreatePurchaseOrderItem>(
                "create_oda",
                request,
                resp,
                (i, x) =>
                    {
                        return i;
                    });
            return result;
        }

        /// <inheritdoc />
        protected override CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceiptInternal(CreatePurchaseOrderReceiptParameters p)
        {
            // ReceiptDate is formatted directly with no null-conditional, while Company and SalId
            // are passed through as given, even if empty. Each item contributes only its purchase
            // ID.
            var requestNode = new CreatePurchaseOrderReceiptNode
                                  {
                                      Company = p.Company, 
                                      SalId = p.SalId, 
                                      ReceiptDate = p.ReceiptDate.ToString("yyyy-MM-dd"),
                                      RemoveMe =
                                          p.Items
                                              .Select(
                                                  i => new Requests.Standard.CreatePurchaseOrderReceiptItem
                                                           {
                                                               PurchId =
                                                                   string.IsNullOrEmpty(i.PurchId)
                                                                       ? null
                                                                       : i.PurchId
                                                           }).ToArray()
                                  };

            // A new client for this single request.
            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMe>", string.Empty)
                .Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            // The stripped XML becomes the Entity string of the outer receipt request.
            request.AddXmlBody(new CreatePurchaseOrderReceiptRequest { Entity = rawBody }, p.RequestXmlSchema);
            var resp = TryExecute<CreatePurchaseOrderReceiptResponse>(client, request, p.RetryCount);

            // "create_po_receipt" is used only for error logging.
            var result = ExtractSendDataResult<CreatePurchaseOrderReceiptResponse, CreatePurchaseOrderReceiptResult, Results.CreatePurchaseOrderReceiptItem>(
                "create_po_receipt",
                request,
                resp,
                (i, x) =>
                    {
                        return i;
                    });
            return result;
        }

        /// <inheritdoc />
        protected override GetDataResult GetDataInternal(GetDataParameters p)
        {
            // One-element array shared with the page-number filter below. Writing index 0 before
            // each request changes the page the serialized filter asks for, without rebuilding any
            // filter objects.
            var pageNumberFilterValues = new object[] { 0 };

            IEnumerable<Requests.Standard.GetDataSearchFilter> pagingFilters;
            // With paging on, two equality filters are appended: the page size fixed at PageSize,
            // and the page number reading from the shared array. With paging off, no paging
            // filters are sent and the loop below makes exactly one request.
            if (p.EnablePaging)
            {
                pagingFilters = new[]
                                    {
                                        new Requests.Standard.GetDataSearchFilter
                                            {
                                                Name = p.PageSizeFilterName, 
                                                Operator = Requests.Standard.GetDataSearchFilter.FilterMappings[GetDataFilterOperator.Equal], 
                                                Values = new object[] { p.PageSize }
                                            },
                                        new Requests.Standard.GetDataSearchFilter
                                            {
                                                Name = p.PageNumberFilterName, 
                                                Operator =
                                                    Requests.Standard.GetDataSearchFilter.FilterMappings[GetDataFilterOperator.Equal], 
                                                Values = pageNumberFilterValues
                                            }
                                    };
            }
            else
            {
                // An empty sequence, so the Union below adds nothing to the caller's filters.
                pagingFilters = Enumerable.Empty<Requests.Standard.GetDataSearchFilter>();
            }

            // Filters is a lazy query: Select and Union run again every time innerFilter is
            // serialized, so each serialization picks up the current page number. Caller operators
            // are translated through FilterMappings.
            var innerFilter = new GetDataSearchFilters
                                  {
                                      Filters = p.SearchFilters.Select(
                                          x => new Requests.Standard.GetDataSearchFilter
                                                   {
                                                       Name = x.Name, 
                                                       Operator =
                                                           Requests.Standard.GetDataSearchFilter.FilterMappings[x.Operator], 
                                                       Values = x.Values
                                                   }).Union(pagingFilters)
                                  };

            // Attributes are sent as one comma-joined string, so ["id", "name"] becomes "id,name".
            // The same request object is reused for every page, with only UpdatedFilter changing.
            var request = new GetDataRequest { EntityName = p.EntityName, EntityAttributes = string.Join(",", p.EntityAttributes.ToArray()) };

            // Starts empty with an OK status; each page then appends raw text, overwrites the
            // status and merges its items.
            var result = new GetDataResult
                             {
                                 RawRequest = string.Empty,
                                 RawResponse = string.Empty,
                                 ResponseStatusCode = HttpStatusCode.OK,
                                 Items = Enumerable.Empty<IDictionary<string, string>>()
                             };

            // currentPage starts at 0 and is incremented before use, so the first request asks for
            // page 1.
            bool fetchMore = true;
            int currentPage = 0;
            var downloadElapsedTime = TimeSpan.Zero;
            while (fetchMore)
            {
                // The pre-increment writes 1, 2, 3 and so on into the shared filter value before
                // the filter is serialized.
                pageNumberFilterValues[0] = ++currentPage;

                // Indented JSON of all filters, including the current page number, is carried in
                // the request as the UpdatedFilter text.
                request.UpdatedFilter = JsonConvert.SerializeObject(innerFilter, Formatting.Indented);

                Log.Trace($"[{p.EntityName}] Reading page {currentPage}...");

                #region Make the request

                // A fresh client and request per page, so settings such as the timeout are applied
                // anew for every page.
                var client = new RestClient(ServiceUrl);
                var req = new RestRequest(p.ServiceMethodName, Method.POST)
                              {
                                  XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema)
                              };

                // The whole GetDataRequest is written by the custom serializer with the caller's
                // schema; no RemoveMe flattening applies here.
                req.AddXmlBody(request, p.RequestXmlSchema);

                // Timeouts are in milliseconds: a TimeoutMinutes of 5 gives 5 × 60 × 1000 = 300000
                // ms for both Timeout and ReadWriteTimeout.
                req.Timeout = req.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;

                var exec = TryExecute<GetDataResponse>(client, req, p.RetryCount);
                // Only the successful attempt of each page is added, because TryExecute restarts
                // its stopwatch for every attempt.
                downloadElapsedTime += exec.Elapsed;

                #endregion

                // Rendered with the request's custom serializer, the same text that was sent.
                var rawRequest = GetRequestBody(req);
                var rawResponse = exec.Response.Content;

                // Labels are zero-based, so page 1 is logged as "Request #0". SafeStringConcat
                // stops appending once the log or the new chunk reaches the length limit.
                result.RawRequest = SafeStringConcat(result.RawRequest, $"Request #{currentPage-1}: {rawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                result.RawResponse = SafeStringConcat(result.RawResponse, $"Response #{currentPage-1}: {rawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);
                // Holds the status of the latest page. TryExecute returns only after CheckResponse
                // has passed, so a transport failure never reaches this line.
                result.ResponseStatusCode = exec.Response.StatusCode;

                try
                {
                    // Parses the page payload into one dictionary per row, keyed by the requested
                    // attributes. A missing payload or a format mismatch throws; it is logged and
                    // rethrown below, and the pages already read are abandoned.
                    var pageItems = ExchangeFormatHandler.Deserialize(
                        exec.Response.Data.Response,
                        p.EntityAttributes,
                        null)
                        .ToList();

                    int pageItemCount = pageItems.Count;
                    
                    // Stops when paging is off or the page is short. With PageSize 100 and 237
                    // matching rows, pages of 100, 100 and 37 give three requests. With exactly
                    // 200 rows, a third request returns 0 items and ends the loop.
                    if (!p.EnablePaging || pageItemCount < p.PageSize)
                    {
                        fetchMore = false;
                    }

                    // Raised for every page, including an empty last one, before its items are
                    // merged. The status reported here is always OK, whatever HTTP status is
                    // stored on the result.
                    p.PageReceived?.Invoke(new PageEventArgs
                                               {
                                                   RawRequest = rawRequest, 
                                                   RawResponse = rawResponse,
                                                   ResponseStatusCode = HttpStatusCode.OK, 
                                                   PageItems = pageItems, 
                                                   PageItemCount = pageItemCount,
                                                   PageNumber = currentPage
                                               });

                    if (pageItemCount > 0)
                    {
                        // Union is deferred: result.Items becomes a chain of queries over the page
                        // lists and is evaluated only when the caller enumerates it. Rows equal to
                        // earlier ones under the default equality comparer are dropped.
                        result.Items = result.Items.Union(pageItems);
                    }

                    // The item-count trace needs both the logger's trace level and the per-call
                    // flag; the "Reading page" trace above is written regardless of the flag.
                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {currentPage} successfully read {pageItemCount} items in {exec.Elapsed.TotalMilliseconds} msec");
                    }
                }
                catch (Exception ex)
                {
                    // Logged here with the entity name, then rethrown unchanged so the caller
                    // still receives the original exception.
                    Log.ErrorException($"[{p.EntityName}] Response is missing or it does not match the exchange format", ex);

                    throw;
                }
            }

            // The sum of the successful attempts' durations only; deserialization and PageReceived
            // handlers are not included.
            result.ElapsedTime = downloadElapsedTime;
            return result;
        }

        /// <inheritdoc />
        protected override GetDataResult<TItem> GetDataInternal<TItem>(GetDataParameters p)
        {
            // Same shared page-number array as in the untyped overload, rewritten before each
            // request.
            var pageNumberFilterValues = new object[] { 0 };

            IEnumerable<Requests.Standard.GetDataSearchFilter> pagingFilters;
            if (p.EnablePaging)
            {
                pagingFilters = new[]
                                    {
                                        new Requests.Standard.GetDataSearchFilter
                                            {
                                                Name = p.PageSizeFilterName, 
                                                Operator = Requests.Standard.GetDataSearchFilter.FilterMappings[GetDataFilterOperator.Equal], 
                                                Values = new object[] { p.PageSize }
                                            },
                                        new Requests.Standard.GetDataSearchFilter
                                            {
                                                Name = p.PageNumberFilterName, 
                                                Operator =
                                                    Requests.Standard.GetDataSearchFilter.FilterMappings[GetDataFilterOperator.Equal], 
                                                Values = pageNumberFilterValues
                                            }
                                    };
            }
            else
            {
                pagingFilters = Enumerable.Empty<Requests.Standard.GetDataSearchFilter>();
            }

            var innerFilter = new GetDataSearchFilters
                                  {
                                      Filters = p.SearchFilters.Select(
                                          x => new Requests.Standard.GetDataSearchFilter
                                                   {
                                                       Name = x.Name, 
                                                       Operator =
                                                           Requests.Standard.GetDataSearchFilter.FilterMappings[x.Operator], 
                                                       Values = x.Values
                                                   }).Union(pagingFilters)
                                  };

            var request = new GetDataRequest { EntityName = p.EntityName, EntityAttributes = string.Join(",", p.EntityAttributes.ToArray()) };

            // Typed counterpart of the untyped result; Items starts as an empty TItem sequence.
            var result = new GetDataResult<TItem>
                             {
                                 RawRequest = string.Empty,
                                 RawResponse = string.Empty,
                                 ResponseStatusCode = HttpStatusCode.OK,
                                 Items = Enumerable.Empty<TItem>()
                             };

            bool fetchMore = true;
            int currentPage = 0;
            var downloadElapsedTime = TimeSpan.Zero;
            while (fetchMore)
            {
                pageNumberFilterValues[0] = ++currentPage;

                request.UpdatedFilter = JsonConvert.SerializeObject(innerFilter, Formatting.Indented);

                Log.Trace($"[{p.EntityName}] Reading page {currentPage}...");

                #region Make the request

                var client = new RestClient(ServiceUrl);
                var req = new RestRequest(p.ServiceMethodName, Method.POST)
                              {
                                  XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema)
                              };

                req.AddXmlBody(request, p.RequestXmlSchema);

                req.Timeout = req.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;

                var exec = TryExecute<GetDataResponse>(client, req, p.RetryCount);
                downloadElapsedTime += exec.Elapsed;

                #endregion

                var rawRequest = GetRequestBody(req);
                var rawResponse = exec.Response.Content;

                result.RawRequest = SafeStringConcat(result.RawRequest, $"Request #{currentPage - 1}: {rawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                result.RawResponse = SafeStringConcat(result.RawResponse, $"Response #{currentPage - 1}: {rawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);
                result.ResponseStatusCode = exec.Response.StatusCode;

                try
                {
                    // Rows are materialized directly as TItem from the requested attributes, where
                    // the untyped overload produces dictionaries and passes null as a third
                    // argument.
                    var pageItems = ExchangeFormatHandler.Deserialize<TItem>(exec.Response.Data.Response, p.EntityAttributes)
                        .ToList();

                    int pageItemCount = pageItems.Count;
                    
                    if (!p.EnablePaging || pageItemCount < p.PageSize)
                    {
                        fetchMore = false;
                    }

                    p.PageReceived?.Invoke(new PageEventArgs
                                               {
                                                   RawRequest = rawRequest,
                                                   RawResponse = rawResponse,
                                                   ResponseStatusCode = HttpStatusCode.OK, 
                                                   PageItems = pageItems, 
                                                   PageItemCount = pageItemCount,
                                                   PageNumber = currentPage
                                               });

                    if (pageItemCount > 0)
                    {
                        // Deferred Union over TItem lists; duplicate removal depends on TItem's
                        // own Equals and GetHashCode.
                        result.Items = result.Items.Union(pageItems);
                    }

                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {currentPage} successfully read {pageItemCount} items in {exec.Elapsed.TotalMilliseconds} msec");
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorException($"[{p.EntityName}] Response is missing or it does not match the exchange format", ex);

                    throw;
                }

                // Updated after every page inside the loop; on return it holds the total across
                // all pages.
                result.ElapsedTime = downloadElapsedTime;
            }

            return result;
        }

        /// <inheritdoc />
        protected override SendDataResult SendDataInternal(SendDataParameters p)
        {
            // Starts as the type's default and is replaced with each page's serialization, which
            // the catch block logs if something fails.
            var serialized = default(ExchangeFormatHandler.SerializationResult);
            // Raw request and response of the last page that got a result, kept only for the error
            // log.
            string lastPageRequest = null;
            string lastPageResponse = null;
            try
            {
                List<SendDataResult> pageResults = new List<SendDataResult>();
                var settings = new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore, // We assume most of the values to be usually null
                    TypeNameHandling = TypeNameHandling.None
                };

                // Send the data page by page.
                var enumerator = p.Items.GetEnumerator();
                // fetchMore is recomputed after each page; the loop also exits through break when
                // a page collects no items.
                bool fetchMore = true;
                int currentPage = 0;
                var pageTimer = new Stopwatch();
                while (fetchMore)
                {
                    // Up to PageSize items are taken from the enumerator, which keeps its position
                    // across iterations, so every input item lands in exactly one page.
                    var pageItems = new List<IDictionary<string, object>>();

                    // The size test runs before MoveNext. With the operands reversed, filling a
                    // page would advance the enumerator once more and that item would be skipped.
                    for (int i = 0; i < p.PageSize && enumerator.MoveNext(); i++)
                    {
                        pageItems.Add(enumerator.Current);
                    }

                    // Reached when the input is empty or its count is an exact multiple of
                    // PageSize: 200 items with PageSize 100 send two full pages, then this empty
                    // third pass ends the loop without making a request.
                    if (pageItems.Count == 0)
                    {
                        // No more items.
                        Log.Debug($"[{p.EntityName}] No more items available, stopping send operation");
                        break;
                    }

                    // Only this page is serialized, leaving out the caller's ignored attributes.
                    serialized = ExchangeFormatHandler.Serialize(p.EntityName, pageItems, p.IgnoredAttributes);
                    // A full page means more items may follow: if the serializer reports 100, 100
                    // and 50 rows for PageSize 100, the third page ends the loop.
                    fetchMore = serialized.RowCount == p.PageSize;

                    Log.Trace($"[{p.EntityName}] Sending page {currentPage + 1}...");
                    
                    // The serialized page becomes the Updates text of the outer request.
                    var request = new SendDataRequest { Updates = serialized.Message };

                    var client = new RestClient(ServiceUrl);
                    var req = new RestRequest(p.ServiceMethodName, Method.POST)
                                  {
                                      XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema)
                                  };

                    req.AddXmlBody(request, p.RequestXmlSchema);

                    req.Timeout = req.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;

                    var exec = TryExecute<SendDataResponse>(client, req, p.RetryCount);
                    // Identity callback: send rows carry only the common fields. A reply that
                    // cannot be parsed is logged inside ExtractSendDataResult and does not stop
                    // the loop.
                    var pageResult = ExtractSendDataResult<SendDataResponse, SendDataResult, SendDataItem>(p.EntityName, req, exec, (i, x) => i);
                    pageResults.Add(pageResult);

                    // Remembered so the catch block can log the most recent exchange if a later
                    // page throws.
                    lastPageRequest = pageResult.RawRequest;
                    lastPageResponse = pageResult.RawResponse;
                    // Status for the event: a non-OK HTTP status is passed through, an OK reply
                    // whose overall status is not Ok is reported as 400 BadRequest, and anything
                    // else is 200 OK. This mapped code goes only to PageSent, not to the stored
                    // page result.
                    var pageResponseStatusCode = pageResult.ResponseStatusCode != HttpStatusCode.OK
                                                     ? pageResult.ResponseStatusCode
                                                     : (pageResult.OverallStatus != SendDataStatus.Ok
                                                            ? HttpStatusCode.BadRequest
                                                            : HttpStatusCode.OK);

                    // Incremented before the event, so PageNumber is 1-based, while the merged raw
                    // logs below number pages from 0.
                    currentPage += 1;
                    p.PageSent?.Invoke(new PageEventArgs
                                           {
                                               RawRequest = pageResult.RawRequest,
                                               RawResponse = pageResult.RawResponse, 
                                               ResponseStatusCode = pageResponseStatusCode,
                                               PageItems = pageItems, 
                                               PageItemCount = pageItems.Count, 
                                               PageNumber = currentPage,
                                               ResponseItems = pageResult.Items,
                                               ResponseItemCount = pageResult.Items.Count
                                           });

                    if (Log.IsTraceEnabled() && p.EnablePageLogging)
                    {
                        Log.Trace($"[{p.EntityName}] Page {currentPage} successfully sent {pageItems.Count} items in {pageTimer.ElapsedMilliseconds} msec");
                    }
                }

                #region Done

                // The merged result starts as Ok and OK with empty text. An empty input reaches
                // here with no pages and is returned in exactly this state.
                var result = new SendDataResult
                    {
                        OverallMessage = string.Empty,
                        OverallStatus = SendDataStatus.Ok,
                        Items = new List<SendDataItem>(),
                        RawRequest = string.Empty,
                        RawResponse = string.Empty,
                        ResponseStatusCode = HttpStatusCode.OK
                    };

                // n is the zero-based page label used in the merged message and the raw logs.
                int n = 0;
                var reportedItems = new List<SendDataItem>();
                TimeSpan totalElapsed = TimeSpan.Zero;
                foreach (var pageResult in pageResults)
                {
                    // Every page adds a message block, even an empty one, so three pages produce
                    // "Message #0: …", "Message #1: …" and "Message #2: …".
                    result.OverallMessage += $"Message #{n}: {pageResult.OverallMessage}{Environment.NewLine}{Environment.NewLine}";

                    // Any page whose status is not Ok, None included, downgrades the overall
                    // status to Wr. Once it is Wr it stays Wr, so the individual page statuses are
                    // not kept here.
                    if (pageResult.OverallStatus != SendDataStatus.Ok &&
                        result.OverallStatus != SendDataStatus.Wr)
                    {
                        result.OverallStatus = SendDataStatus.Wr;
                    }
                    
                    // Items are concatenated in page order without de-duplication.
                    reportedItems.AddRange(pageResult.Items);

                    // Requests and responses have separate length limits; a chunk is dropped once
                    // the log or the chunk itself reaches its limit.
                    result.RawRequest = SafeStringConcat(result.RawRequest, $"Request #{n}: {pageResult.RawRequest}{Environment.NewLine}{Environment.NewLine}", p.MaxRawRequestLength);
                    result.RawResponse = SafeStringConcat(result.RawResponse, $"Response #{n}: {pageResult.RawResponse}{Environment.NewLine}{Environment.NewLine}", p.MaxRawResponseLength);

                    // The last non-OK HTTP status among the pages wins; if every page was OK the
                    // code stays 200.
                    if (pageResult.ResponseStatusCode != HttpStatusCode.OK)
                    {
                        result.ResponseStatusCode = pageResult.ResponseStatusCode;
                    }

                    // Adds each page's successful attempt; time spent between pages is not
                    // counted.
                    totalElapsed = totalElapsed.Add(pageResult.ElapsedTime);
                    n += 1;
                }

                result.Items = reportedItems;
                result.ElapsedTime = totalElapsed;

                return result;

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure, including a ServiceErrorException after the last retry, is logged
                // with context and rethrown; this method does nothing to undo pages already sent.
                Log.ErrorException($"[{p.EntityName}] An error occurred while sending data", ex);
                
                // The row count and serialized message of the most recent page, which may be the
                // failing page or one that was already accepted.
                if (!string.IsNullOrWhiteSpace(serialized.Message))
                {
                    Log.Error($"[{p.EntityName}] Row count: {serialized.RowCount}. Message: {serialized.Message}");
                }

                if (!string.IsNullOrWhiteSpace(lastPageRequest))
                {
                    Log.Error($"[{p.EntityName}] Raw request: {lastPageRequest}");
                }

                if (!string.IsNullOrWhiteSpace(lastPageResponse))
                {
                    Log.Error($"[{p.EntityName}] Raw response: {lastPageResponse}");
                }

                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <inheritdoc />
        protected override SendDataResult SendDataInternal<TItem>(SendDataParameters<TItem> p)
        {
            // Every item goes into a single request, with no paging and no ignored attributes;
            // only the serialized text is kept.
            var serialized = ExchangeFormatHandler.Serialize(p.EntityName, p.Items, NoIgnoredParameters)
                .Message;

            var request = new SendDataRequest { Updates = serialized };

            var client = new RestClient(ServiceUrl);
            var req = new RestRequest(p.ServiceMethodName, Method.POST)
                          {
                              XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema)
                          };

            req.AddXmlBody(request, p.RequestXmlSchema);

            req.Timeout = req.ReadWriteTimeout = p.TimeoutMinutes * 60 * 1000;

            // No page events are raised by this overload.
            var exec = TryExecute<SendDataResponse>(client, req, p.RetryCount);

            // The result of the single request is returned as it comes from ExtractSendDataResult,
            // with no merging step.
            var result = ExtractSendDataResult<SendDataResponse, SendDataResult, SendDataItem>(p.EntityName, req, exec, (i, x) => i);
            return result;
        }

        /// <inheritdoc />
        protected override SendPunchDataResult SendPunchDataInternal(SendPunchDataParameters p)
        {
            // Three nested levels: the header, one node per punch header, and one entry per
            // overtime. Both lists are named RemoveMe, so the shared replacements below flatten
            // both. Minute counts go through the exchange culture; Legacy, Matricola and
            // TipoStraordinario are copied as given, and only AbsenceCode turns empty into null.
            var requestNode = new Requests.Standard.SendPunchDataHeader
                                           {
                                               Data = p.Data.ToString("yyyy-MM-dd"), 
                                               Matricola = p.Matricola, 
                                               RemoveMe = p.Headers.Select(
                                                   h => new SendPunchDataNode
                                                            {
                                                                Data = h.Data.ToString("yyyy-MM-dd"),
                                                                Matricola = h.Matricola,
                                                                MinutiIntervento = h.MinutiIntervento.ToString(
                                                                    ExchangeFormatHandler.ItalianCultureInfo),
                                                                Legacy = h.Legacy,
                                                                AbsenceCode = string.IsNullOrEmpty(h.AbsenceCode) ? null : h.AbsenceCode,
                                                                RemoveMe = h.Overtimes.Select(
                                                                    i => new Requests.Standard.SendPunchDataOvertime
                                                                             {
                                                                                 Data = i.Data.ToString("yyyy-MM-dd"),
                                                                                 MinutiStraordinario = i.MinutiStraordinario
                                                                                     .ToString(
                                                                                         ExchangeFormatHandler
                                                                                             .ItalianCultureInfo),
                                                                                 Matricola = i.Matricola,
                                                                                 TipoStraordinario = i.TipoStraordinario
                                                                             }).ToList()

                                                            }).ToList()
                                           };

            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            // Removes every RemoveMe tag at both nesting levels, leaving nodes directly under the
            // header and overtime entries directly inside their node.
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMe>", string.Empty)
                .Replace("</RemoveMe>", string.Empty)
                .Replace("<RemoveMe />", string.Empty);

            // From here on the caller's schema applies to the outer request.
            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);

            request.AddXmlBody(new SendPunchDataRequest { Entity = rawBody }, p.RequestXmlSchema);
            var resp = TryExecute<SendPunchDataResponse>(client, request, p.RetryCount);

            // "punch_data" appears only in the error log.
            var result = ExtractSendDataResult<SendPunchDataResponse, SendPunchDataResult, SendPunchDataItem>(
                "punch_data",
                request,
                resp,
                (i, x) =>
                    {
                        return i;
                    });

            return result;
        }

        /// <inheritdoc />
        protected override SendTrayDataResult SendTrayDataInternal(SendTrayDataParameters p)
        {
            // Top-level strings turn empty into null, and TechnicalStatus is written as a decimal
            // number with format "D". Null Tasks or Teams become empty arrays. Each task's
            // Parameters fill up to ten fixed name/value slots by position: with three entries,
            // slots 1–3 get the key and the value formatted through the exchange culture and slots
            // 4–10 stay null. Entries after the tenth are not sent, and a null list leaves every
            // slot null.
            var requestNode = new SendTrayDataNode
                                  {
                                      Origin = string.IsNullOrEmpty(p.Origin) ? null : p.Origin,
                                      SubProjectCode = string.IsNullOrEmpty(p.SubProjectCode) ? null : p.SubProjectCode,
                                      Object = string.IsNullOrEmpty(p.Object) ? null : p.Object,
                                      WorkCode = string.IsNullOrEmpty(p.WorkCode) ? null : p.WorkCode,
                                      TechnicalStatus = p.TechnicalStatus.ToString("D"),
                                      WorkStartDate = p.WorkStartDate?.ToString("yyyy-MM-dd"),
                                      WorkEndDate = p.WorkEndDate?.ToString("yyyy-MM-dd"),
                                      CostCenterResponsibleOffice = string.IsNullOrEmpty(p.CostCenterResponsibleOffice) ? null : p.CostCenterResponsibleOffice,
                                      WorkOwner = string.IsNullOrEmpty(p.WorkOwner) ? null : p.WorkOwner,
                                      RemoveMeTrayItems = (p.Tasks ?? Enumerable.Empty<SendTrayDataTask>()).Select(
                                          i => new SendTrayDataTrayItem
                                                   {
                                                       CommercialTaskCode = string.IsNullOrEmpty(i.CommercialTaskCode) ? null : i.CommercialTaskCode,
                                                       AssetId = string.IsNullOrEmpty(i.AssetId) ? null : i.AssetId,
                                                       TechnicalTaskCode = string.IsNullOrEmpty(i.TechnicalTaskCode) ? null : i.TechnicalTaskCode,
                                                       TaskStartDate = i.TaskStartDate?.ToString("yyyy-MM-dd"),
                                                       TaskCloseDate = i.TaskCloseDate?.ToString("yyyy-MM-dd"),
                                                       TaskStatus = i.TaskStatus.ToString("D"),
                                                       ParameterName1 = i.Parameters?.Count > 0 ? i.Parameters[0].Key : null,
                                                       ParameterName2 = i.Parameters?.Count > 1 ? i.Parameters[1].Key : null,
                                                       ParameterName3 = i.Parameters?.Count > 2 ? i.Parameters[2].Key : null,
                                                       ParameterName4 = i.Parameters?.Count > 3 ? i.Parameters[3].Key : null,
                                                       ParameterName5 = i.Parameters?.Count > 4 ? i.Parameters[4].Key : null,
                                                       ParameterName6 = i.Parameters?.Count > 5 ? i.Parameters[5].Key : null,
                                                       ParameterName7 = i.Parameters?.Count > 6 ? i.Parameters[6].Key : null,
                                                       ParameterName8 = i.Parameters?.Count > 7 ? i.Parameters[7].Key : null,
                                                       ParameterName9 = i.Parameters?.Count > 8 ? i.Parameters[8].Key : null,
                                                       ParameterName10 = i.Parameters?.Count > 9 ? i.Parameters[9].Key : null,
                                                       ParameterValue1 = i.Parameters?.Count > 0 ? i.Parameters[0].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue2 = i.Parameters?.Count > 1 ? i.Parameters[1].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue3 = i.Parameters?.Count > 2 ? i.Parameters[2].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue4 = i.Parameters?.Count > 3 ? i.Parameters[3].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue5 = i.Parameters?.Count > 4 ? i.Parameters[4].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue6 = i.Parameters?.Count > 5 ? i.Parameters[5].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue7 = i.Parameters?.Count > 6 ? i.Parameters[6].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue8 = i.Parameters?.Count > 7 ? i.Parameters[7].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue9 = i.Parameters?.Count > 8 ? i.Parameters[8].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null,
                                                       ParameterValue10 = i.Parameters?.Count > 9 ? i.Parameters[9].Value.ToString(ExchangeFormatHandler.ItalianCultureInfo) : null
                                                   }).ToArray(),
                                      RemoveMeTeamItems = (p.Teams ?? Enumerable.Empty<SendTrayDataTeam>()).Select(
                                          i => new SendTrayDataTeamItem
                                                   {
                                                       ResourceCode = string.IsNullOrEmpty(i.ResourceCode) ? null : i.ResourceCode,
                                                       StartDate = i.StartDate?.ToString("yyyy-MM-dd"),
                                                       EndDate = i.EndDate?.ToString("yyyy-MM-dd")
                                                   }).ToArray()
                                  };

            var client = new RestClient(ServiceUrl);
            var request = new RestRequest(p.ServiceMethodName, Method.POST) { XmlSerializer = new XmlRestSerializer() };
            // Both wrapper names are stripped, including their self-closing forms, so task and
            // team elements sit directly under the tray node. The RemoveMe replacements used
            // elsewhere would not match these longer names.
            var rawBody = request.XmlSerializer.Serialize(requestNode)
                .Replace("<RemoveMeTrayItems>", string.Empty)
                .Replace("</RemoveMeTrayItems>", string.Empty)
                .Replace("<RemoveMeTrayItems />", string.Empty)
                .Replace("<RemoveMeTeamItems>", string.Empty)
                .Replace("</RemoveMeTeamItems>", string.Empty)
                .Replace("<RemoveMeTeamItems />", string.Empty);

            request.XmlSerializer = new CustomXmlSerializer(p.RequestXmlSchema);
            
            // The stripped XML becomes the Entity string of the tray request.
            request.AddXmlBody(new SendTrayDataRequest { Entity = rawBody }, p.RequestXmlSchema);
            var resp = TryExecute<SendTrayDataResponse>(client, request, p.RetryCount);

            // "tray_data" is used only for error logging.
            var result = ExtractSendDataResult<SendTrayDataResponse, SendTrayDataResult, SendTrayDataItem>(
                "tray_data",
                request,
                resp,
                (i, x) =>
                    {
                        return i;
                    });
            
            return result;
        }

        /// <summary>
        /// Appends toBeAdded only when both the existing text and the new chunk are shorter than
        /// maxLength; otherwise source is returned unchanged. The check is per chunk, so the total
        /// can exceed the limit: with maxLength 1000, a 900-character log plus a 500-character
        /// chunk gives 1400 characters, and every later chunk is then dropped. A maxLength of 0
        /// never appends, and a null source counts as empty.
        /// </summary>
        private static string SafeStringConcat(string source, string toBeAdded, int maxLength)
        {
            if (source == null)
            {
                source = string.Empty;
            }

            return source.Length < maxLength && toBeAdded.Length < maxLength
                       ? source + toBeAdded
                       : source;
        }

        /// <summary>
        /// Builds a send-style result from one executed request. The raw request, raw content, HTTP
        /// status and elapsed time are set first, then the rows and the overall status are parsed.
        /// Each row is mapped to the common fields and passed with its dictionary to
        /// onItemDeserialized, which can copy extra columns. A parse error is logged, not rethrown,
        /// so the caller still gets the raw data but possibly no Items, OverallStatus or
        /// OverallMessage.
        /// </summary>
        private TRes ExtractSendDataResult<TResp, TRes, TResItem>(
            string entityName,
            IRestRequest request,
            ResponseAndElapsed<TResp> exec,
            Func<TResItem, IDictionary<string, string>, TResItem> onItemDeserialized)
            where TResp : AbstractSendDataResponse
            where TRes : AbstractSendDataResult<TResItem>, new()
            where TResItem : AbstractSendDataItem, new()
        {
            // These fields are set before parsing, so they survive even if the parsing below
            // fails.
            var result = new TRes
            {
                RawRequest = GetRequestBody(request),
                RawResponse = exec.Response.Content,
                ResponseStatusCode = exec.Response.StatusCode,
                ElapsedTime = exec.Elapsed
            };

            // Case-insensitive, so lookups of "status" and "message" match keys in any casing.
            var overall = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // GetResult returns the payload root, the same value CheckResponse already checked
                // for null.
                var resultData = exec.Response.Data.GetResult();
                // ToList forces the lazy Select to run inside the try, so an unknown operation or
                // status value rejected by Enum.Parse (which ignores case) is caught here rather
                // than when the caller enumerates the items. Empty operation or status strings map
                // to None.
                result.Items =
                    ExchangeFormatHandler.Deserialize(resultData, ExpectedSendDataAttributes, overall)
                        .Select(
                            x => onItemDeserialized(
                                new TResItem
                                    {
                                        LegacyId = x["idlegacy"],
                                        DynamicsId = x["iddyn"],
                                        Operation = string.IsNullOrEmpty(x["operation"])
                                                        ? SendDataOperation.None
                                                        : (SendDataOperation)
                                                          Enum.Parse(
                                                              typeof(SendDataOperation),
                                                              x["operation"],
                                                              true),
                                        Status = string.IsNullOrEmpty(x["status"])
                                                     ? SendDataStatus.None
                                                     : (SendDataStatus)Enum.Parse(
                                                         typeof(SendDataStatus),
                                                         x["status"],
                                                         true),
                                        Message = x.ContainsKey("message") ? x["message"] : string.Empty
                                    },
                                x)).ToList();

                // overall is passed to Deserialize above and read only afterwards. If it has no
                // status key, the indexer throws KeyNotFoundException, which the catch below logs.
                result.OverallStatus = string.IsNullOrEmpty(overall["status"])
                                           ? SendDataStatus.None
                                           : (SendDataStatus)Enum.Parse(typeof(SendDataStatus), overall["status"], true);

                // A missing message gives an empty string rather than an exception.
                result.OverallMessage = overall.ContainsKey("message") ? overall["message"] : string.Empty;
            }
            catch (Exception ex)
            {
                // Not rethrown: the partly filled result is returned.
                Log.ErrorException($"[{entityName}] Response is missing or it does not match the exchange format", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the first request-body parameter: a string value as it is, any other object
        /// serialized with the request's current XmlSerializer, and a null value as an empty
        /// string; the result is null when there is no body parameter. The operations swap in
        /// CustomXmlSerializer before adding the body, so the text reflects the schema-aware
        /// serializer.
        /// </summary>
        private static string GetRequestBody(IRestRequest request)
        {
            return request.Parameters
                .Where(x => x.Type == ParameterType.RequestBody)
                .Select(
                    x =>
                        {
                            if (x.Value == null)
                            {
                                return string.Empty;
                            }

                            return x.Value as string ?? request.XmlSerializer.Serialize(x.Value);
                        })
                .FirstOrDefault();
        }

        /// <summary>
        /// Throws ServiceErrorException carrying the request body, raw content, HTTP status and
        /// elapsed time when a response cannot be used. Transport failures are checked first. After
        /// that, a missing deserialized object, a null getRoot or a null root leads to an attempt
        /// to read the content as a Fault; its detail message is used when present, otherwise a
        /// generic message.
        /// </summary>
        private void CheckResponse<T>(IRestRequest request, IRestResponse<T> response, Func<T, object> getRoot, TimeSpan elapsedTime)
        {
            if (NotAvailableStatus.Contains(response.ResponseStatus))
            {
                Log.ErrorException($"Wrong response status '{response.ResponseStatus}' - {response.ErrorMessage}", response.ErrorException);
                throw new ServiceErrorException(response.ErrorMessage, response.ErrorException, GetRequestBody(request), response.Content, response.StatusCode, elapsedTime);
            }

            if (response.Data == null || getRoot == null || getRoot(response.Data) == null)
            {
                // A fault body has a different shape from T, so it is deserialized separately from
                // the raw content with RestSharp's XmlDeserializer.
                var fault = new XmlDeserializer().Deserialize<Fault>(response);
                if (fault != null)
                {
                    // All three links must be present; a fault without Detail, FaultDetails or
                    // Message falls through to the generic error below.
                    if (fault.Detail != null && fault.Detail.FaultDetails != null && fault.Detail.FaultDetails.Message != null)
                    {
                        Log.Error("We probably received an error page from the Integration service. Please see the RawResponse property to view the full response.");
                        throw new ServiceErrorException(fault.Detail.FaultDetails.Message, GetRequestBody(request), response.Content, response.StatusCode, elapsedTime);
                    }
                }
                Log.Error("Response root object is null, we probably received an error page from the Integration service. Please see the RawResponse property to view the full response.");
                throw new ServiceErrorException("Response root object is null, which means we got an unexpected message.", GetRequestBody(request), response.Content, response.StatusCode, elapsedTime);
            }
        }

        /// <summary>
        /// Runs the request up to retryCount times and returns the first response that passes
        /// CheckResponse, together with that attempt's duration. A ServiceErrorException on any
        /// attempt before the last is logged and retried at once with the same request; on the last
        /// attempt the filter is false and the exception propagates. Other exception types are
        /// never retried. With retryCount 3, failures on attempts 1 and 2 are logged, and a failure
        /// on attempt 3 reaches the caller.
        /// </summary>
        private ResponseAndElapsed<T> TryExecute<T>(IRestClient client, IRestRequest request, int retryCount)
            where T : Responses.IIntegrationResponse, new()
        {
            var sw = Stopwatch.StartNew();
            for (int i = 1; i <= retryCount; i++)
            {
                try
                {
                    // Reset and Start on every attempt, so Elapsed measures only the current
                    // attempt, not earlier failed ones.
                    sw.Reset();
                    sw.Start();
                    var response = client.Execute<T>(request);
                    sw.Stop();
                    // Every response type exposes GetResult through IIntegrationResponse, so one
                    // root check serves all operations.
                    CheckResponse(request, response, r => r.GetResult(), sw.Elapsed);
                
                    return new ResponseAndElapsed<T>
                               {
                                   Response = response,
                                   Elapsed = sw.Elapsed
                               };
                }
                catch (ServiceErrorException ex) when (i < retryCount)
                {
                    // Logged as a warning only; the loop continues with the next attempt.
                    Log.WarnException("Received an error response from the Integration Service, retrying the same request", ex);
                }
            }

            // Reached only when retryCount is zero or negative, because the loop body never runs;
            // otherwise every path inside returns or throws.
            throw new Exception();
        }

        /// <summary>
        /// Pairs a RestSharp response with the measured duration of the attempt that produced it.
        /// </summary>
        private struct ResponseAndElapsed<T>
        {
            public TimeSpan Elapsed { get; set; }

            public IRestResponse<T> Response { get; set; }
        }

        /// <summary>
        /// XML shape of a fault body, with Code/Value, Reason/Text and Detail/FaultDetails/Message,
        /// named for both XmlSerializer and RestSharp. CheckResponse reads only
        /// Detail.FaultDetails.Message.
        /// </summary>
        [Serializable]
        [XmlRoot(ElementName = "Fault", IsNullable = false)]
        [SerializeAs(Name = "Fault")]
        public class Fault
        {
            /// <summary>
            /// A public parameterless constructor, which XmlSerializer requires for every type it
            /// deserializes.
            /// </summary>
            public Fault()
            {
            }

            /// <summary>
            /// Holds the text of the fault's Code element.
            /// </summary>
            [Serializable]
            public class InternalCode
            {
                public InternalCode()
                {
                }

                [XmlElement(ElementName = "Value")]
                [SerializeAs(Name = "Value")]
                public string Value { get; set; }
            }

            /// <summary>
            /// Wraps FaultDetails, the element that carries the message CheckResponse reports.
            /// </summary>
            [Serializable]
            public class InternalDetail
            {
                public InternalDetail()
                {
                }

                [XmlElement(ElementName = "FaultDetails")]
                [SerializeAs(Name = "FaultDetails")]
                public InternalMessage FaultDetails { get; set; }
            }

            /// <summary>
            /// Holds the Message text that becomes the ServiceErrorException message.
            /// </summary>
            [Serializable]
            public class InternalMessage
            {
                public InternalMessage()
                {
                }

                [XmlElement(ElementName = "Message")]
                [SerializeAs(Name = "Message")]
                public string Message { get; set; }
            }

            /// <summary>
            /// Holds the text of the fault's Reason element.
            /// </summary>
            [Serializable]
            public class InternalReason
            {
                public InternalReason()
                {
                }

                [XmlElement(ElementName = "Text")]
                [SerializeAs(Name = "Text")]
                public string Text { get; set; }
            }

            /// <summary>
            /// With IsNullable false, XmlSerializer leaves a null Code out instead of writing it
            /// with xsi:nil; the same holds for Detail and Reason.
            /// </summary>
            [XmlElement(ElementName = "Code", IsNullable = false)]
            [SerializeAs(Name = "Code")]
            public InternalCode Code { get; set; }

            [XmlElement(ElementName = "Detail", IsNullable = false)]
            [SerializeAs(Name = "Detail")]
            public InternalDetail Detail { get; set; }

            [XmlElement(ElementName = "Reason", IsNullable = false)]
            [SerializeAs(Name = "Reason")]
            public InternalReason Reason { get; set; }
        }
    }
}
