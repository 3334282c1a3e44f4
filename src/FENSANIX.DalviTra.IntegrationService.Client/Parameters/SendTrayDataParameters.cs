/*
 * Parameter tree for the tray SendData call: a work item with its origin, subproject, technical
 * status and optional dates, plus optional lists of tasks and team members. The constructor fixes
 * the inherited ServiceMethodName, so callers fill only the data properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
	[Serializable]
	[DataContract]
	public sealed class SendTrayDataParameters : AbstractParameters
	{
		public SendTrayDataParameters()
		{
			// Path string for the tray service's SendData method.
			this.ServiceMethodName = "FENSANIX.DalviTra.Tray.xamlx/SendData";
		}

		[DataMember]
		public string CostCenterResponsibleOffice { get; set; }

		[DataMember]
		[Required]
		public string Object { get; set; }

		[DataMember]
		[Required]
		public string Origin { get; set; }

		[DataMember]
		[Required]
		public string SubProjectCode { get; set; }

		/// <summary>
		/// Optional, so it may be null. Each task carries its own status and optional dates.
		/// </summary>
		[DataMember]
		public IList<SendTrayDataTask> Tasks { get; set; }

		[DataMember]
		public IList<SendTrayDataTeam> Teams { get; set; }

		[DataMember]
		[Required]
		public SendTrayDataTechnicalStatus TechnicalStatus { get; set; }

		[DataMember]
		[Required]
		public string WorkCode { get; set; }

		/// <summary>
		/// Nullable, so the work can be sent without start or end dates.
		/// </summary>
		[DataMember]
		public DateTime? WorkEndDate { get; set; }

		[DataMember]
		public string WorkOwner { get; set; }

		[DataMember]
		public DateTime? WorkStartDate { get; set; }
	}

	public sealed class SendTrayDataTask
	{
		[DataMember]
		public string AssetId { get; set; }

		[DataMember]
		[Required]
		public string CommercialTaskCode { get; set; }

		/// <summary>
		/// Named decimal values as key-value pairs. The list may hold repeated keys, since nothing
		/// here checks for duplicates.
		/// </summary>
		[DataMember]
		public IList<KeyValuePair<string, decimal>> Parameters { get; set; }

		[DataMember]
		public DateTime? TaskCloseDate { get; set; }

		[DataMember]
		public DateTime? TaskStartDate { get; set; }

		[DataMember]
		[Required]
		public SendTrayDataTaskStatus TaskStatus { get; set; }

		[DataMember]
		[Required]
		public string TechnicalTaskCode { get; set; }
	}

	public sealed class SendTrayDataTeam
	{
		/// <summary>
		/// Nullable start and end dates, so a team member can be sent without either.
		/// </summary>
		[DataMember]
		public DateTime? EndDate { get; set; }

		[DataMember]
		[Required]
		public string ResourceCode { get; set; }

		[DataMember]
		public DateTime? StartDate { get; set; }
	}
}
