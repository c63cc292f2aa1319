/*
 * Request to replace a billing wallet's boleto logo: the wallet id plus the new file's bytes and
 * name, shaped like the other image commands.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using SmartFormat;
using SmartFormat.Extensions;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands;

/// <summary>
/// Altera o logo do boleto
/// </summary>
public class EditLogoBoletoCommand : IRequest<IResponse<int>>
{
    public int CatCobId { get; set; }
    public byte[]? Bytes { get; set; }
    public string? Nome { get; set; }
}
