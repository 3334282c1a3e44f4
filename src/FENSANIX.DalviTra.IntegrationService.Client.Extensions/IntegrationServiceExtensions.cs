/*
 * Adds create operations to IIntegrationService. Each one wraps a single entity in a SendData call
 * and turns a non-Ok overall status into an exception carrying the service's message.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Exceptions;
using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;
using FENSANIX.DalviTra.IntegrationService.Client.Results;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions
{
    public static class IntegrationServiceExtensions
    {
        /// <param name="integrationService">Integration Service object</param>
        /// <param name="account">The account to create</param>
        /// <exception cref="IntegrationServiceException"/>
        public static void CreateAccount(this IIntegrationService integrationService, Account account)
        {
            Send(integrationService, account);
        }

        /// <param name="integrationService">Integration Service object</param>
        /// <param name="work">The work to create</param>
        /// <exception cref="IntegrationServiceException"/>
        public static void CreateWork(this IIntegrationService integrationService, Work work)
        {
            Send(integrationService, work);
        }

        /// <summary>
        /// The entity name sent is typeof(T).Name, so the compile-time type decides it: Work is
        /// sent as "Work" and Account as "Account".
        /// </summary>
        private static void Send<T>(IIntegrationService integrationService, T entity) where T : class
        {
            // Wraps the single entity in a one-element array because the parameters take a
            // collection of items.
            var result = integrationService.SendData(new SendDataParameters<T> { EntityName = typeof(T).Name, Items = new[] { entity } });
            // Any status other than Ok throws, not just outright failure.
            if (result.OverallStatus != SendDataStatus.Ok)
                throw new IntegrationServiceException(result.OverallMessage);
        }
    }
}
