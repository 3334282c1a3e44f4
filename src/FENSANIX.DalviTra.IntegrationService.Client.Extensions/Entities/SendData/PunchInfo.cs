/*
 * Carries one punch entry for sending. Data-contract attributes make a DataContractSerializer
 * write each DataMember property, and the Validate attributes are read by the PommaLabs.Thrower
 * validator. Legal_Entity, Resource, Date and Quantity are marked Required, while the others are
 * validated but may be null. Date is a plain string, so these attributes do not check its format.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using PommaLabs.Thrower.Validation;
using FENSANIX.DalviTra.IntegrationService.Client.Core;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData
{
    /// <summary>
    /// Serializable enables field-based runtime serialization, while DataContract limits contract
    /// serialization to the members marked DataMember.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class PunchInfoExt
    {
        [DataMember]
        [Validate(Required = true)]
        public string Legal_Entity { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Resource { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Date { get; set; }

        [DataMember]
        [Validate]
        public string Purchase_Order { get; set; }

        [DataMember]
        [Validate]
        public int? LineId { get; set; }

        [DataMember]
        [Validate]
        public string WorkId { get; set; }

        [DataMember]
        [Validate]
        public string Purchase_Product { get; set; }

        [DataMember]
        [Validate]
        public string Detail { get; set; }

        [DataMember]
        [Validate]
        public string Role { get; set; }

        [DataMember]
        [Validate]
        public string Country { get; set; }

        [DataMember]
        [Validate]
        public string Nationality { get; set; }

        [DataMember]
        [Validate]
        public string CategoryTime { get; set; }
        
        /// <summary>
        /// This property is serialized like the others but has no Validate attribute, so validation
        /// does not look at it.
        /// </summary>
        [DataMember]
        public string Purchase_Order_Unit { get; set; }

        [DataMember]
        [Validate]
        public bool? ActivityCompleted { get; set; }

        [DataMember]
        [Validate]
        public bool? RequiredExpense { get; set; }

        /// <summary>
        /// Although the type is nullable, Required makes a null quantity fail validation.
        /// </summary>
        [DataMember]
        [Validate(Required = true)]
        public long? Quantity { get; set; }

        [DataMember]
        [Validate]
        public string TaskId { get; set; }
        
        [DataMember]
        [Validate]
        [TypeConverter(typeof(ItalianDecimalConverter))]
        public decimal? QuantityExtra { get; set; }

        [DataMember]
        [Validate]
        [TypeConverter(typeof(ItalianDecimalConverter))]
        public decimal? QuantityIncl { get; set; }
    }
}
