/*
 * Id, Descricao, the TipoLigacaoPadrao and CategoriaInstalacao enums from the import, and an int
 * TensaoFase.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;
public class TipoInstalacaoDto
{
    public int Id { get; set; }
    public string Descricao { get; set; } = null!;
    public TipoLigacaoPadrao TipoLigacaoPadrao { get; set; }
    public int TensaoFase { get; set; }
    public CategoriaInstalacao Categoria { get; set; }
}
