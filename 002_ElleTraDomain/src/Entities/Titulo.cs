/*
 * Collection title that belongs to a CarteiraCobranca and optionally to a Remessa, contract,
 * client and Recebimento. Many bank record fields are kept as text as exchanged, while amounts and
 * dates use decimal and DateOnly. Status is spread over several independent places: Estado, the
 * Flags bit set, StatusEnvio, and booleans such as Pago, Importado and Confirmado. Nothing in this
 * class keeps them in agreement, so code that changes one must update the others it relies on.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Titulo
{
    public int Id { get; set; }
    /// <summary>
    /// A null RemessaId leaves the title outside any Remessa.
    /// </summary>
    public int? RemessaId { get; set; }
    public virtual Remessa? Remessa { get; set; }
    public int CarteiraCobrancaId { get; set; }
    public virtual CarteiraCobranca CarteiraCobranca { get; set; }
    public int? ContratoId { get; set; }
    public virtual Contrato? Contrato { get; set; }
    public string? IdentEmpBenBanco { get; set; }
    /// <summary>
    /// StatusEnvioFatura has no zero member, so an unset StatusEnvio holds 0, which matches none of
    /// Pendente, Enviado or Erro.
    /// </summary>
    public StatusEnvioFatura StatusEnvio { get; set; }
    public string? CampoMulta { get; set; }
    public string? MesReferencia { get; set; }
    public string? PercentualMulta { get; set; }
    public string? IdentTituloBanco { get; set; }
    public string? DigAutoconfNumBanco { get; set; }
    public string? DescontoBonificacaoDia { get; set; }
    public string? CondEmissaoPapeletaCobranca { get; set; }
    public string? IdentEmiteBoletoDebAuto { get; set; }
    public string? IdentOperBanco { get; set; }
    public string? QuantidadePagamentos { get; set; }
    public string? IdentOcorrencia { get; set; }
    public string? NumeroDocumento { get; set; }
    public string? NumControleParticipante { get; set; }
    public string? CodBancoDebitadoCamComp { get; set; }
    public DateOnly? DataVencimento { get; set; }
    public decimal? ValorTitulo { get; set; }
    public decimal? ValorPago { get; set; }
    public decimal? ValorSemDesconto { get; set; }
    public decimal? ValorDesconto { get; set; }
    public decimal? Desconto { get; set; }
    public decimal? Consumo { get; set; }
    public decimal? Compensado { get; set; }
    public string? BancoEncarregadoCobranca { get; set; }
    public string? AgenciaDepositaria { get; set; }
    public string? EspecieTitulo { get; set; }
    /// <summary>
    /// NossoNumero is an int while SeuNumero is text, so any leading zeros of NossoNumero are not
    /// kept.
    /// </summary>
    public int? NossoNumero { get; set; }
    public string? SeuNumero { get; set; }
    public string? Indentificacao { get; set; }
    public DateOnly? DataEmissao { get; set; }
    public DateTime? DataUltimaAlteracao { get; set; }
    public DateOnly? DataCredito { get; set; }
    public DateOnly? DataOcorrenciaBanco { get; set; }
    public string? PrimeiraInstrucao { get; set; }
    public string? SegundaInstrucao { get; set; }
    public string? ValorCobradoDiaAtraso { get; set; }
    public string? DataLimiteConcessaoDesconto { get; set; }
    public decimal? ValorIof { get; set; }
    public decimal? ValorAbatimentoConcedidoCancelado { get; set; }
    public string? IdentTipoInscricaoPagador { get; set; }
    public string? NumInscricaoPagador { get; set; }
    public string? NomePagador { get; set; }
    public string? EnderecoCompleto { get; set; }
    public string? Cep { get; set; }
    public string? Bairro { get; set; }
    public string? Cidade { get; set; }
    public string? Uf { get; set; }
    public string? SufixoCep { get; set; }
    public string? PrimeiraMensagem { get; set; }
    public string? BenfeicarioFinalSegundaMsg { get; set; }
    public string? NumSequencialRegistro { get; set; }
    public string? MotivoOcorrenciaCod { get; set; }
    public string? MotivoOcorrenciaTexto { get; set; }
    /// <summary>
    /// Integer twin of NumSequencialRegistro. The two are not synchronised here.
    /// </summary>
    public int? NumSequencialRegistroInt { get; set; }
    public int? NumSequencialTitulo { get; set; }
    public string? LinhaDigitavel { get; set; }
    public string? CodigoBarras { get; set; }
    public string? InstrucaoBoleto1 { get; set; }
    public string? InstrucaoBoleto2 { get; set; }
    public string? InstrucaoBoleto3 { get; set; }
    public string? InstrucaoBoleto4 { get; set; }
    public string? InstrucaoBoleto5 { get; set; }
    public bool Impresso { get; set; }
    /// <summary>
    /// Defaults to Criado, the zero member.
    /// </summary>
    public EstadoTitulo Estado { get; set; }
    public int? ClienteId { get; set; }
    public virtual Cliente? Cliente { get; set; }
    public int? RecebimentoId { get; set; }
    public virtual Recebimento? Recebimento { get; set; }
    public bool Sandbox { get; set; }
    public bool Pago { get; set; }
    public bool BaixaManual { get; set; }
    public bool Importado { get; set; }
    public bool Confirmado { get; set; }
    public bool Protestado { get; set; }
    public bool Negativado { get; set; }
    public bool AlteracaoPendente { get; set; }
    /// <summary>
    /// The interest, discount and penalty kinds are plain nullable ints with no enum type here.
    /// </summary>
    public int? TipoJurosMora { get; set; }
    public int? NumeroParcela { get; set; }
    public int? TipoDesconto { get; set; }
    public int? TipoMulta { get; set; }
    public decimal? ValorMulta { get; set; }
    public decimal? ValorJurosMora { get; set; }
    public DateOnly? DataLimitePagamento { get; set; }
    public DateOnly? DataJurosMora { get; set; }
    public DateOnly? DataMulta { get; set; }
    /// <summary>
    /// Bit set that can hold several states at once, for example Liquidado | Importado = 40.
    /// HasFlag(FlagsTitulo.Baixado) is true only when both BaixaCedente and BaixaBanco are set.
    /// </summary>
    public FlagsTitulo Flags { get; set; }
}
