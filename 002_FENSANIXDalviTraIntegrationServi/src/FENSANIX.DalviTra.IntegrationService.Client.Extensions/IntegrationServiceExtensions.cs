using FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.SendData;
using FENSANIX.DalviTra.IntegrationService.Client.Parameters;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions
{
    public static class IntegrationServiceExtensions
    {
        /// <param name="integrationService">Integration Service object</param>
        /// <exception cref="IntegrationServiceException"/>
        public static void CreateAccount(this IIntegrationService integrationService)
        {
        }

        /// <param name="integrationService">Integration Service object</param>
        /// <exception cref="IntegrationServiceException"/>
        public static void CreateWork(this IIntegrationService integrationService)
        {
            integrationService.SendData(null);
        }
    }
}
