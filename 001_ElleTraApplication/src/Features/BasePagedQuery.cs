/*
 * Carries paging, search and ordering inputs that can be folded into one delimited string.
 */
namespace ElleTra.Application.Features;

public class BasePagedQuery
{
    public int? Skip { get; set; }
    public int? Take { get; set; }
    public string Busca { get; set; }
    public string Ordenacao { get; set; }

    /// <summary>
    /// Null parts print empty, e.g. Skip 10, Take 20, Busca null, Ordenacao "Id" gives
    /// "S=10#T=20#B=#O=Id".
    /// </summary>
    public string ToCacheKey() => $"S={Skip}#T={Take}#B={Busca}#O={Ordenacao}";
}
