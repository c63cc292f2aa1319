/*
 * Property carrier for one titulo, mixing many fields kept as text with typed decimals, DateOnly
 * values, status flags and the EstadoTitulo enum. Vencido is the only member with logic: it is
 * computed on each read from Estado, DataVencimento and the current local date, and it has no
 * setter. Some values appear twice in different forms, such as NumSequencialRegistro as a string
 * and NumSequencialRegistroInt as a nullable int, and nothing here keeps such pairs in step.
 */
using ElleTra.Domain.Enums;
using System;

namespace ElleTra.Application.Models.DTOs;
public class TituloDto
{
    public int Id { get; set; }
    public int? RemessaId { get; set; }
    public int? CarteiraCobrancaId { get; set; }
    public string CarteiraCobrancaNome { get; set; } = null!;
    public int? ContratoId { get; set; }
    public string ContratoNumInstalacao { get; set; } = null!;


    /// <summary>
    /// Most text fields are annotated non-null but start as null until set, so code reading them
    /// must handle null regardless of the annotation.
    /// </summary>
    public string IdentEmpBenBanco { get; set; } = null!;
    public StatusEnvioFatura StatusEnvio { get; set; }
    public string CampoMulta { get; set; } = null!;
    public string? MesReferencia { get; set; }
    public string? PercentualMulta { get; set; }
    public string IdentTituloBanco { get; set; } = null!;
    public string DigAutoconfNumBanco { get; set; } = null!;
    public string DescontoBonificacaoDia { get; set; } = null!;
    public string CondEmissaoPapeletaCobranca { get; set; } = null!;
    public string IdentEmiteBoletoDebAuto { get; set; } = null!;
    public string IdentOperBanco { get; set; } = null!;
    public string QuantidadePagamentos { get; set; } = null!;
    public string IdentOcorrencia { get; set; } = null!;
    public string NumeroDocumento { get; set; } = null!;
    public string NumControleParticipante { get; set; } = null!;
    public string CodBancoDebitadoCamComp { get; set; } = null!;
    /// <summary>
    /// Nullable DateOnly; a null value also makes Vencido false.
    /// </summary>
    public DateOnly? DataVencimento { get; set; }
    /// <summary>
    /// Money and energy figures are nullable decimals, so an absent value stays null rather than
    /// zero.
    /// </summary>
    public decimal? ValorTitulo { get; set; }
    public decimal? ValorPago { get; set; }
    public decimal? ValorSemDesconto { get; set; }
    public decimal? Desconto { get; set; }
    public decimal? Consumo { get; set; }
    public decimal? Compensado { get; set; }
    public string BancoEncarregadoCobranca { get; set; } = null!;
    public string AgenciaDepositaria { get; set; } = null!;
    public string EspecieTitulo { get; set; } = null!;
    public string Indentificacao { get; set; } = null!;
    public DateOnly? DataEmissao { get; set; }
    public DateTime? DataUltimaAlteracao { get; set; }
    public DateOnly? DataCredito { get; set; }
    public DateOnly? DataOcorrenciaBanco { get; set; }
    public string PrimeiraInstrucao { get; set; } = null!;
    public string SegundaInstrucao { get; set; } = null!;
    public int? NossoNumero { get; set; }
    public string SeuNumero { get; set; } = null!;
    public string ValorCobradoDiaAtraso { get; set; } = null!;
    public string DataLimiteConcessaoDesconto { get; set; } = null!;
    public decimal? ValorIof { get; set; }
    public decimal? ValorAbatimentoConcedidoCancelado { get; set; }
    public string IdentTipoInscricaoPagador { get; set; } = null!;
    public string NumInscricaoPagador { get; set; } = null!;
    public string NomePagador { get; set; } = null!;
    public string EnderecoCompleto { get; set; } = null!;
    public string Bairro { get; set; } = null!;
    public string Cidade { get; set; } = null!;
    public string Uf { get; set; } = null!;
    public string PrimeiraMensagem { get; set; } = null!;
    public string Cep { get; set; } = null!;
    public string SufixoCep { get; set; } = null!;
    public string BenfeicarioFinalSegundaMsg { get; set; } = null!;
    public string NumSequencialRegistro { get; set; } = null!;
    public string MotivoOcorrenciaCod { get; set; } = null!;
    public string MotivoOcorrenciaTexto { get; set; } = null!;
    /// <summary>
    /// Numeric counterpart of the string NumSequencialRegistro; the two are separate properties and
    /// nothing syncs them.
    /// </summary>
    public int? NumSequencialRegistroInt { get; set; }
    public int? NumSequencialTitulo { get; set; }
    public string LinhaDigitavel { get; set; } = null!;
    public string CodigoBarras { get; set; } = null!;
    public string InstrucaoBoleto1 { get; set; } = null!;
    public string InstrucaoBoleto2 { get; set; } = null!;
    public string InstrucaoBoleto3 { get; set; } = null!;
    public string InstrucaoBoleto4 { get; set; } = null!;
    public string InstrucaoBoleto5 { get; set; } = null!;
    public bool Impresso { get; set; }
    /// <summary>
    /// Drives Vencido: only EmAberto can report as overdue.
    /// </summary>
    public EstadoTitulo Estado { get; set; }
    public int? ClienteId { get; set; }
    public string ClienteNome { get; set; } = null!;
    public int? RecebimentoId { get; set; }
    public int? MesRef { get; set; }
    public int? AnoRef { get; set; }
    /// <summary>
    /// Recomputed on every read, so the same instance can flip from false to true after midnight
    /// without any property changing.
    /// </summary>
    public bool Vencido
    {
        get
        {
            // Any Estado other than EmAberto returns false, whatever the due date.
            if (Estado == EstadoTitulo.EmAberto)
            {
                // Strict comparison against today's local date. With EmAberto, a due date of
                // yesterday gives true and a due date of today gives false. If DataVencimento is
                // null, the lifted comparison is false, so the result is false.
                if (DataVencimento < DateOnly.FromDateTime(DateTime.Now))
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Independent flags; nothing here keeps them consistent with Estado or with each other.
    /// </summary>
    public bool Sandbox { get; set; }
    public bool Pago { get; set; }
    public bool Baixado { get; set; }
    public bool Importado { get; set; }
    public bool Confirmado { get; set; }
    public bool Protestado { get; set; }
    public bool Negativado { get; set; }
    public bool AlteracaoPendente { get; set; }
    /// <summary>
    /// Type codes are plain nullable ints, not enums, so their allowed values are not checked here.
    /// </summary>
    public int? TipoJurosMora { get; set; }
    public int? NumeroParcela { get; set; }
    public int? TipoDesconto { get; set; }
    public int? TipoMulta { get; set; }
    public decimal? ValorMulta { get; set; }
    public decimal? ValorJurosMora { get; set; }
    /// <summary>
    /// DataLimitePagamento, DataJurosMora and DataMulta are optional and stay null when unset.
    /// </summary>
    public DateOnly? DataLimitePagamento { get; set; }
    public DateOnly? DataJurosMora { get; set; }
    public DateOnly? DataMulta { get; set; }
}
