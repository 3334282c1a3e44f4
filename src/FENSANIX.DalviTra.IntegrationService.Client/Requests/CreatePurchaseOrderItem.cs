using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Rappresenta una singola riga del payload di ordine di acquisto ({item} nella documentazione).
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "item")]
    [XmlRoot("item")]
    public sealed class CreatePurchaseOrderItem {
        #region Scalar Fields

        /// <summary>
        ///   Codice valuta
        /// </summary>
        [XmlAttribute("Currency")]
        [SerializeAs(Name = "Currency", Attribute = true)]
        public string Currency { get; set; }

        /// <summary>
        ///   Riferimento utilizzato dal sistema legacy di origine
        /// </summary>
        [XmlAttribute("Legacy")]
        [SerializeAs(Name = "Legacy", Attribute = true)]
        public string Legacy { get; set; }

        /// <summary>
        ///   Societa' Passiva
        /// </summary>
        [XmlAttribute("LegalEntity")]
        [SerializeAs(Name = "LegalEntity", Attribute = true)]
        public string LegalEntity { get; set; }

        /// <summary>
        ///   ID alfanumerico AGO da usare come ID riga dell'ordine. Solo per usi extra-BPM.
        /// </summary>
        [XmlAttribute("PurchAgreementLineID")]
        [SerializeAs(Name = "PurchAgreementLineID", Attribute = true)]
        public string PurchAgreementLineID { get; set; }

        /// <summary>
        ///   Codice commessa
        /// </summary>
        [XmlAttribute("WorkCode")]
        [SerializeAs(Name = "WorkCode", Attribute = true)]
        public string WorkCode { get; set; }

        /// <summary>
        ///   Codice materiale utilizzato dalla sorgente
        /// </summary>
        [XmlAttribute("MaterialCategoryID")]
        [SerializeAs(Name = "MaterialCategoryID", Attribute = true)]
        public string MaterialCategoryID { get; set; }

        /// <summary>
        ///   Cod. risorsa
        /// </summary>
        [XmlAttribute("Resource")]
        [SerializeAs(Name = "Resource", Attribute = true)]
        public string Resource { get; set; }

        /// <summary>
        ///   Codice fornitore
        /// </summary>
        [XmlAttribute("VendAccount")]
        [SerializeAs(Name = "VendAccount", Attribute = true)]
        public string VendAccount { get; set; }

        /// <summary>
        ///   ID Riga Offerta di Acquisto di riferimento. Solo per usi extra-BPM. Utilizzare PurchAgreementLineID quando
        ///   il messaggio proviene dal BPM.
        /// </summary>
        [XmlAttribute("LineId")]
        [SerializeAs(Name = "LineId", Attribute = true)]
        public string LineId { get; set; }

        /// <summary>
        ///   ID ordine (Esempio. ID dell'ordine GFA). Solo per usi extra-BPM. Utilizzare LegacyPurchID quando
        ///   il messaggio proviene dal BPM.
        /// </summary>
        [XmlAttribute("PurchId")]
        [SerializeAs(Name = "PurchId", Attribute = true)]
        public string PurchId { get; set; }

        /// <summary>
        ///   Nome ordine (da utilizzare per integrazioni infra aziende)
        /// </summary>
        [XmlAttribute("LegacyPurchId")]
        [SerializeAs(Name = "LegacyPurchId", Attribute = true)]
        public string LegacyPurchId { get; set; }
        /// <summary>
        ///   Utilizzato NON utilizzare, deprecato
        /// </summary>
        [XmlAttribute("PurchName")]
        [SerializeAs(Name = "PurchName", Attribute = true)]
        public string PurchName { get; set; }

        /// <summary>
        ///   Data ordine
        /// </summary>
        [XmlAttribute("Date")]
        [SerializeAs(Name = "Date", Attribute = true)]
        public string Date { get; set; }
        
        /// <summary>
        ///   Quantità riga
        /// </summary>
        [XmlAttribute("Quantity")]
        [SerializeAs(Name = "Quantity", Attribute = true)]
        public string Quantity { get; set; }

        /// <summary>
        ///   Codice ufficio / richiedente
        /// </summary>
        [XmlAttribute("RequesterCode")]
        [SerializeAs(Name = "RequesterCode", Attribute = true)]
        public string RequesterCode { get; set; }

        /// <summary>
        ///   Codice centro di costo
        /// </summary>
        [XmlAttribute("CostCenter")]
        [SerializeAs(Name = "CostCenter", Attribute = true)]
        public string CostCenter { get; set; }

        /// <summary>
        ///   Lingua utilizzata
        /// </summary>
        [XmlAttribute("LanguageId")]
        [SerializeAs(Name = "LanguageId", Attribute = true)]
        public string LanguageId { get; set; }
        /// <summary>
        ///   Percentuale di sconto totale
        /// </summary>
        [XmlAttribute("TotalDiscPerc")]
        [SerializeAs(Name = "TotalDiscPerc", Attribute = true)]
        public string TotalDiscPerc { get; set; }

        /// <summary>
        ///   Descrizione materiale nel sistema Legacy
        /// </summary>
        [XmlAttribute("ExtDescriptionLegacy")]
        [SerializeAs(Name = "ExtDescriptionLegacy", Attribute = true)]
        public string ExtDescriptionLegacy { get; set; }

        /// <summary>
        ///   Descrizione
        /// </summary>
        [XmlAttribute("Denomination")]
        [SerializeAs(Name = "Denomination", Attribute = true)]
        public string Denomination { get; set; }

        /// <summary>
        ///    Coefficiente
        /// </summary>
        [XmlAttribute("Coefficient")]
        [SerializeAs(Name = "Coefficient", Attribute = true)]
        public string Coefficient { get; set; }

        /// <summary>
        ///   Prezzo unitario
        /// </summary>
        [XmlAttribute("UnitPrice")]
        [SerializeAs(Name = "UnitPrice", Attribute = true)]
        public string UnitPrice { get; set; }

        /// <summary>
        ///   Percentuale di sconto riga 
        /// </summary>
        [XmlAttribute("LineDiscPerc")]
        [SerializeAs(Name = "LineDiscPerc", Attribute = true)]
        public string LineDiscPerc { get; set; }

        #endregion
    }
}
