namespace FENSANIX.DalviTra.IntegrationService.Client.Responses
{
    /// <summary>
    ///     A response of the Integration Service that carries its result in the exchange format.
    /// </summary>
    public interface IIntegrationResponse
    {
        /// <summary>
        /// The implementations shown return one property unchanged, so the result may be null.
        /// </summary>
        string GetResult();
    }
}
