/*
 * Declares the request to close a cash box: it carries a FecharCaixaRequest and is answered
 * through MediatR with a response wrapping a FileModel.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Commands
{
    public record FecharCaixaCommand(FecharCaixaRequest Model) : IRequest<IResponse<FileModel>>;

}
