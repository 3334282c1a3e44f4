/*
 * Parameter tree for the punch SendData call. One SendPunchDataParameters holds headers, and each
 * header optionally holds overtime entries. The constructor fixes the inherited ServiceMethodName,
 * so callers only fill the data properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
	[Serializable]
	[DataContract]
	public sealed class SendPunchDataHeader
	{
		[DataMember]
		public string AbsenceCode { get; set; }

		[DataMember]
		[Required]
		public DateTime Data { get; set; }

		[DataMember]
		[Required]
		public string Legacy { get; set; }

		[DataMember]
		[Required]
		public string Matricola { get; set; }

		/// <summary>
		/// Required cannot fail on an int. An unset value is 0.
		/// </summary>
		[DataMember]
		[Required]
		public int MinutiIntervento { get; set; }

		/// <summary>
		/// Optional, so it may stay null when there are no overtime entries.
		/// </summary>
		[DataMember]
		public IList<SendPunchDataOvertime> Overtimes { get; set; }
	}

	[Serializable]
	[DataContract]
	public sealed class SendPunchDataOvertime
	{
		[DataMember]
		[Required]
		public DateTime Data { get; set; }

		[DataMember]
		[Required]
		public string Matricola { get; set; }

		[DataMember]
		[Required]
		public int MinutiStraordinario { get; set; }

		[DataMember]
		[Required]
		public string TipoStraordinario { get; set; }
	}

	[Serializable]
	[DataContract]
	public sealed class SendPunchDataParameters : AbstractParameters
	{
		public SendPunchDataParameters()
		{
			// Path string for the punch service's SendData method, stored in the inherited
			// property.
			this.ServiceMethodName = "FENSANIX.DalviTra.Punch.xamlx/SendData";
		}

		[DataMember]
		[Required]
		public DateTime Data { get; set; }

		[DataMember]
		[Required]
		public IList<SendPunchDataHeader> Headers { get; set; }

		[DataMember]
		[Required]
		public string Matricola { get; set; }
	}
}
