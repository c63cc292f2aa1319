/*
 * Extension methods on the server's IServiceProvider that build and read the test data. Each call
 * opens a DI scope and context of its own, so it sees what earlier calls committed. A static
 * counter shared by all test classes in the process makes names, e-mails, CPFs and installation
 * numbers unique. NovoContrato builds on NovoCliente, and NovoTitulo and TitulosDo take the
 * contract it returns.
 */
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Server.Context;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace ElleTra.Tests.Server;

/// <summary>The data the Mediador tests make, written and read through the server's own context.</summary>
internal static class MediadorDados
{
    /// <summary>
    /// Starts at 0, so the first Proximo returns 1.
    /// </summary>
    private static int sequencia;

    /// <summary>
    /// Interlocked keeps the numbers unique when test classes run in parallel.
    /// </summary>
    public static int Proximo() => Interlocked.Increment(ref sequencia);

    /// <summary>A valid CPF, a different one on each call.</summary>
    public static string Cpf()
    {
        // Nine base digits; for example, n = 1 gives "123456001".
        var d = (123456000 + Proximo()).ToString();
        // For "123456001" the weights 10 down to 2 sum to 142, and 142 % 11 = 10 gives the digit
        // 1. The second digit is then taken over ten digits.
        d += Digito(d, 10);
        // For "1234560011" the weights 11 down to 2 sum to 166, and 166 % 11 = 1 gives 0, so the
        // CPF is "12345600110".
        return d + Digito(d, 11);
    }

    private static int Digito(string d, int peso)
    {
        // Each digit is weighted from peso downwards by position, as in the CPF check-digit rule.
        var resto = d.Select((c, i) => (c - '0') * (peso - i)).Sum() % 11;
        // A remainder of 0 or 1 gives the digit 0; any other remainder r gives 11 − r.
        return resto < 2 ? 0 : 11 - resto;
    }

    /// <summary>
    /// The action is awaited before the scope and its context are disposed. Queries must therefore
    /// be materialised inside it, and the entities returned are no longer tracked.
    /// </summary>
    public static async Task<T> NoContexto<T>(this IServiceProvider servicos, Func<ElleTraContext, Task<T>> acao)
    {
        using var escopo = servicos.CreateScope();
        return await acao(escopo.ServiceProvider.GetRequiredService<ElleTraContext>());
    }

    /// <summary>
    /// Publishing in a fresh scope lets the handlers resolve scoped services such as the context.
    /// </summary>
    public static async Task Publicar(this IServiceProvider servicos, INotification evento)
    {
        using var escopo = servicos.CreateScope();
        await escopo.ServiceProvider.GetRequiredService<IPublisher>().Publish(evento);
    }

    /// <summary>
    /// EF's Add also inserts the new related entities of the graph, which NovoContrato relies on.
    /// The instance comes back with its generated key filled in.
    /// </summary>
    public static Task<T> Adicionar<T>(this IServiceProvider servicos, T entidade) where T : class =>
        servicos.NoContexto(async db =>
        {
            db.Add(entidade);
            await db.SaveChangesAsync();
            return entidade;
        });

    /// <summary>A client with all that a slip needs: CPF, address and the first seeded município.</summary>
    public static async Task<Cliente> NovoCliente(this IServiceProvider servicos)
    {
        // n makes the name and e-mail of this client unique.
        var n = Proximo();
        // Relies on the server having seeded at least one município.
        var municipioId = await servicos.NoContexto(db => db.Municipios.Select(x => x.Id).FirstAsync());
        return await servicos.Adicionar(new Cliente
        {
            Nome = $"Cliente {n}",
            CpfCnpj = Cpf(),
            Email = $"cliente{n}@teste.local",
            EndLogradouro = "Rua das Flores",
            EndNumero = "10",
            EndBairro = "Centro",
            EndCep = "30110000",
            MunicipioId = municipioId,
            CriadoEm = DateTime.Now
        });
    }

    /// <summary>An active contract of a new client's consumer installation, billed by a Sicoob wallet.</summary>
    public static async Task<Contrato> NovoContrato(this IServiceProvider servicos)
    {
        // The contract gets its own new client, and the first seeded user as its creator.
        var cliente = await servicos.NovoCliente();
        var usuarioId = await servicos.NoContexto(db => db.Usuarios.Select(x => x.Id).FirstAsync());
        return await servicos.Adicionar(new Contrato
        {
            ClienteId = cliente.Id,
            Instalacao = new Instalacao
            {
                NumeroInstalacao = $"30{Proximo():D8}",
                ClienteId = cliente.Id,
                TipoInstalacao = new TipoInstalacao { Descricao = "Residencial" },
                Consumidora = true
            },
            CarteiraCobranca = new CarteiraCobranca { Nome = "Sicoob", TipoCobranca = TipoCobranca.SicoobApiBoleto, NumeroClienteSicoob = 4321 },
            Consorcio = new Consorcio { Nome = "Consórcio" },
            Status = EstadoContrato.Ativo,
            DataInicio = DateOnly.FromDateTime(DateTime.Today),
            ValorKwh = 0.80m,
            Desconto = 10,
            CriadoPorUsuarioId = usuarioId
        });
    }

    /// <summary>A slip of the contract, due in ten days, in the given state.</summary>
    public static Task<Titulo> NovoTitulo(this IServiceProvider servicos, Contrato contrato, EstadoTitulo estado, decimal valor = 100m) =>
        servicos.Adicionar(new Titulo
        {
            ContratoId = contrato.Id,
            ClienteId = contrato.ClienteId,
            CarteiraCobrancaId = contrato.CarteiraCobrancaId,
            Estado = estado,
            ValorTitulo = valor,
            DataVencimento = DateOnly.FromDateTime(DateTime.Today.AddDays(10)),
            EspecieTitulo = "02"
        });

    /// <summary>
    /// Ordered by Id, so index 0 is the slip created first.
    /// </summary>
    public static Task<List<Titulo>> TitulosDo(this IServiceProvider servicos, Contrato contrato) =>
        servicos.NoContexto(db => db.Titulos.AsNoTracking().Where(x => x.ContratoId == contrato.Id).OrderBy(x => x.Id).ToListAsync());
}
