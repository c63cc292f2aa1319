using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

/// <summary>
/// Billing wallet settings covering bank slips, Pix through Efí and Sicoob, together with the
/// certificate.
/// </summary>
public class CarteiraCobrancaDto 
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public TipoCobranca TipoCobranca { get; set; }
    public string NossoNum1 { get; set; }
    public string NossoNum2 { get; set; }
    public string InstrucoesBoleto1 { get; set; }
    public string InstrucoesBoleto2 { get; set; }
    public string InstrucoesBoleto3 { get; set; }
    public string InstrucoesBoleto4 { get; set; }
    public string InstrucoesBoleto5 { get; set; }
    public string InstrucoesBoleto6 { get; set; }
    public int? BaixarBoletosVencidosAposDias { get; set; }
    public int? BancoId { get; set; }
    public string BancoNome { get; set; }
    public int? DestinoContaId { get; set; }
    public string DestinoContaDescricao { get; set; }
    public string Convenio { get; set; }
    public string Carteira { get; set; }
    public string NomeEmpresa { get; set; }
    public string Agencia { get; set; }
    public string AgenciaDv { get; set; }
    public string ContaCorrente { get; set; }
    public string ContaCorrenteDv { get; set; }
    public decimal ValorMinimoBoleto { get; set; }
    public string Cedente { get; set; }
    public TipoCnab? TipoRemessa { get; set; }
    public TipoCnab? TipoRetorno { get; set; }
    public bool Excluido { get; set; }
    public string MensagemEndereco { get; set; }
    public string RemetenteBoleto { get; set; }
    public int? ImagemFundoEnderecoBoletoId { get; set; }
    public int? ImagemParaUsoCorreiosId { get; set; }
    public int? LogoEnderecoBoletoId { get; set; }
    public int? SeloMalaDiretaId { get; set; }
    /// <summary>
    /// Points to another wallet, which handles settlement through Pix.
    /// </summary>
    public int? CarteiraIdParaBaixaViaPix { get; set; }
    public string CarteiraParaBaixaViaPixNome { get; set; }
    public int? ArquivoCertificadoId { get; set; }
    public string ArquivoCertificadoNome { get; set; }
    /// <summary>
    /// Holds the certificate password, and the certificate bytes in the next field travel in the
    /// same object, so logging or returning this DTO exposes both.
    /// </summary>
    public string SenhaCertificado { get; set; }
    public byte[] ArquivoCertificadoBytes { get; set; }
    /// <summary>
    /// Marks this wallet as the default for receiving Pix.
    /// </summary>
    public bool PadraoRecebimentoPix { get; set; }
    /// <summary>
    /// Marks this wallet as the system default, used for Sicoob look-ups.
    /// </summary>
    public bool PadraoSistema { get; set; }
    public int? NumeroClienteSicoob { get; set; }
    public string SicoobClientId { get; set; }
    public bool SicoobSandbox { get; set; }
    public int? TipoMulta { get; set; }
    public int? TipoDesconto { get; set; }
    public int? TipoJurosMora { get; set; }
    public int? IdentificacaoEmissaoBoleto { get; set; }
    public int? IdentificacaoDistribuicaoBoleto { get; set; }
    /// <summary>
    /// Efí credentials live here as plain strings in the DTO.
    /// </summary>
    public string EFIChaveClientId { get; set; }
    public string EFIChaveClientSecret { get; set; }
    public string EFIChavePix { get; set; }
    public string EFIWebhookURL { get; set; }
    /// <summary>
    /// Records whether the webhook at EFIWebhookURL has already been registered.
    /// </summary>
    public bool WebhookConfigurado { get; set; }
    public bool EFISandbox { get; set; }
    public decimal? ValorMulta { get; set; }
    public decimal? ValorJurosMora { get; set; }
    public int? DiasMultaAposVencimento { get; set;}
    public int? DiasJurosAposVencimento { get; set; }
    /// <summary>
    /// Nullable but defaults to true, so only an explicit false or null turns automatic write-off
    /// off.
    /// </summary>
    public bool? BaixarBoletosVencidos { get; set; } = true;
    /// <summary>
    /// Two-character code, and the leading zero must be kept, so the code stays a string.
    /// </summary>
    public string EspecieTitulo { get; set; } = "01"; //Código que usado para identificar o tipo de título. Tabela de referência de espécies de títulos FEBRABAN + 99 para outro tipo
    /// <summary>
    /// Defaults to two spaces, which fills the fixed-width field when no instalment count applies.
    /// </summary>
    public string QuantidadePagamentos { get; set; } = "  ";// Esta propriedade refere se no caso de parcelamentos, ao número de prestações atualmente emitidos.Validação: Campo numérico com preenchimento obrigatório, quando se tratar de boleto de cobrança com parcela única podendo aceitar no lugar de número, os caracteres “ * “para boletos vencidos e “ 99 ” para boletos vincendo,sendo, “** “ caractere padrão quando não se aplica a quantidade de parcelas, exemplo de cartão de crédito.
    public TipoEncaminhamento? TipoEncaminhamento { get; set; } = Domain.Enums.TipoEncaminhamento.Email; //Solução de entrega que será utilizada para o pagador receber o boleto, usando um dos valores
}
