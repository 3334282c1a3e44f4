using System;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;

namespace FENSANIX.DalviTra.IntegrationService.Client
{
    /// <summary>
    ///     Defines the ontology framework, offers standard completion methods, such as checking parameters or completing
    ///     default results
    /// </summary>
    public abstract class AbstractIntegrationService : IIntegrationService
    {
        /// <summary>
        ///     Internal method to verify whether a Purchase Order can be closed.
        /// </summary>
        /// <param name="p">The specific parameters.</param>
        /// <returns>The result of the can close the specified ressource.</returns>
        protected abstract CanClosePurchaseOrderResult CanClosePurchaseOrderInternal(CanClosePurchaseOrderParameters p);

        /// <summary>
        ///     Internal method to check whether the release in Navision of a Purchase Order has been done.
        /// </summary>
        /// <param name="p">The parameters specific to the operation.</param>
        /// <returns>The result of the operation.</returns>
        protected abstract CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatusInternal(
            CheckPurchaseOrderReleaseStatusParameters p);

        /// <summary>
        ///     Internal method to create Navision String Purchase Invice.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>CreateInvoiceResult.</returns>
        protected abstract CreateInvoiceResult CreateInvoiceInternal(CreateInvoiceParameters p);

        /// <summary>
        ///     Internal method to create Navision String Purchase Order.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>CreatePurchaseOrderResult.</returns>
        protected abstract CreatePurchaseOrderResult CreatePurchaseOrderInternal(CreatePurchaseOrderParameters p);

        /// <summary>
        ///     Creates the purchase order receipt internal.
        /// </summary>
        /// <param name="p">The parameters.</param>
        /// <returns>CreatePurchaseOrderReceiptResult.</returns>
        protected abstract CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceiptInternal(CreatePurchaseOrderReceiptParameters p);

        /// <summary>
        ///     Internal called method to obtain data from ontology.
        /// </summary>
        /// <param name="p">Operation parameters</param>
        /// <returns>The returned data result.</returns>
        protected abstract GetDataResult GetDataInternal(GetDataParameters p);

        /// <summary>
        ///     Gets the data internal.
        /// </summary>
        /// <typeparam name="TItem">The type of the item.</typeparam>
        /// <param name="p">The p.</param>
        /// <returns>GetDataResult&lt;TItem&gt;.</returns>
        protected abstract GetDataResult<TItem> GetDataInternal<TItem>(GetDataParameters p) where TItem : class;

        /// <summary>
        ///     Internal called method to send data to the ontology.
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns>SendDataResult.</returns>
        protected abstract SendDataResult SendDataInternal(SendDataParameters p);

        /// <summary>
        ///     Sends the data internal.
        /// </summary>
        /// <typeparam name="TItem">The type of the t item.</typeparam>
        /// <param name="p">The specific data.</param>
        /// <returns><see cref="SendDataResult" />.</returns>
        protected abstract SendDataResult SendDataInternal<TItem>(SendDataParameters<TItem> p);

        /// <summary>
        /// Internal method to send punch data
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns>result of operation.</returns>
        protected abstract SendPunchDataResult SendPunchDataInternal(SendPunchDataParameters p);

        /// <summary>
        /// Internal method to send tray data
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns>result of operation.</returns>
        protected abstract SendTrayDataResult SendTrayDataInternal(SendTrayDataParameters p);

        /// <summary>
        ///     Verify whether a Purchase Order can be closed.
        /// </summary>
        /// <param name="p">The specific parameters.</param>
        /// <returns>The result of the can close the specified ressource.</returns>
        /// <exception cref="ArgumentNullException">p</exception>
        public CanClosePurchaseOrderResult CanClosePurchaseOrder(CanClosePurchaseOrderParameters p)
        {
            // Each public entry point only guards against a null p and then delegates, so
            // implementations of the Internal methods never receive null.
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return this.CanClosePurchaseOrderInternal(p);
        }

