/*
 * Holds the data for a defaulters report: header texts, the filters applied, column widths and
 * titles, and the rows as a jagged string array.
 */
using System.Collections.Generic;

namespace ElleTra.Application.Models.DTOs.Relatorios
{
        public class RelatorioInadinplentesDTO
        {
            public string Titulo { get; set; }
            public string Logo { get; set; }
            public string Empresa { get; set; }
            public string Descricao { get; set; }
            public string Data { get; set; }
            public string Usuario { get; set; }
            public List<string> Filtros { get; set; }
            public ColunasDTO Colunas { get; set; }
            /// <summary>
            /// Each inner array holds the cell texts of one row.
            /// </summary>
            public string[][] Linhas { get; set; }
        }

        public class ColunasDTO
        {
            public List<string> Tamanhos { get; set; }
            public List<string> Titulos { get; set; }
        }
}
