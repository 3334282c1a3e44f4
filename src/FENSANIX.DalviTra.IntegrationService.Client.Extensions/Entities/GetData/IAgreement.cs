/*
 * Declares the shape of an agreement record. Most members are string codes with matching
 * descriptions, alongside nullable price, percentage, rate and date fields. The decimal and date
 * properties carry TypeConverter attributes, so any conversion done through TypeDescriptor uses
 * the named converters instead of the framework defaults.
 */
using System;
using System.ComponentModel;
using FENSANIX.DalviTra.IntegrationService.Client.Core;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData
{
    public interface IAgreement
    {
        string idconvenzione { get; set; }
        string matricola { get; set; }
        string idrigaconvenzione { get; set; }
        string cod_fornitore { get; set; }
        string des_fornitore { get; set; }
        string cod_articolo { get; set; }
        string des_articolo { get; set; }
        string dettaglio { get; set; }
        string detail_description { get; set; }
        string nazione { get; set; }
        string nazione_descrizione { get; set; }
        string ruolo { get; set; }
        string ruolo_des { get; set; }
        string categorytime { get; set; }
        string categorytime_des { get; set; }
        string nesnationality { get; set; }
        string nesnationalitydescription { get; set; }
        string unita_misura { get; set; }
        string stato { get; set; }        
        string flag_regola { get; set; }
        /// <summary>
        /// Nullable, so a record with no price can still be held. The converter attribute applies
        /// to this property alone.
        /// </summary>
        [TypeConverter(typeof(ItalianDecimalConverter))]
        decimal? prezzo { get; set; }
        [TypeConverter(typeof(ItalianDecimalConverter))]
        decimal? percentuale_riconosciuta { get; set; }
        string currency { get; set; }
        string kmextra { get; set; }
        [TypeConverter(typeof(ItalianDecimalConverter))]
        decimal? ratekmextra { get; set; }
        string kminclusi { get; set; }
        /// <summary>
        /// This is the only date field, and its converter differs from the one on the decimal
        /// fields.
        /// </summary>
        [TypeConverter(typeof(ItalianDateTimeConverter))]
        DateTime? data_pres { get; set; }
    }
}
