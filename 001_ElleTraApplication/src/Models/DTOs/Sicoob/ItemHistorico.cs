/*
 * Carries one history entry with a date, a type of unspecified shape and a description, and prints
 * all three as one pipe-separated line.
 */
using System;
using System.Text.Json.Serialization;

namespace ElleTra.Application.Models.DTOs.Sicoob
{
    public class ItemHistorico
    {
        public DateOnly dataHistorico { get; set; }
        public object tipoHistorico { get; set; }
        public string descricaoHistorico { get; set; } 

        public override string ToString()
        {
            return $"dataHistorico: {dataHistorico} | tipoHistorico: {tipoHistorico} | descricaoHistorico: {descricaoHistorico}";
        }
    }
}
