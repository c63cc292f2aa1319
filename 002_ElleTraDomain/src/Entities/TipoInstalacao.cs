/*
 * Installation type that inherits BaseEntity. Its connection type defaults to Monofasico, the zero
 * member, and ToFormatedString renders it as text.
 */
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class TipoInstalacao : BaseEntity
{
    public string Descricao { get; set; } = null!;
    public TipoLigacaoPadrao TipoLigacaoPadrao { get; set; }
    public int TensaoFase { get; set; }
    public CategoriaInstalacao Categoria { get; set; }

    public virtual ICollection<Instalacao> Instalacoes { get; } = [];
}
