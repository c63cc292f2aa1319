/*
 * The date range defaults to the last 30 days, read from local time when the object is built.
 */
namespace ElleTra.Application.Models.Requests.PagPix;

public class ListarWebhooksRequest : PagPixBaseRequest
{
    public DateTime DataInicio { get; set; } = DateTime.Now.AddDays(-30);
    public DateTime DataFim { get; set; } = DateTime.Now;
}
