/*
 * Carries a customer's identity, contact, address, grouping and status data, plus an optional
 * photo as raw bytes with its file name. State and municipality appear both as ids and as display
 * names.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;

public class ClienteDto
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string CpfCnpj { get; set; }
    public string TelefoneCelular { get; set; }
    public string TelefoneFixo { get; set; }
    /// <summary>
    /// The birthday day and month are nullable and kept apart from DataNascimento, so either can be
    /// set without the other.
    /// </summary>
    public int? AniversarioDia { get; set; }
    public int? AniversarioMes { get; set; }
    public DateOnly? DataNascimento { get; set; }
    public string Email { get; set; }
    public string EndLogradouro { get; set; }
    public string EndNumero { get; set; }
    public string EndComplemento { get; set; }
    public string EndBairro { get; set; }
    public string EndCep { get; set; }
    public int? MunicipioId { get; set; }
    public int? UfId { get; set; }
    public DateTime? DataCadastro { get; set; }
    public string Observacoes { get; set; }
    public int? GrupoClienteId { get; set; }
    public string GrupoClienteNome { get; set; }
    public bool Associado { get; set; }
    public bool Excluido { get; set; }
    public string MunicipioNome { get; set; }
    public string UfSigla { get; set; }
    public byte[] FotoClienteBytes { get; set; }
    public string FotoClienteNome { get; set; }
    public Sexo Sexo { get; set; }
    public int? CepId { get; set; }
    /// <summary>
    /// Defaults to true, so a newly built DTO counts as active unless a caller clears it.
    /// </summary>
    public bool Ativo { get; set; } = true;
    public string UsuarioPortalCemig { get; set; }
    public string SenhaPortalCemig { get; set; }
    public string NumeroClienteConcessionaria { get; set; }
}
