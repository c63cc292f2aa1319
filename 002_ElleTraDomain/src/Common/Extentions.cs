/*
 * Static extension methods that turn domain enums, weekdays, months and time spans into Portuguese
 * display text. Each method is a pure switch on its input with no shared state, so the methods can
 * be called in any order. They differ on unmapped values: ToFormatedString throws, while every
 * ToStringF falls back to the enum's own ToString.
 */
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Common;

public static class Extentions
{
    /// <summary>
    /// Covers all three TipoLigacaoPadrao members. A value cast from any other integer, such as
    /// (TipoLigacaoPadrao)5, reaches the discard arm and throws NotImplementedException instead of
    /// returning text.
    /// </summary>
    public static string ToFormatedString(this TipoLigacaoPadrao tipoLigacaoPadrao)
        => tipoLigacaoPadrao switch
        {
            TipoLigacaoPadrao.Trifasico => "Trifásico",
            TipoLigacaoPadrao.Bifasico => "Bifásico",
            TipoLigacaoPadrao.Monofasico => "Monofásico",
            _ => throw new NotImplementedException("Tipo não implementado"),
        };

    /// <summary>
    /// Values outside the three named members come back through ToString as digits, so the default
    /// 0 of an unset field prints "0".
    /// </summary>
    public static string ToStringF(this OrigemRecebimento source)
        => source switch
        {
            OrigemRecebimento.EnergiaInjetada => "Energia Injetada",
            OrigemRecebimento.ProjetoExecucaoUsinaSolar => "Projeto/Execução Usina Solar",
            OrigemRecebimento.Outros => "Outros",
            _ => source.ToString()
        };
    /// <summary>
    /// BradescoPix, EfiPix and SicoobPix have no arm here, so they print as their raw member names,
    /// for example "EfiPix".
    /// </summary>
    public static string ToStringF(this TipoCobranca source)
        => source switch
        {
            TipoCobranca.BradescoBoleto => "Bradesco Boleto",
            TipoCobranca.EfiBoleto => "EFI Boleto",
            TipoCobranca.EfiBolix => "EFI Boleto+PIX",
            TipoCobranca.SicoobApiBoleto => "Sicoob Boleto",
            _ => source.ToString()
        };
    public static string ToStringF(this ModoPagamento source)
        => source switch
        {
            ModoPagamento.Boleto => "Boleto",
            ModoPagamento.CartaoDebito => "Cartão Débito",
            ModoPagamento.CartaoCredito => "Cartão Crédito",
            ModoPagamento.Pix => "PIX",
            ModoPagamento.Especie => "Espécie",
            _ => source.ToString()
        };
    public static string ToStringF(this SituacaoRecebimento source)
        => source switch
        {
            SituacaoRecebimento.Cancelada => "Cancelada",
            SituacaoRecebimento.Liquidada => "Liquidada",
            SituacaoRecebimento.Vencida => "Vencida",
            SituacaoRecebimento.EmAberto => "Em aberto",
            _ => source.ToString()
        };

    /// <summary>
    /// Cancelado, Outros and Expirado are unmapped and fall back to their member names, such as
    /// "Expirado". The text "Em Aberto" here is capitalised differently from "Em aberto" in the
    /// SituacaoRecebimento overload.
    /// </summary>
    public static string ToStringF(this EstadoTitulo source)
    => source switch
    {
        EstadoTitulo.EmAberto => "Em Aberto",
        EstadoTitulo.Baixado => "Baixado",
        EstadoTitulo.Liquidado => "Liquidado",
        EstadoTitulo.Importado => "Importado",
        EstadoTitulo.Rejeitado => "Rejeitado",
        EstadoTitulo.Criado => "Criado",
        _ => source.ToString()
    };

    /// <summary>
    /// Maps Sunday through Saturday to short Portuguese weekday names. Only an out-of-range cast
    /// value yields "Nenhum".
    /// </summary>
    public static string ToStringDay(this DayOfWeek source)
        => source switch
        {
            DayOfWeek.Sunday => "Domingo",
            DayOfWeek.Monday => "Segunda",
            DayOfWeek.Tuesday => "Terça",
            DayOfWeek.Wednesday => "Quarta",
            DayOfWeek.Thursday => "Quinta",
            DayOfWeek.Friday => "Sexta",
            DayOfWeek.Saturday => "Sábado",
            _ => "Nenhum"
        };

    /// <summary>
    /// Only the Month component is read, so any date in March gives "Março" whatever its year or
    /// day.
    /// </summary>
    public static string ToStringMonth(this DateTime source)
        => source.Month switch
        {
            1 => "Janeiro",
            2 => "Fevereiro",
            3 => "Março",
            4 => "Abril",
            5 => "Maio",
            6 => "Junho",
            7 => "Julho",
            8 => "Agosto",
            9 => "Setembro",
            10 => "Outubro",
            11 => "Novembro",
            12 => "Dezembro",
            _ => "Nenhum"
        };

    /// <summary>
    /// Uses the same month table as the DateTime overload, applied to DateOnly.Month.
    /// </summary>
    public static string ToStringMonth(this DateOnly source)
        => source.Month switch
        {
            1 => "Janeiro",
            2 => "Fevereiro",
            3 => "Março",
            4 => "Abril",
            5 => "Maio",
            6 => "Junho",
            7 => "Julho",
            8 => "Agosto",
            9 => "Setembro",
            10 => "Outubro",
            11 => "Novembro",
            12 => "Dezembro",
            _ => "Nenhum"
        };

    /// <summary>
    /// Uses only the Hours and Minutes components, each padded to two digits. For example, 9 h 5
    /// min gives "09:05", while a span of 1 day 2 hours gives "02:00" because Days is dropped.
    /// </summary>
    public static string ToHourString(this TimeSpan timeSpan) => timeSpan.Hours.ToString().PadLeft(2, '0') + ":" + timeSpan.Minutes.ToString().PadLeft(2, '0');
}
