/*
 * Registers the Sicoob and Efí HTTP clients, the bank factory and the title synchronization
 * background service; AddBancos runs once at startup.
 */
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;

namespace ElleTra.Server.Services.Bancos
{
    public static class BancosServiceCollectionExtensions
    {
        public static IServiceCollection AddBancos(this IServiceCollection services, IConfiguration configuration)
        {
            // With no Bancos:SicoobUrl or Bancos:EfiUrl setting, each client points at a local
            // port-5081 address.
            services.AddHttpClient<SicoobApiService>(c => c.BaseAddress = BaseUrl(configuration["Bancos:SicoobUrl"] ?? "http://127.0.0.1:5081/sicoob/"));
            services.AddHttpClient<IPagPixService, EfiPixService>(c => c.BaseAddress = BaseUrl(configuration["Bancos:EfiUrl"] ?? "http://127.0.0.1:5081/efi/"));
            // EnviarBoletosHandler takes the bank service itself, not the factory.
            services.AddScoped<IBancoApiService>(sp => sp.GetRequiredService<SicoobApiService>());
            services.AddScoped<IBancoApiFactory, BancoApiFactory>();
            services.AddHostedService<SincronizacaoTitulosService>();
            return services;
        }

        /// <summary>
        /// Leaves exactly one trailing slash, so "…/sicoob" and "…/sicoob//" both become
        /// "…/sicoob/" and relative paths like "boletos" resolve beneath it.
        /// </summary>
        private static Uri BaseUrl(string url) => new(url.TrimEnd('/') + "/");
    }
}
