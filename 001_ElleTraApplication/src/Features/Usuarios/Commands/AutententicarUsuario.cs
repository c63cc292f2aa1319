/*
 * Request carrying an email and a password hash, answered through MediatR with a user entity in a
 * response wrapper.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Commands;

public class AutententicarUsuario : IRequest<IResponse<Usuario>>
{
    public string? Email { get; set; }
    public string? SenhaHash { get; set; }
}