        /// <summary>
        ///     Check whether the release in Navision of a Purchase Order has been done.
        /// </summary>
        /// <param name="p">The parameters specific to the operation.</param>
        /// <returns>The result of the operation.</returns>
        /// <exception cref="ArgumentNullException">p</exception>
        public CheckPurchaseOrderReleaseStatusResult CheckPurchaseOrderReleaseStatus(
            CheckPurchaseOrderReleaseStatusParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return this.CheckPurchaseOrderReleaseStatusInternal(p);
        }

        /// <summary>
        ///     Create the navision string purchase invoice.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>CreateInvoiceResult.</returns>
        /// <exception cref="ArgumentNullException">p</exception>
        public CreateInvoiceResult CreateInvoice(CreateInvoiceParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return this.CreateInvoiceInternal(p);
        }

        /// <summary>
        ///     Create the navision string purchase order.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>CreatePurchaseOrderResult.</returns>
        /// <exception cref="ArgumentNullException">p</exception>
        public CreatePurchaseOrderResult CreatePurchaseOrder(CreatePurchaseOrderParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return this.CreatePurchaseOrderInternal(p);
        }

        /// <summary>
        ///     Creates the purchase order receipt.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>CreatePurchaseOrderReceiptResult.</returns>
        /// <exception cref="ArgumentNullException">p</exception>
        public CreatePurchaseOrderReceiptResult CreatePurchaseOrderReceipt(CreatePurchaseOrderReceiptParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return this.CreatePurchaseOrderReceiptInternal(p);
        }

        /// <summary>
        ///     Obtains data from the ontology.
        /// </summary>
        /// <param name="p">Operation parameters</param>
        /// <returns>Retrieved data from the ontology.</returns>
        /// <exception cref="ArgumentNullException">
        ///     p
        ///     or
        ///     p.EntityAttributes
        /// </exception>
        /// <exception cref="ArgumentException">The entity name is null or empty.</exception>
        public GetDataResult GetData(GetDataParameters p)
        {
            // Null parameters are rejected here, so GetDataInternal implementations can assume p
            // is never null; the generic overload below repeats these steps and the two must be
            // kept in step.
            if (p == null)
                throw new ArgumentNullException(nameof(p), "Parameters are strictly required");

            // The entity name and attribute checks run before any change to p, so a call that
            // throws leaves the caller's parameters as they were.
            if (string.IsNullOrEmpty(p.EntityName))
                throw new ArgumentException("Entity name cannot be null or empty", p.EntityName);

            if (p.EntityAttributes == null) throw new ArgumentNullException(nameof(p.EntityAttributes), "Entity attributes cannot be null");

            // A missing filter list becomes an empty array, so the loop below and GetDataInternal
            // always see a non-null SearchFilters; this replacement stays on the caller's object.
            if (p.SearchFilters == null)
                p.SearchFilters = new GetDataSearchFilter[0];

            // Every filter and its Values list must be non-null, since Count and the indexer are
            // used on them directly.
            foreach (var filter in p.SearchFilters)
            {
                var list = filter.Values;

                // The values are rewritten in place in the caller's list, so after the call the
                // caller holds the converted values too.
                for (var i = 0; i < list.Count; i++)
                {
                    // val is a local copy, so a converted value only reaches the list through the
                    // assignment below; values that are not converted are left in the list
                    // untouched.
                    var val = list[i];
                    if (TryConvertValueForDynamics(ref val))
                        list[i] = val;
                }
            }

            // By this point every DateTime in the search filter values has been turned into UTC.
            return this.GetDataInternal(p);
        }


        /// <summary>
        ///     Gets the data.
        /// </summary>
        /// <typeparam name="TItem">The type of the item.</typeparam>
        /// <param name="p">The parameters of the operation.</param>
        /// <returns>GetDataResult&lt;TItem&gt;.</returns>
        /// <exception cref="ArgumentNullException">
        ///     p
        ///     or
        ///     p.EntityAttributes
        /// </exception>
        /// <exception cref="ArgumentException">The entity name is null or empty.</exception>
        public GetDataResult<TItem> GetData<TItem>(GetDataParameters p) where TItem : class
        {
            // Same validation and DateTime conversion as the non-generic GetData; only the
            // internal call differs.
            if (p == null)
                throw new ArgumentNullException(nameof(p), "Parameters are strictly required");

            if (string.IsNullOrEmpty(p.EntityName))
                throw new ArgumentException("Entity name cannot be null or empty", p.EntityName);

            if (p.EntityAttributes == null) throw new ArgumentNullException(nameof(p.EntityAttributes), "Entity attributes cannot be null");

            // The caller's parameters are changed here in the same way as in the non-generic
            // overload.
            if (p.SearchFilters == null)
                p.SearchFilters = new GetDataSearchFilter[0];

            foreach (var filter in p.SearchFilters)
            {
                var list = filter.Values;

                for (var i = 0; i < list.Count; i++)
                {
                    var val = list[i];
                    if (TryConvertValueForDynamics(ref val))
                        list[i] = val;
                }
            }

            return GetDataInternal<TItem>(p);
        }

