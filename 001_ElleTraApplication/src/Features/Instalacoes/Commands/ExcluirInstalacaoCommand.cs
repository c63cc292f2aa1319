/*
 * Defines a MediatR request that carries only the Id of the instalação to delete, set through its
 * constructor, and expects an IResponse back.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using AutoMapper;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Application.Features.Instalacoes.Commands
{
    public class ExcluirInstalacaoCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirInstalacaoCommand(int id)
        {
            Id = id;
        }
    }
}
