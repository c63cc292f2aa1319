namespace ElleTra.Infra.Client.Services;

/// <summary>
/// Marker for the services that run in the browser only.
/// </summary>
public interface IClientService
{
}
