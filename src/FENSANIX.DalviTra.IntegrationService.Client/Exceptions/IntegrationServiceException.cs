using System;

namespace FENSANIX.DalviTra.IntegrationService.Client.Exceptions
{
    /// <summary>
    ///     An operation of the Integration Service did not succeed.
    /// </summary>
    public class IntegrationServiceException : Exception
    {
        public IntegrationServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying exception as InnerException so its stack trace survives.
        /// </summary>
        public IntegrationServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
