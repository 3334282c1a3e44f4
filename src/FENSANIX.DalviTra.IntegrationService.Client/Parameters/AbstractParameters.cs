/*
 * Holds the settings shared by the parameters of every operation, marked for both binary and
 * data-contract serialization. The request schema has a preset namespace and the retry count
 * starts at 1. The timeout starts at 0 and the user id at null.
 */
using System;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    /// <summary>
    ///     The settings shared by the parameters of every operation.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class AbstractParameters
    {
        [DataMember]
        public string RequestXmlSchema { get; set; } = "http://tempuri.org/";

        [DataMember]
        public int RetryCount { get; set; } = 1;

        [DataMember]
        public string ServiceMethodName { get; set; }

        [DataMember]
        public int TimeoutMinutes { get; set; }

        [DataMember]
        public Guid? UserId { get; set; }
    }
}
