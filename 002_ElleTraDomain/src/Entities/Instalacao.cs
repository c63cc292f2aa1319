/*
 * Describes a client's electrical installation: its number, utility, type, consumption, address,
 * generation, and inverter and module sizing. It links to other installations through
 * ConsumidoraGeradora rows. It also owns contracts and distributed generation data.
 */
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Instalacao : BaseEntity
{
    public string NumeroInstalacao { get; set; }
    
    public int ClienteId { get; set; }
    public virtual Cliente Cliente { get; set; }
    
    public int? ConcessionariaId { get; set; }
    public virtual Concessionaria Concessionaria { get; set; }
    
    public int TipoInstalacaoId { get; set; }
    public virtual TipoInstalacao TipoInstalacao { get; set; }
    
    public int? MediaConsumo { get; set; }
    
    /// <summary>
    /// The address fields are nullable, so an installation can have none of them alongside the
    /// MesmoEnderecoCliente flag.
    /// </summary>
    public bool MesmoEnderecoCliente { get; set; }
    public string? EndLogradouro { get; set; }
    public string? EndNumero { get; set; }
    public string? EndComplemento { get; set; }
    public string? EndBairro { get; set; }
    public string? EndCep { get; set; }

    public int? MunicipioId { get; set; }
    public virtual Municipio? Municipio { get; set; }
    
    public int? CepId { get; set; }
    public virtual Cep? Cep { get; set; }

    /// <summary>
    /// Geradora and Consumidora are independent bools, so one installation can be both or neither.
    /// </summary>
    public bool Geradora { get; set; }

    public decimal? MediaGeracao { get; set; }

    public bool Consumidora { get; set; }

    public int? ConsorcioId { get; set; }
    public virtual Consorcio Consorcio { get; set; }
    
    /// <summary>
    /// The sizing values below are nullable ints, and no units are set here.
    /// </summary>
    public int? GeracaoOferecia { get; set; }
    
    public int? QuantidadeInversores { get; set; }
    
    public int? PotenciaIndividualInversores { get; set; }
    
    public int? QuantidadeMaximaModulosPorInversor { get; set; }
    
    public int? PotenciaMaximaModulosPorInversor { get; set; }
    
    public int? QuantidadeModulos { get; set; }
    
    public int? PotenciaIndividualModulos { get; set; }
    
    public bool? PossuiTelhado { get; set; }

    /// <summary>
    /// There are two ConsumidoraGeradora collections because each link names one installation as
    /// Consumidora and another as Geradora.
    /// </summary>
    public virtual ICollection<ConsumidoraGeradora> Geradoras { get; set; } = [];

    public virtual ICollection<ConsumidoraGeradora> Consumidoras { get; set; } = [];
    public ICollection<Contrato> Contratos { get; set; } = new List<Contrato>();
    public  ICollection<DadoGeracaoDistribuida> DadosGeracaoDistribuida { get; set; } = new List<DadoGeracaoDistribuida>();
}
