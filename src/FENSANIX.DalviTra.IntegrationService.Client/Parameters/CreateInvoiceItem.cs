/*
 * One invoice item row made only of optional references: strings or nullable values, with no
 * validation attributes. Most members come in four parallel sets marked by the suffixes
 * DContratto, DConv, DOA and DR. Each set holds CigCode, ContractCode, CupCode, Date, IdDocument,
 * ItemId and RifNumLine members. The members ending in ADG form a separate group of their own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreateInvoiceItem
    {
        [DataMember]
        public string CigCodeDContratto { get; set; }

        [DataMember]
        public string CigCodeDConv { get; set; }

        [DataMember]
        public string CigCodeDOA { get; set; }

        [DataMember]
        public string CigCodeDR { get; set; }

        [DataMember]
        public string ContractCodeDContratto { get; set; }

        [DataMember]
        public string ContractCodeDConv { get; set; }

        [DataMember]
        public string ContractCodeDOA { get; set; }

        [DataMember]
        public string ContractCodeDR { get; set; }

        [DataMember]
        public string CupCodeDContratto { get; set; }

        [DataMember]
        public string CupCodeDConv { get; set; }

        [DataMember]
        public string CupCodeDOA { get; set; }

        [DataMember]
        public string CupCodeDR { get; set; }

        [DataMember]
        public string DataTypeADG { get; set; }

        [DataMember]
        public DateTime? DateDContratto { get; set; }

        [DataMember]
        public DateTime? DateDConv { get; set; }

        [DataMember]
        public DateTime? DateDOA { get; set; }

        [DataMember]
        public DateTime? DateDR { get; set; }

        /// <summary>
        /// DatiContrattoDContratto has no counterpart in the other three sets.
        /// </summary>
        [DataMember]
        public int? DatiContrattoDContratto { get; set; }

        [DataMember]
        public string IdDocumentDContratto { get; set; }

        [DataMember]
        public string IdDocumentDConv { get; set; }

        [DataMember]
        public string IdDocumentDOA { get; set; }

        [DataMember]
        public string IdDocumentDR { get; set; }

        /// <summary>
        /// InvoiceDate, InvoiceId and LegalEntity repeat fields of CreateInvoiceEntity. Nothing
        /// here copies them from the header, so the caller fills them on each item.
        /// </summary>
        [DataMember]
        public DateTime? InvoiceDate { get; set; }

        [DataMember]
        public string InvoiceId { get; set; }

        [DataMember]
        public int? InvoiceRifNumLine { get; set; }

        [DataMember]
        public string ItemIdDContratto { get; set; }

        [DataMember]
        public string ItemIdDConv { get; set; }

        /// <summary>
        /// With no DataMember Name set, the wire name is ItemIdDDOA exactly as spelled, so renaming
        /// the property changes the serialized field.
        /// </summary>
        [DataMember]
        public string ItemIdDDOA { get; set; }

        [DataMember]
        public string ItemIdDR { get; set; }

        [DataMember]
        public string LegalEntity { get; set; }

        [DataMember]
        public DateTime? RifDateADG { get; set; }

        /// <summary>
        /// RifNumADG is a nullable decimal, while the RifNumLine members are nullable ints.
        /// </summary>
        [DataMember]
        public decimal? RifNumADG { get; set; }

        [DataMember]
        public int? RifNumLineDContratto { get; set; }

        [DataMember]
        public int? RifNumLineDConv { get; set; }

        [DataMember]
        public int? RifNumLineDOA { get; set; }

        [DataMember]
        public int? RifNumLineDR { get; set; }

        [DataMember]
        public string RifTextADG { get; set; }
    }
}
