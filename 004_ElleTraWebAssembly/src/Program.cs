/*
 * Starts the WebAssembly app. It fixes the culture to pt-BR and mounts the root components. It
 * registers one HttpClient pointed at the app's own origin, local storage, and authorization with
 * LocalAuthenticationStateProvider behind two service types. It then adds the Radzen services, the
 * toast service, one manager per API area and the Cemig concessionaire service, and finally runs
 * the host.
 */
using Blazored.LocalStorage;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Infra.Client.Authentication;
using ElleTra.Infra.Client.Managers.Arquivos;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.Consorcios;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.Contratos;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Interceptors;
using ElleTra.Infra.Client.Managers.Localizacao;
using ElleTra.Infra.Client.Managers.Recebimentos;
using ElleTra.Infra.Client.Managers.Relatorios;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Managers.Usuarios;
using ElleTra.Infra.Client.Services;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;
using System.Globalization;
using Toolbelt.Blazor;

// The code formats and parses dates and numbers as pt-BR, whatever the browser's language.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");

// CreateDefault supplies HostEnvironment.BaseAddress, which the HttpClient below uses as its base.
var builder = WebAssemblyHostBuilder.CreateDefault(args);
// App mounts on the element with id "app"; HeadOutlet renders after the head tag's content.
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// One HttpClient for the whole app: AuthenticationManager sets the bearer header on it. The API
// is served from the same origin as the app.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<HttpClientInterceptor>();

// Local storage is where LocalAuthenticationStateProvider reads the token.
builder.Services.AddBlazoredLocalStorage();
builder.Services.AddAuthorizationCore();
// Lets components receive the AuthenticationState as a cascading value.
builder.Services.AddCascadingAuthenticationState();
// AuthenticationManager casts the AuthenticationStateProvider to this type, so both names give
// the same instance.
builder.Services.AddScoped<LocalAuthenticationStateProvider>();
// The factory returns the instance registered above, so notifications raised through
// LocalAuthenticationStateProvider reach components that listen to AuthenticationStateProvider. A
// separate registration would create a second instance that no component hears.
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<LocalAuthenticationStateProvider>());

// Registers the Radzen services the pages inject, such as the DialogService used by ConsorcioPage.
builder.Services.AddRadzenComponents();

builder.Services.AddScoped<IToastNotification, RadzenToastNotification>();
builder.Services.AddScoped<IAuthenticationManager, AuthenticationManager>();
builder.Services.AddScoped<IHttpInterceptorManager, HttpInterceptorManager>();
// In WebAssembly a scope lasts as long as the app, so each scoped manager is a single instance.
builder.Services.AddScoped<IArquivoManager, ArquivoManager>();
builder.Services.AddScoped<IBancoManager, BancoManager>();
builder.Services.AddScoped<ICarteiraCobrancaManager, CarteiraCobrancaManager>();
builder.Services.AddScoped<IClienteManager, ClienteManager>();
builder.Services.AddScoped<IConsorcioManager, ConsorcioManager>();
builder.Services.AddScoped<IContaManager, ContaManager>();
builder.Services.AddScoped<IContratoManager, ContratoManager>();
builder.Services.AddScoped<IDadosGeracaoDistribuidaManager, DadosGeracaoDistribuidaManager>();
builder.Services.AddScoped<IGrupoClienteManager, GrupoClienteManager>();
builder.Services.AddScoped<IGrupoUsuarioManager, GrupoUsuarioManager>();
builder.Services.AddScoped<IInstalacaoManager, InstalacaoManager>();
builder.Services.AddScoped<ILocalizacaoManager, LocalizacaoManager>();
builder.Services.AddScoped<IRecebimentoManager, RecebimentoManager>();
builder.Services.AddScoped<IRelatorioManager, RelatorioManager>();
builder.Services.AddScoped<ITipoInstalacaoManager, TipoInstalacaoManager>();
builder.Services.AddScoped<ITituloManager, TituloManager>();
builder.Services.AddScoped<IUsuarioManager, UsuarioManager>();
// IConcessionariaService is answered by CemigService.
builder.Services.AddScoped<IConcessionariaService, CemigService>();

await builder.Build().RunAsync();
