/*
 * Imported return file record that links the stored Arquivo, the importing user and an optional
 * CarteiraCobranca. It also holds the credit and file-recording times and the company code.
 */
namespace ElleTra.Domain.Entities;

public class Retorno
{
    public int Id { get; set; }
    public int? CarteiraCobrancaId { get; set; }
    public virtual CarteiraCobranca? CarteiraCobranca { get; set; }
    public DateTime? DataHoraImportacao { get; set; }
    public int ArquivoId { get; set; }
    public virtual Arquivo Arquivo { get; set; }
    public int UsuarioImportadorId { get; set; }
    public virtual Usuario UsuarioImportador { get; set; }
    public DateTime? DataCredito { get; set; }
    public DateTime? DataGravacaoArquivo { get; set; }
    public string? CodEmpresa { get; set; }
}
