namespace ElleTra.Application.Models.Requests.PagPix;
/// <summary>
/// Creates a Pix charge; with a due date set the charge uses due-date rules and the expiry below is
/// ignored.
/// </summary>
public class CriarCobrancaPixRequest : PagPixBaseRequest
{
    //Expiração da cobrança normal em segundos.
    //Este valor será desprezado se o campo dataVencimento (campo da pixDevedor) estiver presente.
    public int? Expiracao { get; set; } = 300;  //Tempo de expiração aceito pela Efí

    /// <summary>
    /// When set, overrides Expiracao, so the default of 300 seconds only applies to charges without
    /// a due date.
    /// </summary>
    public DateOnly? DataVencimento { get; set; } //Data de vencimento da cobrança. Formato (YYYY-MM-DD)
    /// <summary>
    /// Counted in days after DataVencimento; with no due date this value has nothing to count from.
    /// </summary>
    public int? ValidadeAposVencimento { get; set; } //Tempo de validade da cobrança após o vencimento, em dias.Em outras palavras, representa quantos dias após o vencimento (dataDeVencimento)o BB aceitará o pagamento da cobrança.

    /// <summary>
    /// Serves as the lookup key for later queries, so it should match what
    /// ConsultarCobrancaPixRequest sends.
    /// </summary>
    public string TxId { get; set; } //txid: Id da cobrança e chave primária para localizar a cobrança.
    public string CpfCnpj { get; set; }
    public string Nome { get; set; }
    public decimal Valor { get; set; }
    public string Chave { get; set; }
    public string SolicitacaoPagador { get; set; }
}
