namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    /// <summary>
    ///     Technical status of a work, sent as its numeric code.
    /// </summary>
    public enum SendTrayDataTechnicalStatus
    {
    }

    /// <summary>
    ///     Status of a task, sent as its numeric code.
    /// </summary>
    public enum SendTrayDataTaskStatus
    {
    }
}
