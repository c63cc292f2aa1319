/*
 * Feeds CemigService.ObterDadosGeracaoDistribuidaAsync a named file and checks the
 * distributed-generation records it returns or the messages it fails with. Ler sets the pt-BR
 * culture before every call. The extension in the file name decides whether the bytes are read as
 * XML or xlsx, and any other extension is refused. XML is written inline, while Planilha builds a
 * minimal one-sheet xlsx package in memory from rows of objects.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Tests.Client;

public class CemigServiceTests
{
    /// <summary>
    /// Header row for the spreadsheet case: fifteen columns, A to O, and each data row below has
    /// one value per column in the same order.
    /// </summary>
    private static readonly object[] Cabecalho =
    {
        "Modalidade", "Instalação", "Período", "Quota", "Posto Horário", "Saldo Anterior", "Saldo Expirado", "Consumo",
        "Geração", "Compensação", "Transferido", "Recebimento", "Saldo Atual", "Quantidade Saldo a Expirar", "Período Saldo a Expirar"
    };

    /// <summary>
    /// The percent sign is dropped and the decimal comma read under the pt-BR culture Ler sets,
    /// e.g. "40,5%" gives 40.5.
    /// </summary>
    [Theory]
    [InlineData("40,5%", 40.5)]
    [InlineData("100%", 100)]
    public async Task Xml_de_saldos_vira_um_dado_por_linha(string quota, decimal valorQuota)
    {
        // The quantities use a decimal point while Quota uses a comma, and the expected values
        // show the points are read as decimals even under pt-BR, e.g. 150.567 rather than a
        // grouped thousand.
        var xml = $"""
            <Dados>
              <Linha>
                <Periodo>2024/03</Periodo><Modalidade>Autoconsumo remoto</Modalidade><Instalacao>3012345678</Instalacao>
                <Posto_horario></Posto_horario><Quota>{quota}</Quota>
                <Qtd_consumo>150.567</Qtd_consumo><Qtd_geracao>0</Qtd_geracao><Qtd_compensacao>120.5</Qtd_compensacao>
                <Qtd_saldo_ant>10</Qtd_saldo_ant><Qtd_transferencia>0</Qtd_transferencia><Qtd_recebimento>130.25</Qtd_recebimento>
                <Qtd_saldo_atual>19.75</Qtd_saldo_atual><Qtd_saldo_exp>0</Qtd_saldo_exp><Qtd_prox_saldo_exp>5</Qtd_prox_saldo_exp>
                <Per_prox_saldo_exp>03/2029</Per_prox_saldo_exp>
              </Linha>
            </Dados>
            """;

        var resposta = await Ler("saldos.xml", Encoding.UTF8.GetBytes(xml));

        Assert.True(resposta.Succeeded);
        var dado = Assert.Single(resposta.Data);
        Assert.Equal("3012345678", dado.Instalacao);
        // Periodo "2024/03" gives year 2024 and month 3, while the expiry period "03/2029" comes
        // month-first and still gives 2029 and 3.
        Assert.Equal(2024, dado.PeriodoAno);
        Assert.Equal(3, dado.PeriodoMes);
        Assert.Equal(valorQuota, dado.Quota);
        // Two decimals are kept and the rest dropped.
        Assert.Equal(150.56m, dado.Consumo);
        Assert.Equal(130.25m, dado.Recebimento);
        Assert.Equal((short)2029, dado.QPeriodoAnoSaldoExpirar);
        Assert.Equal((short)3, dado.QPeriodoMesSaldoExpirar);
    }

    [Fact]
    public async Task Planilha_guarda_por_instalacao_e_periodo_a_linha_de_maior_compensacao()
    {
        // The first two rows share installation 3012345678 and period 03/2024 and differ only in
        // compensation, 100 against 120.5; only the 120.5 row should survive, leaving two records.
        var xlsx = Planilha(
            Cabecalho,
            new object[] { "Geração compartilhada", "3012345678", "03/2024", 0.5, "Fora Ponta", 10, 0, 150, 0, 100, 0, 100, 10, 0, "03/2029" },
            new object[] { "Geração compartilhada", "3012345678", "03/2024", 0.5, "Fora Ponta", 10, 0, 150, 0, 120.5, 0, 120.5, 10, 0, "03/2029" },
            new object[] { "Geração compartilhada", "3087654321", "2024/04", 0.5, "Fora Ponta", 0, 0, 80, 0, 60, 0, 60, 0, 0, "04/2029" });

        var resposta = await Ler("saldos.xlsx", xlsx);

        Assert.True(resposta.Succeeded, string.Join(" | ", resposta.Messages));
        Assert.Equal(2, resposta.Data.Count);
        var primeira = resposta.Data.Single(x => x.Instalacao == "3012345678");
        Assert.Equal(120.5m, primeira.Compensacao);
        // The spreadsheet's numeric 0.5 quota is kept as it is, unlike the XML percent text.
        Assert.Equal(0.5m, primeira.Quota);
        Assert.Equal(ModoDadoGeracao.ImportadoAqruivoGD, primeira.ModoDadoGeracao);
        // The period is read in either order: the larger part is the year.
        var segunda = resposta.Data.Single(x => x.Instalacao == "3087654321");
        Assert.Equal(2024, segunda.PeriodoAno);
        Assert.Equal(4, segunda.PeriodoMes);
    }

    [Fact]
    public async Task Extensao_nao_suportada_e_recusada()
    {
        // The uppercase extension is refused, so the extension comparison is case-sensitive; the
        // message is compared exactly and must match the service's wording as written.
        var resposta = await Ler("saldos.XLSX", Array.Empty<byte>());

        Assert.False(resposta.Succeeded);
        Assert.Equal("Extenção de arquivo não suportada: XLSX. Atualmento o sistema suporta esses formatos: xml, xlsx", Assert.Single(resposta.Messages));
    }

    [Fact]
    public async Task Xml_de_outro_formato_falha_com_a_mensagem_e_o_arquivo()
    {
        // Well-formed XML without the expected elements fails with two messages in order: the
        // format error, then the file name.
        var resposta = await Ler("outro.xml", Encoding.UTF8.GetBytes("<Relatorio><Item/></Relatorio>"));

        Assert.False(resposta.Succeeded);
        Assert.Equal("Formato de XML inválido", resposta.Messages[0]);
        Assert.Equal("Arquivo: outro.xml", resposta.Messages[1]);
    }

    private static Task<IResponse<List<DadoGeracaoDistribuidaDto>>> Ler(string nome, byte[] bytes)
    {
        // The service parses decimal commas, as the Brazilian browsers it runs in do.
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        return new CemigService().ObterDadosGeracaoDistribuidaAsync(new FileModel(nome, bytes));
    }

    /// <summary>
    /// A one-sheet workbook with the given rows: text as inline strings, anything else as numbers.
    /// </summary>
    private static byte[] Planilha(params object[][] linhas)
    {
        // The bytes are taken only after the inner using block ends, because the archive writes
        // its central directory on dispose; MemoryStream.ToArray still works after the archive has
        // closed the stream.
        using var arquivo = new MemoryStream();
        using (var zip = new ZipArchive(arquivo, ZipArchiveMode.Create))
        {
            // Each entry's writer is disposed before the next entry is created, as an archive in
            // Create mode allows only one open entry at a time.
            void Parte(string nome, string conteudo)
            {
                using var escritor = new StreamWriter(zip.CreateEntry(nome).Open());
                escritor.Write(conteudo);
            }

            // The four fixed parts link the package to workbook.xml, which lists one sheet named
            // Dados whose relationship rId1 points at worksheets/sheet1.xml.
            Parte("[Content_Types].xml", """<?xml version="1.0" encoding="UTF-8"?><Types xmlns="http://schemas.openxmlformats.org/package/2006/content-types"><Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml"/><Default Extension="xml" ContentType="application/xml"/><Override PartName="/xl/workbook.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml"/><Override PartName="/xl/worksheets/sheet1.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml"/></Types>""");
            Parte("_rels/.rels", """<?xml version="1.0" encoding="UTF-8"?><Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships"><Relationship Id="rId1" Type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument" Target="xl/workbook.xml"/></Relationships>""");
            Parte("xl/workbook.xml", """<?xml version="1.0" encoding="UTF-8"?><workbook xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main" xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships"><sheets><sheet name="Dados" sheetId="1" r:id="rId1"/></sheets></workbook>""");
            Parte("xl/_rels/workbook.xml.rels", """<?xml version="1.0" encoding="UTF-8"?><Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships"><Relationship Id="rId1" Type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet" Target="worksheets/sheet1.xml"/></Relationships>""");
            // Rows are numbered from 1 and columns lettered from A by index, so only the first 26
            // columns get valid references. Numbers use the invariant culture, so 120.5 is written
            // with a point even while pt-BR is current.
            var linhasXml = string.Concat(linhas.Select((linha, i) => $"<row r=\"{i + 1}\">" + string.Concat(linha.Select((celula, j) =>
            {
                var referencia = $"{(char)('A' + j)}{i + 1}";
                return celula is string texto
                    ? $"<c r=\"{referencia}\" t=\"inlineStr\"><is><t>{texto}</t></is></c>"
                    : $"<c r=\"{referencia}\"><v>{Convert.ToString(celula, CultureInfo.InvariantCulture)}</v></c>";
            })) + "</row>"));
            Parte("xl/worksheets/sheet1.xml", $"""<?xml version="1.0" encoding="UTF-8"?><worksheet xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main"><sheetData>{linhasXml}</sheetData></worksheet>""");
        }
        return arquivo.ToArray();
    }
}
