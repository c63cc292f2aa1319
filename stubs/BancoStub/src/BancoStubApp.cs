// Stand-in that replaces the Sicoob Cobrança and Efí Pix APIs for this project. It serves only the
// calls that the server's SicoobApiService and EfiPixService make, plus one call of its own that marks
// a slip paid (what a payer does at the bank). State is kept in memory, and also in the JSON file
// that --estado names, when given. Listens on 127.0.0.1:5081 unless --urls says otherwise.
//   Sicoob (under /sicoob):
//     POST  /boletos                                             register a slip -> {"resultado":{...}}
//     GET   /boletos?numeroCliente=&nossoNumero=                 one slip -> {"resultado":{...}}
//     GET   /boletos/pagadores/{cpfCnpj}?numeroCliente=&dataInicio=&dataFim=   -> {"resultado":[...]}
//     PATCH /boletos/{nossoNumero}/prorrogacoes/data-vencimento  {numeroCliente, dataVencimento}
//     POST  /boletos/{nossoNumero}/baixar                        {numeroCliente}
//     POST  /boletos/{nossoNumero}/pagar?numeroCliente=&valor=   the stand-in's own pay call
//   Efí Pix (under /efi):
//     PUT    /v2/webhook/{chave}   {webhookUrl}
//     GET    /v2/webhook?inicio=&fim=
//     DELETE /v2/webhook/{chave}
namespace BancoStub;

public static class BancoStubApp
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // Only --urls moves it and only --estado keeps its state in a file: an appsettings.json
        // found beside it (e.g. the server's, in a test project's output) is not its own.
        var opcoes = new ConfigurationBuilder().AddCommandLine(args).Build();
        builder.WebHost.UseUrls(opcoes["urls"] ?? "http://127.0.0.1:5081");
        builder.Services.AddSingleton(Estado.Abrir(opcoes["estado"]));
        builder.Services.AddSingleton<Cobranca>();
        builder.Services.AddSingleton<WebhooksPix>();

        var app = builder.Build();

        // Sicoob answers errors as {"mensagens":[{"mensagem","codigo"}]}, Efí as {"nome","mensagem"}.
        app.Use(async (context, next) =>
        {
            try
            {
                await next(context);
            }
            catch (BoletoException e)
            {
                context.Response.StatusCode = e.Status;
                if (context.Request.Path.StartsWithSegments("/efi"))
                    await context.Response.WriteAsJsonAsync(new { nome = e.Status == 404 ? "webhook_nao_encontrado" : "requisicao_invalida", mensagem = e.Message });
                else
                    await context.Response.WriteAsJsonAsync(new { mensagens = new[] { new { mensagem = e.Message, codigo = e.Status.ToString() } } });
            }
        });

        var sicoob = app.MapGroup("/sicoob");

        sicoob.MapPost("/boletos", (Boleto boleto, Cobranca cobranca)
            => Results.Json(new { resultado = cobranca.Incluir(boleto) }, statusCode: 201));

        sicoob.MapGet("/boletos", (int? numeroCliente, int nossoNumero, Cobranca cobranca)
            => Results.Ok(new { resultado = cobranca.Consultar(numeroCliente, nossoNumero) }));

        sicoob.MapGet("/boletos/pagadores/{numeroCpfCnpj}", (string numeroCpfCnpj, int? numeroCliente, DateOnly? dataInicio, DateOnly? dataFim, Cobranca cobranca)
            => Results.Ok(new { resultado = cobranca.PorPagador(numeroCpfCnpj, numeroCliente, dataInicio, dataFim) }));

        sicoob.MapPatch("/boletos/{nossoNumero}/prorrogacoes/data-vencimento", (int nossoNumero, Alteracao alteracao, Cobranca cobranca) =>
        {
            cobranca.AlterarVencimento(alteracao.NumeroCliente, nossoNumero, alteracao.DataVencimento);
            return Results.NoContent();
        });

        sicoob.MapPost("/boletos/{nossoNumero}/baixar", (int nossoNumero, Alteracao alteracao, Cobranca cobranca) =>
        {
            cobranca.Baixar(alteracao.NumeroCliente, nossoNumero);
            return Results.NoContent();
        });

        sicoob.MapPost("/boletos/{nossoNumero}/pagar", (int nossoNumero, int? numeroCliente, decimal? valor, Cobranca cobranca)
            => Results.Ok(new { resultado = cobranca.Pagar(numeroCliente, nossoNumero, valor) }));

        var efi = app.MapGroup("/efi/v2");

        efi.MapPut("/webhook/{chave?}", (string chave, WebhookBody body, WebhooksPix pix)
            => Results.Ok(new { webhookUrl = pix.Configurar(chave, body.WebhookUrl).WebhookUrl }));

        efi.MapGet("/webhook", (DateTimeOffset? inicio, DateTimeOffset? fim, WebhooksPix pix) =>
        {
            var lista = pix.Listar(inicio, fim);
            return Results.Ok(new
            {
                parametros = new
                {
                    inicio,
                    fim,
                    paginacao = new { paginaAtual = 0, itensPorPagina = lista.Count, quantidadeDePaginas = 1, quantidadeTotalDeItens = lista.Count }
                },
                webhooks = lista
            });
        });

        efi.MapDelete("/webhook/{chave?}", (string chave, WebhooksPix pix) =>
        {
            pix.Remover(chave);
            return Results.NoContent();
        });

        return app;
    }

    public record Alteracao(int? NumeroCliente, int? CodigoModalidade, DateOnly? DataVencimento);

    public record WebhookBody(string WebhookUrl);
}
