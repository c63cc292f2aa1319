using System.Text.Json;
using Blazored.LocalStorage;
using ElleTra.Application.Models;
using ElleTra.Application.Models.Requests.Identity;
using ElleTra.Infra.Client.Authentication;
using ElleTra.Infra.Client.Managers;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Server.Context;
using ElleTra.Shared.Wrapper;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ElleTra.Tests.Server;

/// <summary>
/// The real server on a database of its own (elletra_test_&lt;test class&gt;, dropped at start, then
/// created and seeded by the server), the bank stand-in on a free loopback port, and the client's
/// managers on the server's HttpClient. Admin is a session signed in as the seeded administrator.
/// </summary>
public sealed class ServidorFixture<TTeste> : IAsyncLifetime
{
    private WebApplication bancoStub;
    private WebApplicationFactory<Program> fabrica;

    /// <summary>The server's own services, to send MediatR requests that no screen sends.</summary>
    public IServiceProvider Servicos => fabrica.Services;

    public IConfiguration Configuracao => Servicos.GetRequiredService<IConfiguration>();

    /// <summary>The client's managers, signed in as the seeded administrator.</summary>
    public IServiceProvider Admin { get; private set; }

    public async Task InitializeAsync()
    {
        // As the server's Program.cs, before Npgsql first reads it (the drop below comes first).
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        var conexao = $"Host=127.0.0.1;Port=5432;Database=elletra_test_{typeof(TTeste).Name.ToLowerInvariant()};Username=elletra;Password=elletra";
        await using (var contexto = new ElleTraContext(new DbContextOptionsBuilder<ElleTraContext>().UseNpgsql(conexao).Options))
        {
            await contexto.Database.EnsureDeletedAsync();
        }

        await Partida.Trava.WaitAsync();
        try
        {
            bancoStub = BancoStub.BancoStubApp.Build(["--urls", "http://127.0.0.1:0"]);
            await bancoStub.StartAsync();
            var banco = bancoStub.Urls.First().TrimEnd('/');
            fabrica = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b
                .UseSetting("ConnectionStrings:ElleTra", conexao)
                .UseSetting("Bancos:SicoobUrl", banco + "/sicoob/")
                .UseSetting("Bancos:EfiUrl", banco + "/efi/"));
            _ = fabrica.Services;
        }
        finally
        {
            Partida.Trava.Release();
        }

