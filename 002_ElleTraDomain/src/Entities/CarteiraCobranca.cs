/*
 * Configures one boleto charge wallet: collection instructions, up to six boleto text lines, links
 * to a bank and a destination account, remittance data and CNAB layouts, fees, Pix settings and
 * the images printed on boletos. Property initializers only set values on new instances, and any
 * later assignment replaces them. The wallet holds its remittances, titles, returns and contracts
 * in collections. It may also point to another wallet through CarteiraIdParaBaixaViaPix.
 */
using System.Text.Json.Serialization;
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class CarteiraCobranca : BaseEntity
{
    public int Id { get; set; }
    public string Nome { get; set; }

    //Instruções de Cobrança
    public TipoCobranca TipoCobranca { get; set; }

    /// <summary>
    /// BaixarBoletosVencidos is nullable but starts true, while the day count beside it starts
    /// null.
    /// </summary>
    public bool? BaixarBoletosVencidos { get; set; } = true;
    public int? BaixarBoletosVencidosAposDias { get; set; }
    public string NossoNum1 { get; set; }
    public string NossoNum2 { get; set; }

    //Textos boleto
    public string InstrucoesBoleto1 { get; set; }
    public string InstrucoesBoleto2 { get; set; }
    public string InstrucoesBoleto3 { get; set; }
    public string InstrucoesBoleto4 { get; set; }
    public string InstrucoesBoleto5 { get; set; }
    public string InstrucoesBoleto6 { get; set; }

    // Vinculos
    public int? BancoId { get; set; }
    /// <summary>
    /// BancoId and DestinoContaId are nullable, so a wallet can exist without a bank or a
    /// destination account.
    /// </summary>
    public int? DestinoContaId { get; set; }
    public virtual Banco? Banco { get; set; }
    public virtual Conta? DestinoConta { get; set; }

    // Dados para a cobrança e remessa
    public string Convenio { get; set; }
    public string Carteira { get; set; }
    public string NomeEmpresa { get; set; }
    public string Agencia { get; set; }
    public string AgenciaDv { get; set; }
    public string ContaCorrente { get; set; }
    public string ContaCorrenteDv { get; set; }
    /// <summary>
    /// ValorMinimoBoleto is non-nullable and starts at zero, while ValorMulta and ValorJurosMora
    /// are nullable, so null stays distinct from a zero amount.
    /// </summary>
    public decimal ValorMinimoBoleto { get; set; }
    public string Cedente { get; set; }
    public decimal? ValorMulta { get; set; }
    public decimal? ValorJurosMora { get; set; }
    public int? DiasMultaAposVencimento { get; set; }
    public int? DiasJurosAposVencimento { get; set; }
    /// <summary>
    /// The remittance and return layouts are stored separately, so they may differ or be null on
    /// their own.
    /// </summary>
    public TipoCnab? TipoRemessa { get; set; }
    public TipoCnab? TipoRetorno { get; set; }
    /// <summary>
    /// Starts false on new wallets.
    /// </summary>
    public bool Excluido { get; set; } = false;

    public string MensagemEndereco { get; set; }
    public string RemetenteBoleto { get; set; }

    public int? ImagemFundoEnderecoBoletoId { get; set; }
    public int? ImagemParaUsoCorreiosId { get; set; }
    public int? LogoEnderecoBoletoId { get; set; }
    public int? SeloMalaDiretaId { get; set; }

    public virtual Arquivo? ImagemFundoEnderecoBoleto { get; set; }
    public virtual Arquivo? ImagemParaUsoCorreios { get; set; }
    public virtual Arquivo? LogoEnderecoBoleto { get; set; }
    public virtual Arquivo? SeloMalaDireta { get; set; }

    /// <summary>
    /// Optional self-reference to another CarteiraCobranca. The navigation is skipped in JSON, so
    /// serialized wallets carry only this id.
    /// </summary>
    public int? CarteiraIdParaBaixaViaPix { get; set; }
    [JsonIgnore]
    public virtual CarteiraCobranca? CarteiraParaBaixaViaPix { get; set; }

    /// <summary>
    /// The certificate is kept as an Arquivo referenced by id, with its password held in
    /// SenhaCertificado beside it.
    /// </summary>
    public int? ArquivoCertificadoId { get; set; }
    public string SenhaCertificado { get; set; }
    public virtual Arquivo? ArquivoCertificado { get; set; }

    /// <summary>
    /// Both default flags start false on new wallets.
    /// </summary>
    public bool PadraoRecebimentoPix { get; set; } = false;
    public bool PadraoSistema { get; set; } = false;

    // Sicoob

    public string SicoobClientId { get; set; }
    public int? NumeroClienteSicoob { get; set; }
    /// <summary>
    /// This sandbox flag starts true. The other sandbox flag further down has no initializer, so it
    /// starts false.
    /// </summary>
    public bool SicoobSandbox { get; set; } = true;

    // EFI

    public string EFIChaveClientId { get; set; }
    public string EFIChaveClientSecret { get; set; }
    public string EFIChavePix { get; set; }

    /// <summary>
    /// The webhook URL and the WebhookConfigurado flag are stored independently of each other.
    /// </summary>
    public string EFIWebhookURL { get; set; }
    public bool WebhookConfigurado { get; set; }

    public bool EFISandbox { get; set; }

    // Geração do Título (HSBC)
    public string EspecieTitulo { get; set; } = "01";

    // Geração do Título (Caixa)
    public string? QuantidadePagamentos { get; set; } = "  ";
    /// <summary>
    /// TipoMulta, TipoJurosMora and TipoDesconto are plain nullable ints preset to 0, 3 and 0, not
    /// enums.
    /// </summary>
    public int? TipoMulta { get; set; } = 0;
    public int? TipoJurosMora { get; set; } = 3;
    public int? TipoDesconto { get; set; } = 0;

    // Registro header de lote
    public TipoEncaminhamento? TipoEncaminhamento { get; set; } = Enums.TipoEncaminhamento.Nenhum;

    // Taxas de cobrança

    public TipoTaxaCobranca TaxasCobranca { get; set; }
    /// <summary>
    /// Each fee is a non-nullable decimal that starts at zero until it is set.
    /// </summary>
    public decimal TaxaEmissaoBoleto { get; set; }
    public decimal TaxaAlteracaoDados { get; set; }
    public decimal TaxaPedidoBaixa { get; set; }
    public decimal TaxaSegundaVia { get; set; }
    public decimal TaxaLiquidacao { get; set; }
    public decimal TaxaCancelamentoProtesto { get; set; }
    public decimal TaxaManutencaoMensal { get; set; }

    // Para a especifica da caixa
    public int? IdentificacaoEmissaoBoleto { get; set; } = 1;
    /// <summary>
    /// Both identification codes start at 1 and stay nullable.
    /// </summary>
    public int? IdentificacaoDistribuicaoBoleto { get; set; } = 1;



    /// <summary>
    /// Remittances, titles and returns are left out of JSON.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<Remessa> Remessas { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Titulo> Titulos { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Retorno> Retornos { get; } = [];

    /// <summary>
    /// Contratos is settable and included in JSON, unlike the three collections above. Each
    /// Contrato requires a CarteiraCobrancaId.
    /// </summary>
    public ICollection<Contrato> Contratos { get; set; } = new List<Contrato>();

}
