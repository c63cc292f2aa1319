/*
 * Empty internal class with no members, visible only within its own assembly.
 */
namespace ElleTra.Application.Models.Requests.PagPix;

internal class ListWebhooksRequest
{
}
