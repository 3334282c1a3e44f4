/*
 * Declares the shape of a purchase order record. It holds one nullable price and a set of string
 * fields, mostly a code with its description for supplier, article, detail, country, role,
 * category time and nationality.
 */
using System.ComponentModel;
using FENSANIX.DalviTra.IntegrationService.Client.Core;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData
{
    public interface IPurchaseOrder
    {
        string numero_oda { get; set; }
        string cod_fornitore { get; set; }
        string fornitore { get; set; }
        string risorsa { get; set; }
        string cod_articolo { get; set; }
        string articolo { get; set; }
        string unita_misura { get; set; }
        /// <summary>
        /// This is the only non-string field. The converter attribute sends TypeDescriptor
        /// conversion of the price through the named converter, and null stands for no price.
        /// </summary>
        [TypeConverter(typeof(ItalianDecimalConverter))]
        decimal? prezzo { get; set; }
        string currencycode { get; set; }
        string cod_dettaglio { get; set; }
        string dettaglio { get; set; }
        string cod_nazione { get; set; }
        string nazione { get; set; }
        string cod_ruolo { get; set; }
        string ruolo { get; set; }
        string cod_category_time { get; set; }
        string category_time { get; set; }
        string cod_nes_nazionalita { get; set; }
        string nes_nazionalita { get; set; }
    }
}
