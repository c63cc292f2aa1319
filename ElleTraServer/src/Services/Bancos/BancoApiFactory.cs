using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Enums;

namespace ElleTra.Server.Services.Bancos;

/// <summary>
/// The bank service of a kind of billing: Sicoob's for the Sicoob kinds; none (null) for the Efí and
/// Bradesco ones, whose boleto APIs this project has no client of.
/// </summary>
public class BancoApiFactory(IServiceProvider services) : IBancoApiFactory
{
    public IBancoApiService GetBancoApiService(TipoCobranca tipoCobranca) => tipoCobranca switch
    {
        TipoCobranca.SicoobApiBoleto or TipoCobranca.SicoobPix => services.GetRequiredService<SicoobApiService>(),
        _ => null
    };
}
