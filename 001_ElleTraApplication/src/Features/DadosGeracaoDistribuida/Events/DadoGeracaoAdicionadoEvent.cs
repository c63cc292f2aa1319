/*
 * MediatR notification that carries a single distributed-generation data DTO to its handlers.
 */
using MediatR;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Features.DadosGeracaoDistribuida.Events;

public class DadoGeracaoAdicionadoEvent : INotification
{
    public DadoGeracaoDistribuidaDto Dado { get; set; }
}
