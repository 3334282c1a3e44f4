/*
 * Data-contract bag for an outgoing work record. Every member except PROJECTGROUP is marked
 * Required, so validation fails when a required string is null or empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData
{
	[Serializable]
	[DataContract]
	public sealed class Work
	{
		[DataMember]
		[Required]
		public string CODICEWORKTECNICO { get; set; }

		[DataMember]
		[Required]
		public string CONTRACT { get; set; }

		[DataMember]
		[Required]
		public string COUNTRY { get; set; }

		[DataMember]
		[Required]
		public string ORIGINE { get; set; }

		[DataMember]
		[Required]
		public string PROJECT { get; set; }

		/// <summary>
		/// The only optional member, so it may be null or empty.
		/// </summary>
		[DataMember]
		public string PROJECTGROUP { get; set; }

		[DataMember]
		[Required]
		public string RESPONSIBLEOFFICE { get; set; }

		[DataMember]
		[Required]
		public string STATUSREASON { get; set; }

		[DataMember]
		[Required]
		public string SUBJECT { get; set; }

		[DataMember]
		[Required]
		public string SUBPROJECT { get; set; }
	}
}
