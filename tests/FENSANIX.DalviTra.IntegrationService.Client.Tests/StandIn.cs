/*
 * Hosts the stub web application for tests and builds standard or token-authenticated clients
 * aimed at its bound address; disposing stops the host.
 */
using FENSANIX.DalviTra.IntegrationService.Client;
using Microsoft.AspNetCore.Builder;

namespace FENSANIX.DalviTra.IntegrationService.Client.Tests;

/// <summary>The Integration Service stand-in of stubs/, started on a free loopback port.</summary>
public sealed class StandIn : IDisposable
{
    private readonly WebApplication _app = IntegrationServiceStub.Program.Start("http://127.0.0.1:0");

    public string Url => _app.Urls.First();

    public StandardIntegrationService Standard() => new(Url);

    /// <summary>
    /// Without tokenUrl, the token endpoint is the stub's own /token path.
    /// </summary>
    public AzureIntegrationService Azure(string tokenUrl = null) =>
        new(new Uri(Url + "/"), new Uri(tokenUrl ?? Url + "/token"), "client", "secret", "resource");

    public void Dispose() => _app.StopAsync().GetAwaiter().GetResult();
}