        Admin = await EntrarAsync(Configuracao["Seed:Email"], Configuracao["Seed:Senha"]);
    }

    public async Task DisposeAsync()
    {
        await fabrica.DisposeAsync();
        await bancoStub.DisposeAsync();
    }

    /// <summary>
    /// A browser of its own: the managers as the client's Program.cs registers them (each manager
    /// as the interface of its name), with stand-ins for what the browser gives.
    /// </summary>
    public IServiceProvider NovaSessao()
    {
        var servicos = new ServiceCollection();
        servicos.AddSingleton(fabrica.CreateClient());
        servicos.AddSingleton<ILocalStorageService, ArmazenamentoLocal>();
        servicos.AddSingleton<NavigationManager, Navegacao>();
        servicos.AddSingleton<IToastNotification, Avisos>();
        servicos.AddSingleton<LocalAuthenticationStateProvider>();
        servicos.AddSingleton<AuthenticationStateProvider>(sp => sp.GetRequiredService<LocalAuthenticationStateProvider>());
        foreach (var tipo in typeof(AuthenticationManager).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IManager).IsAssignableFrom(t)))
        {
            foreach (var contrato in tipo.GetInterfaces().Where(i => i.Name == "I" + tipo.Name))
            {
                servicos.AddSingleton(contrato, tipo);
            }
        }
        return servicos.BuildServiceProvider();
    }

    /// <summary>Signs in as LoginPage does (the password goes hashed) and fails the test if refused.</summary>
    public async Task<IServiceProvider> EntrarAsync(string email, string senha)
    {
        var sessao = NovaSessao();
        Ok(await Login(sessao, email, senha));
        return sessao;
    }

    public static Task<IResponse> Login(IServiceProvider sessao, string email, string senha) =>
        sessao.GetRequiredService<IAuthenticationManager>().Login(new TokenRequest { Email = email, PasswordHash = Utilidades.GetHashString(senha) });

    /// <summary>Sends a request through the server's own mediator, in a scope of its own.</summary>
    public async Task<T> EnviarAsync<T>(IRequest<T> pedido)
    {
        using var escopo = Servicos.CreateScope();
        return await escopo.ServiceProvider.GetRequiredService<IMediator>().Send(pedido);
    }

    public static void Ok(IResponse resposta) => Assert.True(resposta.Succeeded, string.Join(" | ", resposta.Messages));

    public static T Ok<T>(IResponse<T> resposta)
    {
        Ok((IResponse)resposta);
        return resposta.Data;
    }

    public static void Recusado(IResponse resposta, string mensagem)
    {
        Assert.False(resposta.Succeeded);
        Assert.Contains(mensagem, resposta.Messages);
    }

    private sealed class ArmazenamentoLocal : ILocalStorageService
    {
        private readonly Dictionary<string, string> itens = [];

        public event EventHandler<ChangingEventArgs> Changing { add { } remove { } }
        public event EventHandler<ChangedEventArgs> Changed { add { } remove { } }

        public ValueTask ClearAsync(CancellationToken cancellationToken = default) { itens.Clear(); return ValueTask.CompletedTask; }
        public ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default) => ValueTask.FromResult(itens.ContainsKey(key));
        public ValueTask<string> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default) => ValueTask.FromResult(itens.GetValueOrDefault(key));
        public ValueTask<string> KeyAsync(int index, CancellationToken cancellationToken = default) => ValueTask.FromResult(itens.Keys.ElementAtOrDefault(index));
        public ValueTask<IEnumerable<string>> KeysAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult<IEnumerable<string>>([.. itens.Keys]);
        public ValueTask<int> LengthAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult(itens.Count);
        public ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default) { itens.Remove(key); return ValueTask.CompletedTask; }
        public ValueTask RemoveItemsAsync(IEnumerable<string> keys, CancellationToken cancellationToken = default) { foreach (var k in keys) itens.Remove(k); return ValueTask.CompletedTask; }
        public ValueTask SetItemAsStringAsync(string key, string data, CancellationToken cancellationToken = default) { itens[key] = data; return ValueTask.CompletedTask; }
        public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default) => SetItemAsStringAsync(key, JsonSerializer.Serialize(data), cancellationToken);

        public ValueTask<T> GetItemAsync<T>(string key, CancellationToken cancellationToken = default)
        {
            if (!itens.TryGetValue(key, out var valor))
                return ValueTask.FromResult(default(T));
            try
            {
                return ValueTask.FromResult(JsonSerializer.Deserialize<T>(valor));
            }
            catch (JsonException) when (typeof(T) == typeof(string))
            {
                // As the browser's store: a string saved raw is read back raw.
                return ValueTask.FromResult((T)(object)valor);
            }
        }
    }

    private sealed class Navegacao : NavigationManager
    {
        public Navegacao() => Initialize("http://localhost/", "http://localhost/");

        protected override void NavigateToCore(string uri, bool forceLoad) => Uri = ToAbsoluteUri(uri).ToString();
    }

    private sealed class Avisos : IToastNotification
    {
        public Task ShowSuccess(string message) => Task.CompletedTask;
        public Task ShowError(string message) => Task.CompletedTask;
        public Task ShowWarning(string message) => Task.CompletedTask;
        public Task ShowWarning(List<string> messages) => Task.CompletedTask;
        public Task ShowInfo(string message) => Task.CompletedTask;
        public Task ShowDownloadCompleted(string message) => Task.CompletedTask;
    }
}

/// <summary>
/// WebApplicationFactory takes the next host built in the process, so fixtures of all test classes
/// start one at a time (a generic class's static would be one per class).
/// </summary>
file static class Partida
{
    public static readonly SemaphoreSlim Trava = new(1, 1);
}
