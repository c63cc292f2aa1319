/*
 * Remittance file header record for a CarteiraCobranca that holds header fields as text and groups
 * the Titulo entries it carries. The creation, send and last-change times, the sending user and
 * ArquivoGerado record the file's progress as plain data.
 */
namespace ElleTra.Domain.Entities;

public class Remessa
{
    public int Id { get; set; }
    
    public int CarteiraCobrancaId { get; set; }
    public string IdentificacaoReg { get; set; } = null!;
    public string IdentArqRemessa { get; set; } = null!;
    public string LiteralRemessa { get; set; } = null!;
    public string CodServico { get; set; } = null!;
    public string LiteralServico { get; set; } = null!;
    public string CodEmpresa { get; set; } = null!;
    public string NomeEmpresa { get; set; } = null!;
    public string NumeroCameraComp { get; set; } = null!;
    public string NomeBancoExtenso { get; set; } = null!;
    public string DataGravacaoArquivo { get; set; } = null!;
    public string IdentificacaoSistema { get; set; } = null!;
    /// <summary>
    /// Sequence numbers exist both as text and as nullable ints. Nothing here keeps each pair in
    /// step, so update both together.
    /// </summary>
    public string NumSequencialRemessa { get; set; } = null!;
    public int? NumSequencialRemessaInt { get; set; }

    public int? NumSequencialRemessaDia { get; set; }
    public string? NumSequencialRegistro { get; set; }
    public int? NumSequencialRegistroInt { get; set; }
    public virtual ICollection<Titulo> Titulos { get; } = [];
    /// <summary>
    /// Stored separately from Titulos and not computed from that collection.
    /// </summary>
    public int TitulosCount { get; set; }
    public bool ArquivoGerado { get; set; }
    public int? UsuarioEnvioId { get; set; }
    public Usuario? UsuarioEnvio { get; set; }
    public DateTime? DataCriacao { get; set; }
    public DateTime? DataHoraEnvio { get; set; }
    public DateTime? DataUltimaAlteracao { get; set; }
    public virtual CarteiraCobranca? CarteiraCobranca { get; set; }
}
