// Part of the stand-in that replaces the Sicoob Cobrança and Efí Pix APIs for this project:
// the slips, the nosso número sequence and the Pix webhooks it keeps, in memory, and also in the
// JSON file that --estado names, when given: read on start, rewritten after each change.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BancoStub;

public class Pagador
{
    public string NumeroCpfCnpj { get; set; }
    public string Nome { get; set; }
    public string Endereco { get; set; }
    public string Bairro { get; set; }
    public string Cidade { get; set; }
    public string Cep { get; set; }
    public string Uf { get; set; }
    public string Email { get; set; }
}

public record Historico(DateOnly DataHistorico, int TipoHistorico, string DescricaoHistorico);

/// <summary>A slip as the Sicoob Cobrança API writes and reads it (camelCase JSON).</summary>
public class Boleto
{
    public int? NumeroCliente { get; set; }
    public int CodigoModalidade { get; set; } = 1;
    public int? NossoNumero { get; set; }
    public string SeuNumero { get; set; }
    public string CodigoEspecieDocumento { get; set; }
    public DateOnly? DataEmissao { get; set; }
    public DateOnly? DataVencimento { get; set; }
    public decimal? Valor { get; set; }
    public string NumeroContaCorrente { get; set; }
    public string IdentificacaoBoletoEmpresa { get; set; }
    public Pagador Pagador { get; set; }
    public List<string> MensagensInstrucao { get; set; }
    public string SituacaoBoleto { get; set; }
    public string CodigoBarras { get; set; }
    public string LinhaDigitavel { get; set; }
    public decimal? ValorPago { get; set; }
    public DateOnly? DataLiquidacao { get; set; }
    public List<Historico> ListaHistorico { get; set; } = new();
}

public class BoletoException(int status, string mensagem) : Exception(mensagem)
{
    public int Status { get; } = status;
}

/// <summary>All the stand-in keeps, under one lock, written to one file.</summary>
public class Estado
{
    public int UltimoNossoNumero { get; set; }
    public List<Boleto> Boletos { get; set; } = [];
    public Dictionary<string, Webhook> Webhooks { get; set; } = [];

    [JsonIgnore] public object Trava { get; } = new();
    private string arquivo;

    /// <summary>The state kept in <paramref name="arquivo"/>, or an empty one kept in memory only when it is null.</summary>
    public static Estado Abrir(string arquivo)
    {
        var estado = arquivo != null && File.Exists(arquivo)
            ? JsonSerializer.Deserialize<Estado>(File.ReadAllText(arquivo))
            : new Estado();
        estado.arquivo = arquivo;
        return estado;
    }

    /// <summary>Called under <see cref="Trava"/> after each change.</summary>
    public void Gravar()
    {
        if (arquivo != null)
            File.WriteAllText(arquivo, JsonSerializer.Serialize(this));
    }
}

/// <summary>The slips of every wallet (Sicoob client number), numbered in one nosso número sequence across all wallets.</summary>
public class Cobranca
{
    public const string Banco = "756";
    /// <summary>Cooperative code of every client of this stand-in.</summary>
    public const string Cooperativa = "0001";
    public const string EmAberto = "Em Aberto", Baixado = "Baixado", Liquidado = "Liquidado";

    private readonly Estado estado;
    private List<Boleto> boletos => estado.Boletos;
    private object trava => estado.Trava;

    public Cobranca(Estado estado) => this.estado = estado;

    private static DateOnly Hoje => DateOnly.FromDateTime(DateTime.Today);

    public Boleto Incluir(Boleto b)
    {
        b.Pagador ??= new Pagador();
        b.Pagador.NumeroCpfCnpj = new string((b.Pagador.NumeroCpfCnpj ?? "").Where(char.IsDigit).ToArray());
        if (!Febraban.CpfCnpjValido(b.Pagador.NumeroCpfCnpj))
            throw new BoletoException(400, "CPF/CNPJ do pagador inválido.");
        if (!(b.Valor > 0))
            throw new BoletoException(400, "O valor do boleto deve ser maior que zero.");
        if (b.DataVencimento == null || b.DataVencimento < Hoje)
            throw new BoletoException(400, "A data de vencimento não pode ser anterior à data atual.");

        lock (trava)
        {
            int cliente = b.NumeroCliente ?? 0;
            int nossoNumero = ++estado.UltimoNossoNumero;

            b.NumeroCliente = cliente;
            b.NossoNumero = nossoNumero;
            b.DataEmissao ??= Hoje;
            b.SituacaoBoleto = EmAberto;
            b.ValorPago = null;
            b.DataLiquidacao = null;
            b.ListaHistorico = [new Historico(Hoje, 1, "Entrada do título")];
            Codificar(b);
            boletos.Add(b);
            estado.Gravar();
            return b;
        }
    }

    public Boleto Consultar(int? cliente, int nossoNumero)
    {
        lock (trava)
        {
            return Achar(cliente, nossoNumero);
        }
    }