        /// <summary>
        ///     Sends data to the ontology.
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns><see cref="SendDataResult" />.</returns>
        /// <exception cref="ArgumentNullException">
        ///     p
        ///     or
        ///     p.Items
        /// </exception>
        /// <exception cref="ArgumentException">The entity name is null or empty.</exception>
        public SendDataResult SendData(SendDataParameters p)
        {
            // Unlike GetData, SendData converts no DateTime values; items are passed on as given.
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            if (string.IsNullOrEmpty(p.EntityName))
                throw new ArgumentException("Entity name cannot be null or empty", p.EntityName);

            // Only null is rejected; an empty Items collection passes through to SendDataInternal
            // despite the message.
            if (p.Items == null)
                throw new ArgumentNullException(nameof(p.Items), $@"{nameof(p.Items)} cannot be null or empty.");

            return this.SendDataInternal(p);
        }

        /// <summary>
        ///     Sends the data.
        /// </summary>
        /// <typeparam name="TItem">The type of the t item.</typeparam>
        /// <param name="p">The specific data.</param>
        /// <returns><see cref="SendDataResult" />.</returns>
        /// <exception cref="ArgumentNullException">
        ///     p
        ///     or
        ///     p.Items
        /// </exception>
        /// <exception cref="ArgumentException">The entity name is null or empty.</exception>
        public SendDataResult SendData<TItem>(SendDataParameters<TItem> p) where TItem : class
        {
            // Mirrors the non-generic SendData: same checks, and no value conversion.
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            if (string.IsNullOrEmpty(p.EntityName))
                throw new ArgumentException("Entity name cannot be null or empty", p.EntityName);

            if (p.Items == null)
                throw new ArgumentNullException(nameof(p.Items), $@"{nameof(p.Items)} cannot be null or empty.");

            return SendDataInternal<TItem>(p);
        }

        /// <summary>
        /// Method to send punch data
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns>result of operation.</returns>
        public SendPunchDataResult SendPunchData(SendPunchDataParameters p)
        {
            // Only the null check applies; any further validation of the punch data is left to
            // SendPunchDataInternal.
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return SendPunchDataInternal(p);
        }

        /// <summary>
        /// Method to send tray data
        /// </summary>
        /// <param name="p">The specific data.</param>
        /// <returns>result of operation.</returns>
        public SendTrayDataResult SendTrayData(SendTrayDataParameters p)
        {
            // Only the null check applies; any further validation of the tray data is left to
            // SendTrayDataInternal.
            if (p == null)
                throw new ArgumentNullException(nameof(p), @"Parameters are strictly required");

            return SendTrayDataInternal(p);
        }

        /// <summary>
        /// Converts the value for Dynamics365.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>bool.</returns>
        private static bool TryConvertValueForDynamics(ref object value)
        {
            // Only DateTime values are converted; every other type returns false and stays as it
            // was.
            if (value is DateTime datetime)
            {
                // ToUniversalTime leaves a Utc value unchanged and treats Local and Unspecified as
                // local time. For example, 14:00 Local on a machine at UTC+2 becomes 12:00 Utc.
                // The result therefore depends on the server's time zone for any value that is not
                // already Utc. Running the conversion again on its output changes nothing.
                value = datetime.ToUniversalTime();
                return true;
            }

            // Returning false tells the caller not to write the value back into the list.
            return false;
        }
    }
}
