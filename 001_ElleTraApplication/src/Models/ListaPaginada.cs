/*
 * Wraps one page of query results with the total count, page number and page size. CriarAsync
 * builds it from an Entity Framework query, counting the whole source first and then loading only
 * the requested slice.
 */
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Application.Models
{
    [Serializable]
    public class ListaPaginada<T>
    {
        public ListaPaginada(IReadOnlyCollection<T> collection)
        {
            Itens = collection;
        }
        public ListaPaginada(IReadOnlyCollection<T> itens, int total, int numeroPagina, int itensPorPagina)
        {
            Itens = itens;
            Total = total;
            Pagina = numeroPagina;
            ItensPorPagina = itensPorPagina;
        }
        public ListaPaginada()
        {

        }
        public int Pagina { get; set; }
        /// <summary>
        /// Rounds up so a partial last page counts: Total 25 with 10 per page gives 3 pages, and a
        /// page size of 0 gives 0.
        /// </summary>
        public int GetPagesCount() => ItensPorPagina == 0 ? 0 : (int)Math.Ceiling((decimal)Total / (decimal)ItensPorPagina);
        public int Total { get; set; }
        public decimal? Soma { get; set; }
        public int ItensPorPagina { get; set; }
        public IReadOnlyCollection<T>? Itens { get; set; }

        public static async Task<ListaPaginada<T>> CriarAsync(IQueryable<T> source, int numeroPagina, int itensPorPagina)
        {
            var count = await source.CountAsync();
            // Page numbers start at 1: page 3 with 10 per page skips 20 rows and takes the next
            // 10.
            var items = await source.Skip((numeroPagina - 1) * itensPorPagina).Take(itensPorPagina).ToArrayAsync();
            return new ListaPaginada<T>(items, count, numeroPagina, itensPorPagina);
        }

    }
}
