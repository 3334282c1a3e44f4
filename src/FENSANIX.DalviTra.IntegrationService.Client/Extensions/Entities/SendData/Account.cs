/*
 * Plain data-contract bags for outgoing records: Account, POClose and PunchInfoExt. DataMember
 * marks each property that DataContractSerializer writes. Required attributes take effect only
 * when DataAnnotations validation is run over an object.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData
{
	[Serializable]
	[DataContract]
	public class Account
	{
		[DataMember]
		public string ID_CLIENTE { get; set; }

		[DataMember]
		public string RAGSOC { get; set; }

		[DataMember]
		public string PARTITA_IVA { get; set; }

		[DataMember]
		public string NRAGSOC { get; set; }

		[DataMember]
		public string LONG_RAGSOC { get; set; }

		/// <summary>
		/// A non-nullable Guid left unset holds Guid.Empty, not null.
		/// </summary>
		[DataMember]
		public Guid ID_CLIENTE_DYN { get; set; }

		/// <summary>
		/// Nullable, so it can be omitted.
		/// </summary>
		[DataMember]
		public DateTime? DATA_AGG { get; set; }
	}

	[Serializable]
	[DataContract]
	public sealed class POClose
	{
		[DataMember]
		[Required]
		public string LEGACY { get; set; }

		[DataMember]
		[Required]
		public string NOTE { get; set; }

		[DataMember]
		[Required]
		public string PURCHID { get; set; }

		/// <summary>
		/// Required never fails for a DateTimeOffset, because a value type is never null. An unset
		/// value is default(DateTimeOffset).
		/// </summary>
		[DataMember]
		[Required]
		public DateTimeOffset TRANSDATE { get; set; }

		[DataMember]
		[Required]
		public string USERID { get; set; }
	}

	[Serializable]
	[DataContract]
	public sealed class PunchInfoExt
	{
		[DataMember]
		public byte? ACTIVITYCOMPLETED { get; set; }

		[DataMember]
		public string CATEGORYTIME { get; set; }

		[DataMember]
		public string COUNTRY { get; set; }

		/// <summary>
		/// Kept as a string. No date format is checked here.
		/// </summary>
		[DataMember]
		[Required]
		public string DATE { get; set; }

		[DataMember]
		public string DETAIL { get; set; }

		[DataMember]
		[System.ComponentModel.TypeConverter(typeof(Core.ItalianDecimalConverter))]
		public decimal? DISTANCE { get; set; }

		[DataMember]
		public string LEGACY { get; set; }

		[DataMember]
		[Required]
		public string LEGAL_ENTITY { get; set; }

		[DataMember]
		public string NATIONALITY { get; set; }

		[DataMember]
		public string PURCHASE_ORDER { get; set; }

		[DataMember]
		public string PURCHASE_PRODUCT { get; set; }

		[DataMember]
		[Required]
		public int QUANTITY { get; set; }

		[DataMember]
		[Required]
		public string RESOURCE { get; set; }

		[DataMember]
		public string ROLE { get; set; }

		[DataMember]
		public string TASKID { get; set; }

		[DataMember]
		public int? TRAVEL_QUANTITY { get; set; }
	}
}
