/*
 * Stores a client's identity, contacts, address, login credentials and session tokens. It also
 * groups the sessions, receipts, Pix transactions, titles, installations and contracts tied to the
 * client. The group, CEP and municipality links are optional ids, each with a matching navigation.
 */
using System.ComponentModel.DataAnnotations;
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Cliente : BaseEntity
{
    public string Nome { get; set; }
    public string CpfCnpj { get; set; }
    public string TelefoneCelular { get; set; }
    public string TelefoneFixo { get; set; }
    /// <summary>
    /// Birthday day and month are kept as separate nullable ints, beside the optional full
    /// DataNascimento.
    /// </summary>
    public int? AnivesarioDia { get; set; }
    public int? AniversarioMes { get; set; }
    public bool Ativo { get; set; } = true;
    public DateOnly? DataNascimento { get; set; }
    public string Email { get; set; }
    public string HashSenha { get; set; }
    public string NumeroClienteConcessionaria { get; set; }
    public string UsuarioPortalCemig { get; set; }
    public string SenhaPortalCemig { get; set; }
    public string EndLogradouro { get; set; }
    public string EndNumero { get; set; }
    public string EndComplemento { get; set; }

    /// <summary>
    /// Asks that an empty EndBairro be treated as null, through the attribute's
    /// ConvertEmptyStringToNull flag.
    /// </summary>
    [DisplayFormat(ConvertEmptyStringToNull = true)]
    public string EndBairro { get; set; }
    public string EndCep { get; set; }
    public string Observacoes { get; set; }

    public int? GrupoClienteId { get; set; }
    public virtual GrupoCliente GrupoCliente { get; set; }
    public int? CepId { get; set; }
    public virtual Cep Cep { get; set; }
    public int? MunicipioId { get; set; }
    public virtual Municipio Municipio { get; set; }
    public Sexo Sexo { get; set; }
    /// <summary>
    /// The refresh token and its expiration are separate fields, so either can be null on its own.
    /// </summary>
    public DateTime? RefreshTokenExpiration { get; set; }

    public DateTime CriadoEm { get; set; }
    public string RefreshToken { get; set; }
    /// <summary>
    /// Password reset pairs a nullable Guid token with a nullable DateTimeOffset expiry.
    /// </summary>
    public Guid? ResetSenhaToken { get; set; }
    public DateTimeOffset? ResetSenhaExpiracao { get; set; }

    public virtual ICollection<SessaoCliente> Sessoes { get; } = [];
    /// <summary>
    /// Despite its name, Pagamentos holds Recebimento records.
    /// </summary>
    public virtual ICollection<Recebimento> Pagamentos { get; } = [];
    public virtual ICollection<TransacaoPix> TransacoesPix { get; } = [];
    public virtual ICollection<Titulo> Titulos { get; } = [];
    public virtual ICollection<Instalacao> Instalacoes { get; } = [];

    public ICollection<Contrato> Contratos { get; set; } = new List<Contrato>();
}
