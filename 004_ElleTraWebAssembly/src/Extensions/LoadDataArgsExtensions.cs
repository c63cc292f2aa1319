using Radzen;

namespace ElleTra.WebAssembly.Extensions
{
    public static class LoadDataArgsExtensions
    {
        /// <summary>
        /// The grid's column filters as one Dynamic LINQ expression, sent as BasePagedQuery.Busca.
        /// The grid builds it with its own LogicalFilterOperator, which the pages pass here.
        /// </summary>
        public static string FiltersString(this LoadDataArgs args, LogicalFilterOperator logicalFilterOperator)
        {
            return args.Filter;
        }
    }
}
