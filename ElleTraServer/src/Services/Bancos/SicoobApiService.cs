/*
 * Builds invoices (Titulo) from contract data and drives the Sicoob boleto lifecycle: register,
 * write off, change due date, look up one slip and list a payer's slips. GerarBoletoFatura only
 * reads the database; the other methods call the bank through Enviar. Enviar returns either the
 * parsed JSON object or error messages, and the shared Response wrapper carries one of them back.
 * Write-off, due-date change and single look-up first read the wallet's Sicoob client number, so
 * they need the wallet id.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using AutoMapper;
using ElleTra.Application.Extentions;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Server.Services.Bancos;

/// <summary>
/// Client of the Sicoob Cobrança REST API (base URL in the setting Bancos:SicoobUrl).
/// </summary>
public class SicoobApiService(HttpClient http, IElleTraContext repo, IMapper mapper) : IBancoApiService
{
    /// <summary>
    /// Sent as codigoModalidade by write-off, due-date change and both look-ups.
    /// </summary>
    private const int CodigoModalidade = 1;

    /// <summary>
    /// Builds the invoice of one prospect item from the installation's active contract; the bank is
    /// reached later, by IncluirBoleto.
    /// </summary>
    public async Task<IResponse<Titulo>> GerarBoletoFatura(ItemPropectoCobrancaDto item, int mesRef, int anoRef, DateOnly? vencimento)
    {
        // Takes an active contract whose installation number matches. Client, city, state and
        // wallet are loaded eagerly because the Titulo copies fields from each.
        var contrato = await repo.Contratos
            .Include(x => x.Cliente).ThenInclude(x => x.Municipio).ThenInclude(x => x.Uf)
            .Include(x => x.CarteiraCobranca)
            .FirstOrDefaultAsync(x => x.Status == EstadoContrato.Ativo && x.Instalacao.NumeroInstalacao == item.NumeroInstalacao);

        // Fails before building anything, and without calling the bank.
        if (contrato == null)
            return await Response<Titulo>.FailAsync($"Instalação {item.NumeroInstalacao} sem contrato ativo.");

        var cliente = contrato.Cliente;
        var carteira = contrato.CarteiraCobranca;

        // EmitirFaturaInstalacaoDialog sends neither price nor discount: the contract's hold.
        decimal valorUnitario = item.ValorUnitario != 0 ? item.ValorUnitario : contrato.ValorKwh;
        // Zero counts as not sent, so an item cannot force a zero price or discount over the
        // contract's.
        decimal desconto = item.Desconto != 0 ? item.Desconto : contrato.Desconto;

        // As the billing dialogs show it: injected kWh times price, less the discount percent.
        decimal valorSemDesconto = item.Injetado * valorUnitario;
        // Discount is a percent: 1000 kWh injected at 0.80 with 15 gives valorSemDesconto 800,
        // valorDesconto 0.15 × 800 = 120 and ValorTitulo 680.
        decimal valorDesconto = desconto / 100 * valorSemDesconto;

        // Amounts are rounded to cents, half away from zero (12.345 → 12.35), only when stored.
        // ValorTitulo rounds the unrounded difference, so it can be a cent off the two stored
        // amounts subtracted.
        var titulo = new Titulo
        {
            CarteiraCobrancaId = contrato.CarteiraCobrancaId,
            ContratoId = contrato.Id,
            ClienteId = contrato.ClienteId,
            Estado = EstadoTitulo.Criado,
            MesReferencia = $"{mesRef.IntMonthToShortName()}/{anoRef}",
            DataEmissao = DateOnly.FromDateTime(DateTime.Today),
            DataVencimento = vencimento,
            Consumo = item.Consumo,
            Compensado = item.Injetado,
            ValorSemDesconto = Math.Round(valorSemDesconto, 2, MidpointRounding.AwayFromZero),
            Desconto = desconto,
            ValorDesconto = Math.Round(valorDesconto, 2, MidpointRounding.AwayFromZero),
            ValorTitulo = Math.Round(valorSemDesconto - valorDesconto, 2, MidpointRounding.AwayFromZero),
            NomePagador = cliente.Nome,
            NumInscricaoPagador = cliente.CpfCnpj,
            EnderecoCompleto = $"{cliente.EndLogradouro}, {cliente.EndNumero} {cliente.EndComplemento}",
            Bairro = cliente.EndBairro,
            Cidade = cliente.Municipio?.Nome,
            Uf = cliente.Municipio?.Uf?.Sigla,
            Cep = cliente.EndCep,
            EspecieTitulo = carteira.EspecieTitulo,
            InstrucaoBoleto1 = carteira.InstrucoesBoleto1,
            InstrucaoBoleto2 = carteira.InstrucoesBoleto2,
            InstrucaoBoleto3 = carteira.InstrucoesBoleto3,
            InstrucaoBoleto4 = carteira.InstrucoesBoleto4,
            InstrucaoBoleto5 = carteira.InstrucoesBoleto5,
            Sandbox = carteira.SicoobSandbox
        };

        // The Titulo is neither added to the context nor saved here; its state stays Criado.
        return await Response<Titulo>.SuccessAsync(titulo);
    }

    public async Task<IResponse<BoletoSicoobDto>> IncluirBoleto(BoletoSicoobDto boleto, int carteiraCobrancaId)
    {
        // Posts the DTO as JSON as given and reads the reply's "resultado" object back as the
        // registered slip.
        var (json, erros) = await Enviar(HttpMethod.Post, "boletos", boleto);
        if (erros != null)
            return await Response<BoletoSicoobDto>.FailAsync(erros);

        return await Response<BoletoSicoobDto>.SuccessAsync(json["resultado"].Deserialize<BoletoSicoobDto>(JsonSerializerOptions.Web));
    }

    public async Task<IResponse> BaixarBoleto(int? nossoNumero, int carteiraCobrancaId)
    {
        // The client number comes from the wallet's row; a missing wallet or number gives null in
        // the body.
        var (_, erros) = await Enviar(HttpMethod.Post, $"boletos/{nossoNumero}/baixar",
            new { numeroCliente = await NumeroCliente(carteiraCobrancaId), codigoModalidade = CodigoModalidade });

        return erros != null ? await Response.FailAsync(erros) : await Response.SuccessAsync();
    }

    public async Task<IResponse> AlterarVencimentoBoleto(Titulo titulo, DateOnly novoVencimento, int carteiraCobrancaId)
    {
        // Checked before any database or network call, since the bank's number forms the path.
        if (!titulo.NossoNumero.HasValue)
            return await Response.FailAsync("Título sem nosso número: não foi registrado no banco.");

        // System.Text.Json writes the DateOnly as yyyy-MM-dd.
        var (_, erros) = await Enviar(HttpMethod.Patch, $"boletos/{titulo.NossoNumero}/prorrogacoes/data-vencimento",
            new { numeroCliente = await NumeroCliente(carteiraCobrancaId), codigoModalidade = CodigoModalidade, dataVencimento = novoVencimento });

        return erros != null ? await Response.FailAsync(erros) : await Response.SuccessAsync();
    }

    /// <summary>
    /// Data holds the slip; Messages[0] holds the bank's JSON {"resultado":{...}} as it came, which
    /// is what ConsultarBoletoSicoobQuery reads.
    /// </summary>
    public async Task<IResponse<BoletoSicoobDto>> ConsultarBoleto(int nossoNumero, int carteiraCobrancaId)
    {
        // Plain numbers go straight into the query string and need no escaping.
        var (json, erros) = await Enviar(HttpMethod.Get,
            $"boletos?numeroCliente={await NumeroCliente(carteiraCobrancaId)}&codigoModalidade={CodigoModalidade}&nossoNumero={nossoNumero}");
        if (erros != null)
            return await Response<BoletoSicoobDto>.FailAsync(erros);

        return await Response<BoletoSicoobDto>.SuccessAsync(json["resultado"].Deserialize<BoletoSicoobDto>(JsonSerializerOptions.Web), json.ToJsonString());
    }

    public async Task<IResponse<List<TituloDto>>> ConsultarBoletosPagador(string cpfCnpj, DateOnly? inicio, DateOnly? fim)
    {
        // Each date filter is appended only when given, formatted yyyy-MM-dd; the leading '&'
        // works because codigoModalidade always opens the query.
        var filtros = (inicio.HasValue ? $"&dataInicio={inicio:yyyy-MM-dd}" : "") + (fim.HasValue ? $"&dataFim={fim:yyyy-MM-dd}" : "");
        // The CPF/CNPJ is escaped as one path segment, so a '/' in a formatted CNPJ stays inside
        // it.
        var (json, erros) = await Enviar(HttpMethod.Get, $"boletos/pagadores/{Uri.EscapeDataString(cpfCnpj ?? "")}?codigoModalidade={CodigoModalidade}{filtros}");
        if (erros != null)
            return await Response<List<TituloDto>>.FailAsync(erros);

        var boletos = json["resultado"].Deserialize<List<BoletoSicoobDto>>(JsonSerializerOptions.Web);
        // The payer's name and document sit in each slip's nested Pagador. The loop copies them by
        // index, relying on the mapped list keeping the source order and count.
        var titulos = mapper.Map<List<TituloDto>>(boletos);
        for (int i = 0; i < boletos.Count; i++)
        {
            titulos[i].NomePagador = boletos[i].Pagador?.Nome;
            titulos[i].NumInscricaoPagador = boletos[i].Pagador?.NumeroCpfCnpj;
        }

        return await Response<List<TituloDto>>.SuccessAsync(titulos);
    }

    /// <summary>
    /// Untracked single-column read; null when the wallet doesn't exist or has no Sicoob number.
    /// </summary>
    private Task<int?> NumeroCliente(int carteiraCobrancaId)
        => repo.CarteirasCobranca.AsNoTracking().Where(x => x.Id == carteiraCobrancaId).Select(x => x.NumeroClienteSicoob).FirstOrDefaultAsync();

    /// <summary>
    /// Sends one call; on failure gives the bank's messages ({"mensagens":[{"mensagem"}]}) instead.
    /// </summary>
    private async Task<(JsonObject Json, List<string> Erros)> Enviar(HttpMethod metodo, string uri, object corpo = null)
    {
        try
        {
            using var requisicao = new HttpRequestMessage(metodo, uri) { Content = corpo == null ? null : JsonContent.Create(corpo) };
            using var resposta = await http.SendAsync(requisicao);
            var texto = await resposta.Content.ReadAsStringAsync();
            var json = string.IsNullOrWhiteSpace(texto) ? null : JsonNode.Parse(texto) as JsonObject;

            if (resposta.IsSuccessStatusCode)
                return (json, null);

            // Keeps every non-null "mensagem" of the "mensagens" array. With no array, or none
            // with text, the status line stands in, e.g. "Sicoob respondeu 400 Bad Request".
            var mensagens = json?["mensagens"]?.AsArray().Select(m => (string)m?["mensagem"]).Where(m => m != null).ToList();
            return (null, mensagens?.Count > 0 ? mensagens : [$"Sicoob respondeu {(int)resposta.StatusCode} {resposta.ReasonPhrase}"]);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            // Only transport, timeout and parse failures become a message; other exceptions reach
            // the caller.
            return (null, [$"Falha na comunicação com o Sicoob: {e.Message}"]);
        }
    }
}
