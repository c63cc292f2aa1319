/*
 * Row shape for a paged cliente listing, holding contact, address, birthday, group and location
 * names, status flags and an optional photo. As a record it compares field by field, and the photo
 * array is compared by reference.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;
using System;

namespace ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;

public record GetClientesPaginadosResult
{
    public int Id { get; set; }
    public string? Nome { get; set; }
    public string? CpfCnpj { get; set; }
    public string? TelefoneCelular { get; set; }
    public string? TelefoneFixo { get; set; }
    /// <summary>
    /// Birthday day and month are separate nullable fields from DataNascimento, so either can be
    /// present without the other.
    /// </summary>
    public int? AniversarioDia { get; set; }
    public int? AniversarioMes { get; set; }
    public DateOnly? DataNascimento { get; set; }
    public string? Email { get; set; }
    public string? EndLogradouro { get; set; }
    public string? EndNumero { get; set; }
    public string? EndComplemento { get; set; }
    public string? EndBairro { get; set; }
    public string? EndCep { get; set; }
    public int? MunicipioId { get; set; }
    public DateTime? DataCadastro { get; set; }
    public string? Observacoes { get; set; }
    /// <summary>
    /// Defaults to true, so a result built without setting Ativo reads as active.
    /// </summary>
    public bool Ativo { get; set; } = true;
    public int? GrupoClienteId { get; set; }
    public string? GrupoClienteNome { get; set; }
    public bool Associado { get; set; }
    public bool Excluido { get; set; }
    
    public string? MunicipioNome { get; set; }
    public string? UfSigla { get; set; }
    
    /// <summary>
    /// Raw photo content, null when there is none.
    /// </summary>
    public byte[]? FotoClienteBytes { get; set; }
    public string? FotoClienteNome { get; set; }
    /// <summary>
    /// Not nullable, so an unset value is the enum's zero value.
    /// </summary>
    public Domain.Enums.Sexo Sexo { get; set; }

    public int? CepId { get; set; }
}
