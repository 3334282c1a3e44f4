/*
 * Describes a work item to create on the integration service. CreateWork sends it under an entity
 * name taken from this class's name, so renaming the class changes what the service receives.
 * Every field is Required except ProjectGroup.
 */
using System;
using System.Runtime.Serialization;
using PommaLabs.Thrower.Validation;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData
{
    [Serializable]
    [DataContract]
    public sealed class Work
    {
        /// <summary>
        /// Required here and on the fields below means validation rejects a null value.
        /// </summary>
        [DataMember]
        [Validate(Required = true)]
        public string Origine { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string SubProject { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Country { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Subject { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string CodiceWorkTecnico { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Contract { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string ResponsibleOffice { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string Project { get; set; }

        [DataMember]
        [Validate(Required = true)]
        public string StatusReason { get; set; }

        /// <summary>
        /// Left out of the Required set, so a null value passes validation.
        /// </summary>
        [DataMember]
        [Validate]
        public string ProjectGroup { get; set; }
    }
}
