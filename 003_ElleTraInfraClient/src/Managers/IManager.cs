namespace ElleTra.Infra.Client.Managers;

/// <summary>
/// Marker for the client managers that call the API.
/// </summary>
public interface IManager
{
}