    public List<Boleto> PorPagador(string cpfCnpj, int? cliente, DateOnly? inicio, DateOnly? fim)
    {
        string doc = new string((cpfCnpj ?? "").Where(char.IsDigit).ToArray());
        lock (trava)
        {
            return boletos
                .Where(b => b.Pagador.NumeroCpfCnpj == doc
                            && (cliente == null || b.NumeroCliente == cliente)
                            && (inicio == null || b.DataVencimento >= inicio)
                            && (fim == null || b.DataVencimento <= fim))
                .OrderBy(b => b.NumeroCliente).ThenBy(b => b.NossoNumero)
                .ToList();
        }
    }

    public void AlterarVencimento(int? cliente, int nossoNumero, DateOnly? vencimento)
    {
        lock (trava)
        {
            var b = EmAbertoOuErro(cliente, nossoNumero);
            if (vencimento == null || vencimento < Hoje)
                throw new BoletoException(400, "A nova data de vencimento não pode ser anterior à data atual.");
            b.DataVencimento = vencimento;
            Codificar(b);
            b.ListaHistorico.Add(new Historico(Hoje, 2, $"Prorrogação de vencimento para {vencimento:dd/MM/yyyy}"));
            estado.Gravar();
        }
    }

    public void Baixar(int? cliente, int nossoNumero)
    {
        lock (trava)
        {
            var b = EmAbertoOuErro(cliente, nossoNumero);
            b.SituacaoBoleto = Baixado;
            b.ListaHistorico.Add(new Historico(Hoje, 3, "Baixa solicitada pelo beneficiário"));
            estado.Gravar();
        }
    }

    /// <summary>What a payer does at the bank: pays the slip (the full amount unless another is given).</summary>
    public Boleto Pagar(int? cliente, int nossoNumero, decimal? valor)
    {
        lock (trava)
        {
            var b = EmAbertoOuErro(cliente, nossoNumero);
            b.SituacaoBoleto = Liquidado;
            b.ValorPago = valor ?? b.Valor;
            b.DataLiquidacao = Hoje;
            b.ListaHistorico.Add(new Historico(Hoje, 4, $"Liquidação do título, valor pago {b.ValorPago:0.00}"));
            estado.Gravar();
            return b;
        }
    }

    private Boleto EmAbertoOuErro(int? cliente, int nossoNumero)
    {
        var b = Achar(cliente, nossoNumero);
        if (b.SituacaoBoleto != EmAberto)
            throw new BoletoException(400, $"O boleto não está em aberto. Situação atual: {b.SituacaoBoleto}.");
        return b;
    }

    private Boleto Achar(int? cliente, int nossoNumero)
        => boletos.FirstOrDefault(b => b.NumeroCliente == (cliente ?? 0) && b.NossoNumero == nossoNumero)
            ?? throw new BoletoException(404, "Boleto não encontrado.");

    private static void Codificar(Boleto b)
    {
        b.CodigoBarras = Febraban.CodigoBarras(Banco, b.DataVencimento.Value, b.Valor.Value,
            Febraban.CampoLivreSicoob(Cooperativa, b.NumeroCliente.Value, b.NossoNumero.Value));
        b.LinhaDigitavel = Febraban.LinhaDigitavel(b.CodigoBarras);
    }
}

public record Webhook(string WebhookUrl, string Chave, DateTimeOffset Criacao);

/// <summary>The Efí Pix webhook registry: one webhook URL per Pix key.</summary>
public class WebhooksPix
{
    private readonly Estado estado;
    private Dictionary<string, Webhook> webhooks => estado.Webhooks;
    private object trava => estado.Trava;

    public WebhooksPix(Estado estado) => this.estado = estado;

    public Webhook Configurar(string chave, string webhookUrl)
    {
        if (string.IsNullOrWhiteSpace(chave))
            throw new BoletoException(400, "A chave Pix é obrigatória.");
        if (!Uri.TryCreate(webhookUrl, UriKind.Absolute, out var uri) || (uri.Scheme != "https" && uri.Scheme != "http"))
            throw new BoletoException(400, "A URL do webhook é inválida.");
        lock (trava)
        {
            var webhook = webhooks[chave] = new Webhook(webhookUrl, chave, DateTimeOffset.UtcNow);
            estado.Gravar();
            return webhook;
        }
    }

    public List<Webhook> Listar(DateTimeOffset? inicio, DateTimeOffset? fim)
    {
        lock (trava)
        {
            return webhooks.Values
                .Where(w => (inicio == null || w.Criacao >= inicio) && (fim == null || w.Criacao <= fim))
                .OrderBy(w => w.Criacao)
                .ToList();
        }
    }

    public void Remover(string chave)
    {
        lock (trava)
        {
            if (chave == null || !webhooks.Remove(chave))
                throw new BoletoException(404, "Não existe webhook associado a esta chave.");
            estado.Gravar();
        }
    }
}
