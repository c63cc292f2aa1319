/*
 * Renders two PDF reports with PDFsharp: a cash-desk closing receipt and a receipts list filtered
 * by the request. The receipt is built from the account and its latest outgoing movement. Both go
 * through the private Pdf writer, which keeps a vertical cursor and starts a new A4 page when the
 * cursor passes the bottom margin. Salvar returns the finished file as bytes. The static
 * constructor installs the DejaVu font resolver, because the writer asks for the DejaVu Sans
 * family.
 */
using System.Globalization;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Common;
using ElleTra.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace ElleTra.Server.Services;

/// <summary>
/// The PDF reports: the cash-desk closing receipt and the receipts report, plain text pages drawn
/// with PDFsharp.
/// </summary>
public class ServicoRelatorio(IElleTraContext repo, ICurrentUserService currentUserService) : IServicoRelatorio
{
    /// <summary>
    /// Brazilian formatting for dates and money, e.g. 1234.5 shows as R$ 1.234,50.
    /// </summary>
    private static readonly CultureInfo ptBR = new("pt-BR");

    static ServicoRelatorio()
    {
        // ??= keeps a resolver already set elsewhere; a static constructor runs once per process.
        GlobalFontSettings.FontResolver ??= new DejaVuFontResolver();
    }

    public async Task<byte[]> GerarReciboFechamentoCaixa(Conta caixa, object opcoes)
    {
        // The closing handler has moved the balance but not saved yet, so its movement is still
        // in the context's local view; a receipt made later finds it in the database.
        var movimentacao = repo.Movimentacoes.Local
            .Where(x => x.ContaOrigemId == caixa.Id)
            .OrderByDescending(x => x.DataHora)
            .FirstOrDefault()
            ?? await repo.Movimentacoes.AsNoTracking()
                .Where(x => x.ContaOrigemId == caixa.Id)
                .OrderByDescending(x => x.DataHora)
                .FirstOrDefaultAsync();
        // With no movement found, 0 is used, so the "before" balance equals the current one.
        var valorMovimentado = movimentacao?.Valor ?? 0;
        // The user is the movement's author if there is one, otherwise the current user. An id
        // with no row, such as 0, gives null and a blank line.
        var usuario = await repo.Usuarios.FindAsync(movimentacao?.UsuarioId ?? await currentUserService.GetUserIdAsync());

        var pdf = new Pdf("Recibo de fechamento de caixa");
        pdf.Linha("Caixa", caixa.Descricao);
        pdf.Linha("Última abertura", caixa.UltimaAbertura?.ToString("dd/MM/yyyy HH:mm", ptBR));
        pdf.Linha("Último fechamento", caixa.UltimoFechamento?.ToString("dd/MM/yyyy HH:mm", ptBR));
        // The pre-closing balance is rebuilt by adding back what was moved out: Saldo 150 after
        // moving 850 shows 1000.
        pdf.Linha("Saldo antes do fechamento", Moeda(caixa.Saldo + valorMovimentado));
        pdf.Linha("Troco fixo", Moeda(caixa.TrocoFixo));
        pdf.Linha("Valor transferido", Moeda(valorMovimentado));
        pdf.Linha("Saldo após o fechamento", Moeda(caixa.Saldo));
        pdf.Linha("Usuário", usuario?.Nome);
        pdf.Linha("Emitido em", DateTime.Now.ToString("dd/MM/yyyy HH:mm", ptBR));
        return pdf.Salvar();
    }

    public async Task<byte[]> GerarRelatorioRecebimentos(RelatorioRecebimentosRequest request)
    {
        var query = repo.Recebimentos.AsNoTracking()
            .Include(x => x.Cliente)
            .Include(x => x.CaixaDestino)
            .Where(x => !x.Excluido);

        if (request.data1.HasValue)
        {
            // With only data1, the range runs from data1 to data1; a data2 without data1 filters
            // nothing.
            var data2 = request.data2 ?? request.data1;
            query = query.Where(x => x.DataPagamento >= request.data1 && x.DataPagamento <= data2);
        }
        if (request.origens?.Any() == true)
        {
            // Each filter list is materialized so EF Core can translate Contains into an SQL IN.
            var origens = request.origens.ToList();
            query = query.Where(x => origens.Contains(x.Origem));
        }
        if (request.caixasSelecionados?.Any() == true)
        {
            // Desks are reduced to ids and cast to int? to match the nullable CaixaDestinoId.
            var caixas = request.caixasSelecionados.Select(x => (int?)x.Id).ToList();
            query = query.Where(x => caixas.Contains(x.CaixaDestinoId));
        }
        if (request.situacoes?.Any() == true)
        {
            var situacoes = request.situacoes.ToList();
            query = query.Where(x => situacoes.Contains(x.Situacao));
        }
        if (request.modosPagamentos?.Any() == true)
        {
            var modos = request.modosPagamentos.ToList();
            query = query.Where(x => modos.Contains(x.ModoPagamento));
        }

        // Id breaks ties between payments on the same date, giving a stable order.
        var recebimentos = await query.OrderBy(x => x.DataPagamento).ThenBy(x => x.Id).ToListAsync();

        var periodo = request.data1.HasValue
            ? $"{request.data1:dd/MM/yyyy} a {request.data2 ?? request.data1:dd/MM/yyyy}"
            : "Todas as datas";

        var pdf = new Pdf("Relatório de recebimentos");
        pdf.Linha("Período", periodo);
        pdf.Linha("Emitido em", DateTime.Now.ToString("dd/MM/yyyy HH:mm", ptBR));
        pdf.Espaco();

        // Column x offsets in points from the left margin. Each cell's width runs to the next
        // offset less 4, and the last runs to 515, the A4 width of 595 less two 40 pt margins.
        double[] colunas = [0, 62, 212, 302, 372, 432];
        pdf.Tabela(colunas, true, "Data", "Cliente", "Origem", "Modo", "Situação", "Valor");
        foreach (var r in recebimentos)
        {
            // Receipts without a client show their Descricao instead.
            pdf.Tabela(colunas, false,
                r.DataPagamento?.ToString("dd/MM/yyyy"),
                r.Cliente?.Nome ?? r.Descricao,
                r.Origem.ToStringF(),
                r.ModoPagamento.ToStringF(),
                r.Situacao.ToStringF(),
                Moeda(r.Valor));
        }
        pdf.Espaco();
        pdf.Linha("Quantidade", recebimentos.Count.ToString());
        // Count and total cover exactly the filtered rows listed above.
        pdf.Linha("Total", Moeda(recebimentos.Sum(x => x.Valor)));
        return pdf.Salvar();
    }

