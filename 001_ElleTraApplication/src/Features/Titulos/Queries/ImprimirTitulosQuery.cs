/*
 * MediatR request that names titles by their Ids and expects their print DTOs back in an IResponse
 * list.
 */
using System.Collections.Generic;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Titulos.Queries
{
    public class ImprimirTitulosQuery : IRequest<IResponse<List<TituloImpressaoDto>>>
    {
        public int[] Ids { get; set; }
    }
}
