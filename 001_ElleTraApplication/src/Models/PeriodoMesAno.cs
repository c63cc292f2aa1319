/*
 * Represents a month-and-year period and formats it as a Portuguese three-letter month
 * abbreviation, a slash and the year.
 */
namespace ElleTra.Application.Models
{
    public struct PeriodoMesAno
    {
        public PeriodoMesAno(short mes, short ano)
        {
            Mes = mes;
            Ano = ano;
        }
        public PeriodoMesAno(int mes, int ano)
        {
            Mes = (short)mes;
            Ano = (short)ano;
        }
        public short Mes { get; set; }
        public short Ano { get; set; }

        public override string ToString()
        {
            // Month 3 renders as "Mar/" followed by the year as a plain number; an invalid month
            // makes this throw as well.
            return $"{GetMonthString()}/{Ano}";
        }
        public string GetMonthString()
        {
            // Only 1 through 12 map to a name; 0, 13 or any other value throws
            // InvalidDataException.
            return Mes switch
            {
                1 => "Jan",
                2 => "Fev",
                3 => "Mar",
                4 => "Abr",
                5 => "Mai",
                6 => "Jun",
                7 => "Jul",
                8 => "Ago",
                9 => "Set",
                10 => "Out",
                11 => "Nov",
                12 => "Dez",
                _ => throw new InvalidDataException($"Mês {Mes} é inválido."),
            };
        }
    }
}
