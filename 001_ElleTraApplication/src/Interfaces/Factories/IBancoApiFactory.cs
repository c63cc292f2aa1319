/*
 * Contract for choosing the IBancoApiService that matches a TipoCobranca.
 */
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Interfaces.Factories;

public interface IBancoApiFactory
{
    IBancoApiService GetBancoApiService(TipoCobranca tipoCobranca);
}