    private static string Moeda(decimal valor) => valor.ToString("C", ptBR);

    /// <summary>Writes lines of text top-down on A4 pages, adding a page when one is full.</summary>
    private sealed class Pdf
    {
        /// <summary>
        /// Points, used at the top, left and bottom edges.
        /// </summary>
        private const double Margem = 40;
        private readonly PdfDocument documento = new();
        private readonly XFont fonte = new("DejaVu Sans", 10);
        private readonly XFont negrito = new("DejaVu Sans", 10, XFontStyleEx.Bold);
        /// <summary>
        /// gfx draws on the newest page only; y is the baseline of the next line, in points from
        /// the top.
        /// </summary>
        private XGraphics gfx;
        private double y;

        public Pdf(string titulo)
        {
            documento.Info.Title = titulo;
            NovaPagina();
            // The title is drawn at 16 pt on the first page, and the cursor then drops 30 pt.
            gfx.DrawString(titulo, new XFont("DejaVu Sans", 16, XFontStyleEx.Bold), XBrushes.Black, Margem, y);
            y += 30;
        }

        /// <summary>
        /// Bold label at the margin, value 170 pt to its right; each line takes 16 pt.
        /// </summary>
        public void Linha(string rotulo, string valor)
        {
            Quebra();
            gfx.DrawString(rotulo + ":", negrito, XBrushes.Black, Margem, y);
            gfx.DrawString(valor ?? "", fonte, XBrushes.Black, Margem + 170, y);
            y += 16;
        }

        public void Tabela(double[] colunas, bool cabecalho, params string[] valores)
        {
            Quebra();
            for (var i = 0; i < valores.Length; i++)
            {
                // Column 1, for example, gets 212 − 62 − 4 = 146 pt.
                var largura = (i + 1 < colunas.Length ? colunas[i + 1] : 515) - colunas[i] - 4;
                gfx.DrawString(Cortar(valores[i] ?? "", largura), cabecalho ? negrito : fonte, XBrushes.Black, Margem + colunas[i], y);
            }
            y += 14;
        }

        public void Espaco() => y += 10;

        public byte[] Salvar()
        {
            // Closes the last page's graphics before saving; the writer cannot draw after Salvar.
            gfx.Dispose();
            using var stream = new MemoryStream();
            documento.Save(stream);
            return stream.ToArray();
        }

        private string Cortar(string texto, double largura)
        {
            // Drops one trailing character at a time until the text fits, measured with the
            // regular font; at least one character always stays.
            while (texto.Length > 1 && gfx.MeasureString(texto, fonte).Width > largura)
                texto = texto[..^1];
            return texto;
        }

        private void Quebra()
        {
            // Checked only before drawing: a new page starts once y passes the page height less 40
            // (A4 is about 842 pt high, so about 802).
            if (y > documento.Pages[^1].Height.Point - Margem)
                NovaPagina();
        }

        private void NovaPagina()
        {
            // gfx is still null on the first call, from the constructor.
            gfx?.Dispose();
            var pagina = documento.AddPage();
            pagina.Size = PdfSharp.PageSize.A4;
            gfx = XGraphics.FromPdfPage(pagina);
            // The first baseline sits 50 pt from the top.
            y = Margem + 10;
        }
    }

    /// <summary>Gives PDFsharp the DejaVu fonts of Debian's fonts-dejavu-core for every family.</summary>
    private sealed class DejaVuFontResolver : IFontResolver
    {
        /// <summary>
        /// Fixed Linux path; GetFont throws where these files are absent.
        /// </summary>
        private const string Pasta = "/usr/share/fonts/truetype/dejavu";

        /// <summary>
        /// Every family maps to DejaVuSans or DejaVuSans-Bold; italic is requested as simulated
        /// through the last flag.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            => new(bold ? "DejaVuSans-Bold" : "DejaVuSans", false, italic);

        /// <summary>
        /// faceName is the name given by ResolveTypeface, so DejaVuSans.ttf or DejaVuSans-Bold.ttf
        /// is read from Pasta on each call.
        /// </summary>
        public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine(Pasta, faceName + ".ttf"));
    }
}
