/*
 * Records an employee's identity, work-card data, marital status, contacts, address and birth
 * details.
 */
using ElleTra.Domain.Common;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Funcionario : BaseEntity
{
    public string Nome { get; set; }

    public string Email { get; set; }

    public string Cpf { get; set; }

    public string CtpsNum { get; set; }

    public string CtpsSerie { get; set; }

    public string CtpsUf { get; set; }

    /// <summary>
    /// The work-card number, series, state and issue date are stored as separate fields, and the
    /// date is optional.
    /// </summary>
    public DateOnly? CtpsDataEmissao { get; set; }

    public string TelefoneCelular { get; set; }

    public string TelefoneFixo { get; set; }

    public EstadoCivil EstadoCivil { get; set; }

    /// <summary>
    /// Residence and birthplace are two separate optional Municipio links.
    /// </summary>
    public int? MunicipioId { get; set; }

    public virtual Municipio? Municipio { get; set; }

    public string? EndLogradouro { get; set; }

    public string? EndCep { get; set; }

    public string? EndBairro { get; set; }

    public DateOnly? DataNascimento { get; set; }

    public int? MunicipioNascimentoId { get; set; }
    
    public virtual Municipio? MunicipioNascimento { get; set; }
}
