/*
 * Turns an uploaded distributed-generation file into a list of DadoGeracaoDistribuidaDto records
 * wrapped in a success or failure response. ObterDadosGeracaoDistribuidaAsync checks the
 * extension, then hands the bytes to ProcessarXml or ProcessarXlsx, and any exception thrown below
 * it becomes a failed response carrying the message, file name and stack traces. ProcessarXml
 * accepts two XML layouts: flat balance rows under Linha, or low-voltage invoices under
 * Fatura_Baixa_Tensao. ProcessarXlsx reads every sheet, takes each sheet's first row as headers
 * and passes each data row to ObterDadoPorColunas, which maps cells to fields by header text. Most
 * numbers are turned into comma-decimal text and parsed with Convert.ToDecimal, which uses the
 * current culture.
 */
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using ExcelDataReader;
using ExcelNumberFormat;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleTra.Infra.Client.Services
{
    /// <summary>
    /// Each method builds its own result list; the only field is the list of accepted extensions.
    /// </summary>
    public class CemigService : IConcessionariaService
    {
        /// <summary>
        /// Extensions are stored without the dot and compared case-sensitively by Contains, so a
        /// name ending in "XLSX" is rejected.
        /// </summary>
        private string[] FormatosSuportados = new[] { "xml", "xlsx" };
        public async Task<IResponse<List<DadoGeracaoDistribuidaDto>>> ObterDadosGeracaoDistribuidaAsync(FileModel fileModel)
        {
            // Takes the text after the last dot, so "dados.v2.xlsx" gives "xlsx"; a name with no
            // dot yields the whole name, which then fails the check.
            var extensao = fileModel.Nome.Split('.').Last();
            if (!FormatosSuportados.Contains(extensao))
            {
                // Unsupported extensions return a failed response listing the accepted formats
                // instead of throwing.
                return await Response<List<DadoGeracaoDistribuidaDto>>
                .FailAsync($"Extenção de arquivo não suportada: {extensao}. Atualmento o sistema suporta esses formatos: {string.Join(", ", FormatosSuportados)}");
            }

            var arquivosModelo = new List<FileInfo>();

            // Everything from here runs inside the try, so parse errors, missing XML elements, bad
            // header lookups and number conversion failures from either processor end up as a
            // failed response.
            try
            {
                if (new[] { "Consulta_Saldo_GD-0961.xlsx", "Consulta_Saldo_GD-1816.xlsx" }.Contains(fileModel.Nome))
                {
                    System.Console.WriteLine(fileModel.Nome);
                }

                // Anything that passed the extension check and is not xml is treated as xlsx.
                if (extensao == "xml")
                {
                    return await Response<List<DadoGeracaoDistribuidaDto>>.SuccessAsync(await ProcessarXml(fileModel.Bytes));
                }

                return await Response<List<DadoGeracaoDistribuidaDto>>.SuccessAsync(ProcessarXlsx(fileModel.Bytes));
            }
            catch (Exception ex)
            {
                // InnerException may be null, in which case the last entry of the error list is
                // null.
                return await Response<List<DadoGeracaoDistribuidaDto>>.FailAsync(new List<string>() { ex.Message, $"Arquivo: {fileModel.Nome}", ex.StackTrace, ex.InnerException?.StackTrace });
            }
        }

        /// <summary>
        /// Chooses the layout by the root's direct children: Linha rows are checked first, then
        /// Fatura_Baixa_Tensao invoices; a root with neither throws InvalidDataException.
        /// </summary>
        async Task<List<DadoGeracaoDistribuidaDto>> ProcessarXml(byte[] bytes)
        {
            var result = new List<DadoGeracaoDistribuidaDto>();
            using (var stream = new MemoryStream(bytes))
            {
                var arquivo = XElement.Load(stream);

                if (arquivo.Elements("Linha").Any())
                {
                    // Each Linha becomes one record; a missing child element makes Element return
                    // null and .Value throw. Periodo's first part is the year and second the
                    // month. Quantities keep the integer part and at most two digits after the
                    // dot, replacing the dot with a comma: "1234.5678" becomes "1234,56"
                    // (truncated, not rounded), and a value without a dot passes unchanged. Quota
                    // drops a trailing %, "12,5%" to "12,5". Per_prox_saldo_exp is read the other
                    // way round, last part as year and first as month, and stays null when empty.
                    var dadosGeracaoDistribuida = arquivo.Elements("Linha").Select(x => new DadoGeracaoDistribuidaDto
                    {
                        PeriodoAno = Convert.ToInt16(x.Element("Periodo").Value.Split('/')[0]),
                        PeriodoMes = Convert.ToInt16(x.Element("Periodo").Value.Split('/')[1]),
                        Modalidade = x.Element("Modalidade").Value,
                        Instalacao = x.Element("Instalacao").Value,
                        PostoHorario = !string.IsNullOrEmpty(x.Element("Posto_horario").Value) ? Regex.Replace(x.Element("Posto_horario").Value, "([0-9]+,[0-9]+)(%)", "$1") : null,
                        Quota = Convert.ToDecimal(Regex.Replace(x.Element("Quota").Value, "([0-9]+(?:,[0-9]+)?)(%)", "$1")),
                        Consumo = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_consumo").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        Geracao = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_geracao").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        Compensacao = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_compensacao").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        SaldoAnterior = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_ant").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        Tranferido = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_transferencia").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        Recebimento = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_recebimento").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        SaldoAtual = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_atual").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        SaldoExpirado = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_exp").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        QuantidadeSaldoExpirar = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_prox_saldo_exp").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                        QPeriodoAnoSaldoExpirar = string.IsNullOrEmpty(x.Element("Per_prox_saldo_exp").Value) ? null : Convert.ToInt16(x.Element("Per_prox_saldo_exp").Value.Split('/').Last()),
                        QPeriodoMesSaldoExpirar = string.IsNullOrEmpty(x.Element("Per_prox_saldo_exp").Value) ? null : Convert.ToInt16(x.Element("Per_prox_saldo_exp").Value.Split('/').First()),
                    });

                    // The Select above is lazy, so it runs here, still inside the using block, and
                    // any conversion error surfaces at this line.
                    result.AddRange(dadosGeracaoDistribuida);

                    return result;
                }
                else if (arquivo.Elements("Fatura_Baixa_Tensao").Any())
                {
                    // Both flags are computed over the whole file and then applied to every
                    // invoice: if any invoice has an item labelled "Energia compensada GD I", all
                    // invoices read generation from items; otherwise from injected-energy
                    // readings.
                    var graphsGdI = arquivo.Elements("Fatura_Baixa_Tensao").Any(x => x.Element("ZFAT_ISU_BILL_BT_ITENS").Elements().Any(y => y.Element("DGV_TEXTO_ITEM") != null && y.Element("DGV_TEXTO_ITEM").Value == "Energia compensada GD I"));
                    // Matches by substring on DGV_TIPO_MED_02. Both scans call Element without ?.,
                    // so every invoice must contain ZFAT_ISU_BILL_BT_ITENS and
                    // ZFAT_ISU_BILL_BT_LEITURA or the scan throws.
                    var graphsInjetada = arquivo.Elements("Fatura_Baixa_Tensao").Any(x => x.Element("ZFAT_ISU_BILL_BT_LEITURA").Elements().Any(y => y.Element("DGV_TIPO_MED_02") != null && y.Element("DGV_TIPO_MED_02").Value.Contains("Energia Injetad")));

                    // A file with neither marker is rejected as a whole rather than yielding
                    // records without generation data.
                    if (!graphsGdI && !graphsInjetada)
                    {
                        throw new Exception("Não foi encontrado dados de compensação de energia GD I nem energia injetada");
                    }

                    foreach (var fatura in arquivo.Elements("Fatura_Baixa_Tensao"))
                    {
                        // Header values sit one level deeper, in a child with the same name as its
                        // parent. DGV_MES_CONTA is split on '/': the last part is the year, the
                        // first goes through Utilidades.ObterMesInteiro as the month. Missing
                        // elements give null through ?., and Convert.ToInt16 of a null string
                        // returns 0, so a missing year becomes 0 instead of throwing.
                        var mesConta = fatura.Element("ZFAT_ISU_BILL_BT_HEADER3")?.Element("ZFAT_ISU_BILL_BT_HEADER3")?.Element("DGV_MES_CONTA")?.Value?.Split('/').LastOrDefault();
                        var mesReferencia = fatura.Element("ZFAT_ISU_BILL_BT_HEADER3")?.Element("ZFAT_ISU_BILL_BT_HEADER3")?.Element("DGV_MES_CONTA")?.Value?.Split('/').FirstOrDefault();
                        var instalacao = fatura.Element("ZFAT_ISU_BILL_BT_HEADER2")?.Element("ZFAT_ISU_BILL_BT_HEADER2")?.Element("DGV_INSTALACAO")?.Value;
                        // Kept as raw text; Convert.ToDecimal below returns 0 for null and parses
                        // with the current culture.
                        var quantidadeConsumo = fatura.Element("ZFAT_ISU_BILL_BT_LEITURA")?.Element("ZFAT_ISU_BILL_BT_LEITURA")?.Element("DGV_CONSUMO_01")?.Value;
                        // With graphsGdI the quantity is DGV_QUANT of the first item labelled
                        // "Energia compensada GD I"; otherwise DGV_QUANT of the first reading
                        // whose DGV_TIPO_MED_02 contains "Energia Injetad". An invoice lacking
                        // that entry yields null, hence 0 below.
                        var quantidadeGeracao = graphsGdI ? fatura?.Element("ZFAT_ISU_BILL_BT_ITENS")?.Elements("ZFAT_ISU_BILL_BT_ITENS")?.FirstOrDefault(y => y.Element("DGV_TEXTO_ITEM") != null && y.Element("DGV_TEXTO_ITEM")?.Value == "Energia compensada GD I")?.Element("DGV_QUANT")?.Value : fatura?.Element("ZFAT_ISU_BILL_BT_LEITURA")?.Elements("ZFAT_ISU_BILL_BT_LEITURA")?.FirstOrDefault(y => y.Element("DGV_TIPO_MED_02") != null && y.Element("DGV_TIPO_MED_02").Value.Contains("Energia Injetad"))?.Element("DGV_QUANT")?.Value;
                        
                        var saldoAtualGeracao = graphsGdI ? fatura.Element("ZFAT_ISU_BILL_BT_MENSAGEM").Elements("ZFAT_ISU_BILL_BT_MENSAGEM").Any(e => e.Value.Contains("SALDO ATUAL DE GERAÇÃO")) ? Utilidades.ObterDecimalOuNulo(fatura.Element("ZFAT_ISU_BILL_BT_MENSAGEM").Elements("ZFAT_ISU_BILL_BT_MENSAGEM").FirstOrDefault(e => e.Value.Contains("SALDO ATUAL DE GERAÇÃO")).Value.Replace(".", "")) ?? 0 : 0
                            : fatura.Element("ZFAT_ISU_BILL_BT_LEITURA").Elements("ZFAT_ISU_BILL_BT_LEITURA").Any(e => e.Value.Contains("Energia Injetad")) ? Utilidades.ObterDecimalOuNulo(fatura.Element("ZFAT_ISU_BILL_BT_LEITURA").Elements("ZFAT_ISU_BILL_BT_LEITURA").FirstOrDefault(e => e.Value.Contains("Energia Injetad"))?.Element("DGV_CONSUMO_02")?.Value.Replace(".", "")) ?? 0 : 0;

                        // Invoice records fill only period, installation, consumption, received
                        // quantity and current balance; the constant Modalidade and
                        // ModoDadoGeracao mark them as coming from bill files.
                        var dadoGeracao = new DadoGeracaoDistribuidaDto
                        {
                            Modalidade = "arquivo-conta",
                            PeriodoAno = Convert.ToInt16(mesConta),
                            PeriodoMes = Convert.ToInt16(Utilidades.ObterMesInteiro(mesReferencia)),
                            Instalacao = instalacao,
                            Consumo = Convert.ToDecimal(quantidadeConsumo),
                            Recebimento = Convert.ToDecimal(quantidadeGeracao),
                            SaldoAtual = saldoAtualGeracao,
                            ModoDadoGeracao = ModoDadoGeracao.ImportadoArquivoConta, // Tipo para Arquivo de conta
                        };

                        result.Add(dadoGeracao);
                    }

                    return result;
                }

                throw new InvalidDataException("Formato de XML inválido");
            }
        }

        /// <summary>
        /// Reads every worksheet in the file and merges rows from all sheets into one list keyed by
        /// month, year and installation.
        /// </summary>
        List<DadoGeracaoDistribuidaDto> ProcessarXlsx(byte[] bytes)
        {
            // Guardar valores utilizados
            var result = new List<DadoGeracaoDistribuidaDto>();

            // Obter os dados do Excel e transformar no modelo DadoGeracaoDistribuidaDto
            // ExcelDataReader asks for code page 1252 even for xlsx, which .NET only has through this provider.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            using (var stream = new MemoryStream(bytes))
            {
                // CreateReader picks the workbook format from the stream content, not from the
                // file name.
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    // One pass per sheet; NextResult moves to the next sheet, whose first row is
                    // again read as its own header row.
                    do
                    {
                        var linha = 2;
                        // This first Read consumes the header row, so the loop below only sees
                        // data rows.
                        reader.Read();

                        // ExcelDataReader 3.6 does not implement GetValues, so the cells are read one by one.
                        var colunas = Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray();

                        while (reader.Read())
                        {
                            var valores = Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).ToArray();

                            // Rows with more than half their cells null are skipped: with 15
                            // columns, 15 / 2 is 7, so a row with 8 null cells is dropped while
                            // one with 7 is kept.
                            if (valores.Count(x => x == null) <= valores.Length / 2)
                            {
                                // Header cells are passed as strings; blank header cells stay
                                // null.
                                var dadoNovo = this.ObterDadoPorColunas(colunas.Select(x => x?.ToString()).ToArray(), valores.ToArray(), reader);
                                // The key spans all sheets read so far, so a repeat of the same
                                // month, year and installation on another sheet also merges.
                                var dadoSalvoMesmoPeriodo = result.FirstOrDefault(x => x.PeriodoMes == dadoNovo.PeriodoMes && x.PeriodoAno == dadoNovo.PeriodoAno && x.Instalacao == dadoNovo.Instalacao);
                                
                                if (dadoSalvoMesmoPeriodo == null)
                                {
                                    result.Add(dadoNovo);

                                    // Checked only when a key is first seen: a year or month of 0
                                    // throws, aborting the whole import, and the outer catch turns
                                    // it into a failed response.
                                    if (dadoNovo.PeriodoAno == 0 || dadoNovo.PeriodoMes == 0)
                                    {
                                        Console.WriteLine($"Periodo inválido");
                                        throw new Exception($"Periodo inválido");
                                    }
                                }
                                else if (dadoSalvoMesmoPeriodo.Compensacao < dadoNovo.Compensacao)
                                {
                                    // For a repeated key the row with the larger Compensacao wins:
                                    // 10 then 25 keeps 25; another 25 afterwards keeps the earlier
                                    // one, since ties do not replace.
                                    result.Remove(dadoSalvoMesmoPeriodo);
                                    result.Add(dadoNovo);
                                }

                                linha++;
                            }
                        }
                    } while (reader.NextResult());
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one record from a data row using header names. Each field finds its column by
        /// either a display title or a "/Linha/..." path title, so sheets with either header style
        /// map to the same fields.
        /// </summary>
        DadoGeracaoDistribuidaDto ObterDadoPorColunas(string[] colunas, object[] valores, IExcelDataReader reader = null)
        {
            // When no header matches, FirstOrDefault yields null and IndexOf returns the position
            // of the first blank header or -1; -1 makes the valores lookups below throw
            // IndexOutOfRangeException, failing the whole file. Every listed header must therefore
            // be present.
            var ColunaModalidade = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Modalidade" || x == "/Linha/Modalidade"));
            var ColunaInstalacao = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Instalação" || x == "/Linha/Instalacao"));
            var ColunaPeriodo = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Período" || x == "/Linha/Periodo"));
            var ColunaQuota = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Quota" || x == "/Linha/Quota"));
            var ColunaPostoHorario = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Posto Horário" || x == "/Linha/Posto_horario"));
            var ColunaSaldoAnterior = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Saldo Anterior" || x == "/Linha/Qtd_saldo_ant"));
            var ColunaSaldoExpirado = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Saldo Expirado" || x == "/Linha/Qtd_saldo_exp"));
            var ColunaConsumo = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Consumo" || x == "/Linha/Qtd_consumo"));
            var ColunaGeracao = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Geração" || x == "/Linha/Qtd_geracao"));
            var ColunaCompensacao = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Compensação" || x == "/Linha/Qtd_compensacao"));
            var ColunaTransferido = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Transferido" || x == "/Linha/Qtd_transferencia"));
            var ColunaRecebimento = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Recebimento" || x == "/Linha/Qtd_recebimento"));
            var ColunaSaldoAtual = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Saldo Atual" || x == "/Linha/Qtd_saldo_atual"));
            var ColunaQuantidadeSaldoExpirar = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Quantidade Saldo a Expirar" || x == "/Linha/Qtd_prox_saldo_exp"));
            var ColunaPeriodoSaldoExpirar = Array.IndexOf(colunas, colunas.FirstOrDefault(x => x == "Período Saldo a Expirar" || x == "/Linha/Per_prox_saldo_exp"));

            var dadoGeracao = new DadoGeracaoDistribuidaDto();
            // "#0.00" formats numeric cells with two decimal places using the current culture's
            // separator; Replace then forces a comma before Convert.ToDecimal parses under the
            // same culture, so 1234.5 becomes "1234,50".
            var numberFormat = new NumberFormat("#0.00");
            var culture = CultureInfo.CurrentCulture;

            // The cast requires a text cell; a numeric Modalidade throws InvalidCastException,
            // while a null cell gives null.
            dadoGeracao.Modalidade = (string)valores[ColunaModalidade];
            // ToString keeps numeric installation ids as text, which is what the duplicate key in
            // ProcessarXlsx compares.
            dadoGeracao.Instalacao = valores[ColunaInstalacao] is null ? null : valores[ColunaInstalacao].ToString();

            if (valores[ColunaPeriodo] != null)
            {
                var periodo = ((string)valores[ColunaPeriodo])?.Split('/');
                var mes = Convert.ToInt16(periodo[0]);
                var ano = Convert.ToInt16(periodo[1]);

                // The two parts are not trusted to be in order: the larger becomes the year and
                // the smaller the month, so "5/24" and "24/5" both give year 24, month 5. The cast
                // above requires a text cell.
                dadoGeracao.PeriodoAno = mes > ano ? mes : ano;
                dadoGeracao.PeriodoMes = ano < mes ? ano : mes;
            }

            if (valores[ColunaQuota] != null)
            {
                // Text quotas such as "12.5%" lose the percent sign and get a comma, "12,5";
                // numeric cells go through the two-decimal format.
                if (valores[ColunaQuota] is string quota)
                {
                    dadoGeracao.Quota = Convert.ToDecimal(valores[ColunaQuota].ToString().Replace("%", "").Replace('.', ','));
                }
                else
                {
                    dadoGeracao.Quota = Convert.ToDecimal(numberFormat.Format(valores[ColunaQuota], culture).Replace('.', ','));
                }
            }

            if (valores[ColunaPostoHorario] != null)
            {
                // The cast requires a text cell, as for Modalidade.
                dadoGeracao.PostoHorario = (string)valores[ColunaPostoHorario];
            }

            if (valores[ColunaSaldoAnterior] != null)
            {
                dadoGeracao.SaldoAnterior = Convert.ToDecimal(numberFormat.Format(valores[ColunaSaldoAnterior], culture).Replace('.', ','));
            }

            if (valores[ColunaSaldoExpirado] != null)
            {
                dadoGeracao.SaldoExpirado = Convert.ToDecimal(numberFormat.Format(valores[ColunaSaldoExpirado], culture).Replace('.', ','));
            }

            if (valores[ColunaConsumo] != null)
            {
                dadoGeracao.Consumo = Convert.ToDecimal(numberFormat.Format(valores[ColunaConsumo], culture).Replace('.', ','));
            }

            if (valores[ColunaGeracao] != null)
            {
                var valorAux = numberFormat.Format(valores[ColunaGeracao], culture);
                dadoGeracao.Geracao = Convert.ToDecimal(numberFormat.Format(valores[ColunaGeracao], culture).Replace('.', ','));
            }

            if (valores[ColunaCompensacao] != null)
            {
                dadoGeracao.Compensacao = Convert.ToDecimal(numberFormat.Format(valores[ColunaCompensacao], culture).Replace('.', ','));
            }

            if (valores[ColunaTransferido] != null)
            {
                dadoGeracao.Tranferido = Convert.ToDecimal(numberFormat.Format(valores[ColunaTransferido], culture).Replace('.', ','));
            }

            if (valores[ColunaRecebimento] != null)
            {
                dadoGeracao.Recebimento = Convert.ToDecimal(numberFormat.Format(valores[ColunaRecebimento], culture).Replace('.', ','));
            }

            if (valores[ColunaSaldoAtual] != null)
            {
                dadoGeracao.SaldoAtual = Convert.ToDecimal(numberFormat.Format(valores[ColunaSaldoAtual], culture).Replace('.', ','));
            }

            if (valores[ColunaQuantidadeSaldoExpirar] != null)
            {
                dadoGeracao.QuantidadeSaldoExpirar = Convert.ToDecimal(numberFormat.Format(valores[ColunaQuantidadeSaldoExpirar], culture).Replace('.', ','));
            }

            if (valores[ColunaPeriodoSaldoExpirar] != null)
            {
                var periodo = ((string)valores[ColunaPeriodoSaldoExpirar])?.Split('/');

                // Only a value with exactly two parts sets the expiry period, using the same
                // larger-is-year rule; anything else leaves both fields unset.
                if (periodo.Length == 2)
                {
                    var mes = Convert.ToInt16(periodo[0]);
                    var ano = Convert.ToInt16(periodo[1]);

                    dadoGeracao.QPeriodoAnoSaldoExpirar = mes > ano ? mes : ano;
                    dadoGeracao.QPeriodoMesSaldoExpirar = ano < mes ? ano : mes;
                }
            }

            // Marks spreadsheet records apart from invoice records, which use
            // ImportadoArquivoConta.
            dadoGeracao.ModoDadoGeracao = ModoDadoGeracao.ImportadoAqruivoGD;

            return dadoGeracao;
        }

        /// <summary>
        /// Invoice-only reader that returns a response directly: an empty success when no invoice
        /// has an item labelled "Energia compensada GD I", otherwise one record per
        /// Fatura_Baixa_Tensao read from Linha-style children.
        /// </summary>
        async Task<IResponse<List<DadoGeracaoDistribuidaDto>>> ProcessarXmlFaturas(byte[] bytes)
        {
            // Guardar valores utilizados
            var result = new List<DadoGeracaoDistribuidaDto>();

            using (var reader = new MemoryStream(bytes))
            {
                var content = XElement.Load(reader);
                var quantidadeFaturas = content.Elements("Fatura_Baixa_Tensao").Count();

                // Desconsiderar as faturas que não tem geração
                // Pela descrição da fatura, ela possui a tag Energia compensada GD I em ZFAT_ISU_BILL_BT_ITENS
                if (!content.Elements("Fatura_Baixa_Tensao").Any(x => x.Element("ZFAT_ISU_BILL_BT_ITENS").Elements().Any(y => y.Element("DGV_TEXTO_ITEM") != null && y.Element("DGV_TEXTO_ITEM").Value == "Energia compensada GD I")))
                {
                    return await Response<List<DadoGeracaoDistribuidaDto>>.SuccessAsync(new List<DadoGeracaoDistribuidaDto>());
                }

                var dadosGeracaoDistribuidaDaFatura = content.Elements("Fatura_Baixa_Tensao").Select(x => new DadoGeracaoDistribuidaDto
                {
                    PeriodoAno = Convert.ToInt16(x.Element("ZFAT_ISU_BILL_BT_HEADER3").Element("ZFAT_ISU_BILL_BT_HEADER3").Element("DGV_MES_CONTA").Value.Split('/').Last()),
                    PeriodoMes = Convert.ToInt16(x.Element("ZFAT_ISU_BILL_BT_HEADER3").Element("ZFAT_ISU_BILL_BT_HEADER3").Element("DGV_MES_CONTA").Value.Split('/').First()),
                    Instalacao = x.Element("ZFAT_ISU_BILL_BT_HEADER2").Element("ZFAT_ISU_BILL_BT_HEADER2").Element("DGV_INSTALACAO").Value,
                    Consumo = Convert.ToDecimal(Regex.Replace(x.Element("ZFAT_ISU_BILL_BT_LEITURA").Element("ZFAT_ISU_BILL_BT_LEITURA").Element("DGV_CONSUMO_01").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    Compensacao = Convert.ToDecimal(Regex.Replace(x.Element("ZFAT_ISU_BILL_BT_ITENS").Elements().First(y => y.Element("DGV_TEXTO_ITEM") != null && y.Element("DGV_TEXTO_ITEM").Value == "Energia compensada GD I").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                }).ToList();

                // Reads Periodo as month first and year last, the reverse of ProcessarXml's Linha
                // branch. Quota only loses its % when it has a decimal comma, so "12%" reaches
                // Convert.ToDecimal unchanged and throws FormatException. This Select is lazy and
                // runs at AddRange.
                var dadosGeracaoDistribuida = content.Elements("Fatura_Baixa_Tensao").Select(x => new DadoGeracaoDistribuidaDto
                {
                    PeriodoAno = Convert.ToInt16(x.Element("Periodo").Value.Split('/').Last()),
                    PeriodoMes = Convert.ToInt16(x.Element("Periodo").Value.Split('/').First()),
                    Modalidade = x.Element("Modalidade").Value,
                    Instalacao = x.Element("Instalacao").Value,
                    PostoHorario = !string.IsNullOrEmpty(x.Element("Posto_horario").Value) ? Regex.Replace(x.Element("Posto_horario").Value, "([0-9]+,[0-9]+)(%)", "$1") : null,
                    Quota = Convert.ToDecimal(Regex.Replace(x.Element("Quota").Value, "([0-9]+,[0-9]+)(%)", "$1")),
                    Consumo = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_consumo").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    Geracao = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_geracao").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    Compensacao = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_compensacao").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    SaldoAnterior = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_ant").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    Tranferido = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_transferencia").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    Recebimento = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_recebimento").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    SaldoAtual = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_atual").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    SaldoExpirado = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_saldo_exp").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    QuantidadeSaldoExpirar = Convert.ToDecimal(Regex.Replace(x.Element("Qtd_prox_saldo_exp").Value, "([0-9]{0,})([.]{1})([0-9]{0,2})([0-9]{0,})", "$1,$3")),
                    QPeriodoAnoSaldoExpirar = string.IsNullOrEmpty(x.Element("Per_prox_saldo_exp").Value) ? null : Convert.ToInt16(x.Element("Per_prox_saldo_exp").Value.Split('/').Last()),
                    QPeriodoMesSaldoExpirar = string.IsNullOrEmpty(x.Element("Per_prox_saldo_exp").Value) ? null : Convert.ToInt16(x.Element("Per_prox_saldo_exp").Value.Split('/').First()),
                });

                result.AddRange(dadosGeracaoDistribuida);
            }

            return await Response<List<DadoGeracaoDistribuidaDto>>.SuccessAsync(result);
        }

        /// <summary>
        /// Path.GetExtension keeps the dot and the comparison is case-sensitive: "lote.zip" is
        /// true, "lote.ZIP" and "lote.zip.xml" are false.
        /// </summary>
        public bool ArquivoComprimido(string nome)
        {
            var arquivoComprimidoExtensao = new[] { ".zip" };

            return arquivoComprimidoExtensao.Contains(Path.GetExtension(nome));
        }
    }
}
