/*
 * Lets a user pick up to 30 .xml or .xlsx files, copies each one into memory in the browser, and
 * sends it to the injected IConcessionariaService to extract distributed-generation rows. After
 * the user confirms, it imports all accepted rows in a single call. The picker's change event runs
 * LoadFile, which passes each file's name and bytes to LoadFileCemig. That method stores either
 * the file with its deduplicated rows in arquivosVerificados or an error text in arquivosErros.
 * Importar flattens every stored row list and sends it to dadosDgManager. The render tree is built
 * by hand from those two lists and from dados, the rows of the file currently picked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Arquivos;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using System.Buffers;
using System.Text;

namespace ElleTra.WebAssembly.Pages.Concessionarias;

/// <summary>
/// The component has no Razor markup; its whole UI comes from BuildRenderTree and the Build*
/// helpers below.
/// </summary>
[Route("/importacao-cemig")]
public class ImportacaoArquivoCemigPage : ComponentBase
{

    [Inject] private IToastNotification toast { get; set; } = default!;
    [Inject] private IJSRuntime js { get; set; } = default!;

    [Inject] private DialogService radzenDialog { get; set; } = default!;
    [Inject] public IDadosGeracaoDistribuidaManager dadosDgManager { get; set; } = default!;
    [Inject] public IConcessionariaService service { get; set; } = default!;

    [Inject] public IArquivoManager arquivoManager { get; set; } = default!;

    [Inject] public IInstalacaoManager instalacaoManager { get; set; } = default!;

    [Inject] private NavigationManager Navigation { get; set; } = default!;
    /// <summary>
    /// Set true just before a file is copied and false in the inner finally, so it reflects only
    /// the copy step of the current file.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Percentage of the current file copied so far, recomputed after each buffer read in LoadFile.
    /// </summary>
    private double progress;
    private ProspectoCobrancaDto? Prospecto { get; set; } = default!;
    /// <summary>
    /// Rows shown in the right-hand list. LoadFile resets it to a new empty list for each
    /// selection. Clicking a file button replaces it with that file's own list instance, which is
    /// also how the button knows it is selected.
    /// </summary>
    private List<DadoGeracaoDistribuidaDto>? dados { get; set; }
    /// <summary>
    /// Filled by the component reference capture in BuildRenderTree, so it is null until the first
    /// render has run.
    /// </summary>
    private LoadingDialog loagingDialog = default!;
    /// <summary>
    /// Current month padded to two digits and year padded to four, joined by a slash.
    /// </summary>
    private string Periodo = $"{DateTime.Today.Month.ToString().PadLeft(2, '0')}/{DateTime.Today.Year.ToString().PadLeft(4, '0')}";
    /// <summary>
    /// Lowercase and dot-prefixed, matching the lowercased result of Path.GetExtension in LoadFile.
    /// </summary>
    private string[] allowedExtensions = [".xml", ".xlsx"];
    /// <summary>
    /// 2^31 bytes (2 GiB), passed to OpenReadStream, which throws when a file is larger.
    /// </summary>
    private const long maxFileSize = 2147483648;
    /// <summary>
    /// Passed to GetMultipleFiles, which throws when the user picked more files than this.
    /// </summary>
    private const int maxFileCount = 30;

    /// <summary>
    /// Each entry pairs a file with the rows LoadFileCemig kept for it; entries are added in the
    /// order the files are processed.
    /// </summary>
    private List<(FileModel fileModel, List<DadoGeracaoDistribuidaDto>? Data)>? arquivosVerificados = [];
    /// <summary>
    /// Each entry pairs a file with the text shown in the errors tab: either the service's messages
    /// or an exception message.
    /// </summary>
    private List<(FileModel fileModel, string erro)> arquivosErros = [];
    private FileModel? fileModel;
    private (FileModel fileModel, List<DadoGeracaoDistribuidaDto>? Data) arquivoSelecionado;

    private bool ImportacaoBloqueada => false;

    /// <summary>
    /// Copies each picked file fully into a MemoryStream through a pooled buffer, then awaits
    /// OnFinish with the name and bytes before moving to the next file, so files are handled one at
    /// a time in picker order. allowedExt falls back to allowedExtensions when the caller passes
    /// none.
    /// </summary>
    private async Task LoadFile(InputFileChangeEventArgs args, Func<string, byte[], Task> OnFinish, string[]? allowedExt = null)
    {
        try
        {
            // Results of any previous selection are dropped here, so the name checks in
            // LoadFileCemig only catch repeats within the same selection.
            arquivosVerificados?.Clear();
            arquivosErros?.Clear();
            loagingDialog.Open($"Processando arquivo GB CEMIG....");
            dados = [];
            List<string> erros = [];
            // Throws before any file is read when the selection exceeds maxFileCount; the outer
            // catch turns that into a specific toast.
            var files = args.GetMultipleFiles(maxFileCount);
            var totalFiles = files.Count();
            int filesProcessados = 0;
            foreach (var file in files)
            {
                filesProcessados++;
                loagingDialog.UpdateText($"Processando arquivo {filesProcessados} de {files.Count()}....");
                if (file == null)
                {
                    Console.WriteLine("");
                }
                if (allowedExt == null)
                {
                    allowedExt = allowedExtensions;
                }
                // The extension is lowercased before the lookup, so "Dados.XLSX" yields ".xlsx"
                // and is accepted, while ".csv" skips the file.
                if (allowedExt != null && !allowedExt.Contains(Path.GetExtension(file.Name).ToLowerInvariant()))
                {
                    erros.Add($"Tipo de arquivo inválido. Tipos de arquivos permitidos: {string.Join(", ", allowedExtensions)}.");
                    continue;
                }
                else if (file != null)
                {
                    // Makes the code-page encodings from System.Text.Encoding.CodePages available
                    // process-wide, for any later decoding of these bytes.
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    isLoading = true;
                    // Sits outside the inner try, so a file over maxFileSize throws into the outer
                    // catch, which shows the message and ends the loop for all remaining files.
                    var stream = file.OpenReadStream(maxFileSize);

                    const int bufferSize = 512 * 1024; // 512 KB
                    // Rent may return an array longer than 512 KB, which is why reads use
                    // buffer.Length; the finally returns it to the pool even when a read throws.
                    var buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
                    long totalBytesRead = 0;
                    var fileSize = file.Size;
                    using var ms = new MemoryStream();
                    try
                    {
                        int bytesRead;
                        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                        {
                            totalBytesRead += bytesRead;

                            // Computed in long arithmetic before being stored as double, so the
                            // fraction is truncated: 524288 bytes read of a 1,000,000-byte file
                            // gives 100*524288/1000000 = 52.
                            progress = (100 * totalBytesRead) / fileSize;

                            await ms.WriteAsync(buffer, 0, bytesRead);
                        }
                    }
                    catch (Exception ex)
                    {
                        erros.Add($"Erro ao processar arquivo: {file.Name}. Erro: {ex.Message}");
                    }
                    finally
                    {
                        ArrayPool<byte>.Shared.Return(buffer);
                        isLoading = false;
                    }

                    // ms.ToArray copies only the bytes actually written, not the unused part of
                    // the pooled buffer.
                    await OnFinish(file.Name, ms.ToArray());
                }
            }
        }
        catch (Exception e)
        {
            // Matches the message text GetMultipleFiles raises when too many files are selected,
            // and shows a Portuguese message naming the 30-file limit instead.
            if (e.Message.Contains("The maximum number of files accepted "))
            {
                await toast.ShowError("o número máximo de arquivos foi extrapolado. Por favor importar no máximo 30 arquivos de uma só vez.");
                return;
            }
            await toast.ShowError(e.Message);
        }
        finally
        {
            // Runs on every path, including the early return after the file-count toast, so the
            // dialog never stays open.
            loagingDialog.Close();
        }



    }

    /// <summary>
    /// Called by LoadFile once per file. It asks the service for the file's rows and files the
    /// result under exactly one of the two lists. Exceptions are both toasted and recorded, so the
    /// errors tab also lists files whose service call threw.
    /// </summary>
    private async Task LoadFileCemig(string nome, byte[] bytes)
    {

        // A second file with a name already recorded in the current selection is ignored without
        // any message.
        if (arquivosVerificados is not null && arquivosVerificados.Any(x => x.fileModel.Nome == nome)) return;
        if (arquivosErros is not null && arquivosErros.Any(x => x.fileModel.Nome == nome)) return;

        var fileModel = new FileModel(nome, bytes);
        try
        {

            var response = await service.ObterDadosGeracaoDistribuidaAsync(fileModel);

            if (!response.Succeeded)
            {
                // Several service messages become one newline-separated error text for that file.
                arquivosErros?.Add((fileModel, string.Join('\n', response.Messages)));
                return;
            }

            // Keeps one row per installation, modality, month and year: the one with the largest
            // Compensacao. Example: two rows for the same installation and modality in month 3
            // with Compensacao 120 and 80 leave only the 120 row. On a tie, the stable sort keeps
            // the row that came first.
            var filtro = response.Data!
     .GroupBy(d => new { d.Instalacao, d.Modalidade, d.PeriodoMes, d.PeriodoAno })
     .Select(g => g.OrderByDescending(d => d.Compensacao).First())
     .ToList();
            arquivosVerificados?.Add((fileModel, filtro));
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
            arquivosErros?.Add((fileModel, ex.Message));
        }
    }

    /// <summary>
    /// Sends the fileModel field to arquivoManager and only re-renders on success. It assumes that
    /// field has already been set, as the null-forgiving operator shows.
    /// </summary>
    private async Task LoadFileCemigFaturas()
    {


        try
        {
            var response = await arquivoManager.ProcessarArquivoFaturasAsync(fileModel!);
            if (!response.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', response.Messages));
                return;
            }



            // Asks Blazor to re-render after the successful response.
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }





    }

    /// <summary>
    /// Requires Prospecto to be non-null; it adds an empty item to its DadosFaturar list.
    /// </summary>
    private void AdicionarItem()
    {
        Prospecto!.DadosFaturar.Add(new ItemPropectoCobrancaDto());
    }

    private void PeriodoChange()
    {
    }

    /// <summary>
    /// Sends the rows of every verified file to ImportarDadosGDCemig in one call, then reports the
    /// count returned in result.Data.
    /// </summary>
    private async Task Importar()
    {


        // The dialog is opened before the empty-list check, so the finally must close it on that
        // early return too.
        loagingDialog.Open("Importando Dados GD...");
        try
        {
            if (arquivosVerificados == null || arquivosVerificados.Count == 0)
            {
                await toast.ShowWarning("Nenhum arquivo foi carregado.");
                return;
            }

            // Flattens the per-file lists in the order the files were verified. Each list comes
            // from LoadFileCemig, which never stores a null one.
            List<DadoGeracaoDistribuidaDto> Dados = [];
            foreach (var item in arquivosVerificados)
            {
                Dados.AddRange(item.Data!);
            }

            var result = await dadosDgManager.ImportarDadosGDCemig(Dados!);



            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }

            // A count above 1 uses the plural text, exactly 1 the singular, and 0 or less says
            // nothing new was added. For example, 3 gives "3 dados de geração importados.".
            await toast.ShowSuccess(
                result.Data > 0
                    ? result.Data > 1
                    ? $"{result.Data} dados de geração importados."
                     : $"{result.Data} dado de geração importado."

                    : "Nenhum novo dado foi adicionado.");

            // State is cleared only after a successful import; on a warning or an exception, the
            // loaded files stay so the user can retry.
            dados!.Clear();
            arquivosVerificados!.Clear();
            arquivosErros!.Clear();

        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
        finally
        {
            loagingDialog.Close();

        }
    }

    /// <summary>
    /// Sequence numbers are hard-coded constants that Blazor's diffing relies on, so they must stay
    /// fixed and unique within each fragment when elements are added or moved.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenStack>(0);
        builder.AddComponentParameter(1, "Style", "width:100%; height:100%");
        builder.AddComponentParameter(2, "Gap", "2rem");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<RadzenStack>(4);
            content.AddComponentParameter(5, "Orientation", Orientation.Horizontal);
            content.AddComponentParameter(6, "Gap", "2rem");
            content.AddComponentParameter(7, "AlignItems", AlignItems.Center);
            content.AddAttribute(8, "ChildContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<InputFile>(9);
                toolbar.AddComponentParameter(10, "class", "rz-button rz-button-md rz-variant-filled rz-primary rz-shade-default");
                toolbar.AddComponentParameter(11, "multiple", true);
                // LoadFile gets no extension list here, so allowedExtensions applies, and
                // LoadFileCemig handles each file.
                toolbar.AddComponentParameter(12, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, x => LoadFile(x, LoadFileCemig)));
                // Only filters the browser's picker; LoadFile still checks each extension itself.
                toolbar.AddComponentParameter(13, "accept", ".xml,.xlsx");
                toolbar.AddComponentParameter(14, "text", "Alterar");
                toolbar.CloseComponent();

                toolbar.OpenComponent<RadzenButton>(16);
                toolbar.AddComponentParameter(17, "ButtonStyle", ButtonStyle.Primary);
                // Import stays disabled until at least one file has been verified in the current
                // selection.
                toolbar.AddComponentParameter(18, "Disabled", arquivosVerificados == null || !(arquivosVerificados.Count > 0));
                toolbar.AddComponentParameter(19, "Icon", "add_circle_outline");
                toolbar.AddComponentParameter(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Importar));
                toolbar.AddComponentParameter(21, "Text", "Importar Dados");
                toolbar.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<RadzenTabs>(23);
            // The tab items come from BuildTabs, which reads the lists at render time, so the
            // counts refresh on each render.
            content.AddAttribute(24, "Tabs", (RenderFragment)BuildTabs);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<LoadingDialog>(123);
        // Stores the LoadingDialog instance that LoadFile and Importar open and close.
        builder.AddComponentReferenceCapture(124, value => loagingDialog = (LoadingDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds two tabs whose titles show the current number of verified files and of files with
    /// errors.
    /// </summary>
    private void BuildTabs(RenderTreeBuilder tabs)
    {
        tabs.OpenComponent<RadzenTabsItem>(25);
        tabs.AddComponentParameter(26, "Text", $"Dados verificados: {arquivosVerificados?.Count}");
        tabs.AddComponentParameter(27, "Visible", arquivosVerificados != null);
        tabs.AddAttribute(28, "ChildContent", (RenderFragment)BuildDadosVerificados);
        tabs.CloseComponent();

        tabs.OpenComponent<RadzenTabsItem>(88);
        tabs.AddComponentParameter(89, "Text", $"Arquivos com erros: {arquivosErros?.Count}");
        tabs.AddComponentParameter(90, "Visible", arquivosErros != null);
        tabs.AddAttribute(91, "ChildContent", (RenderFragment)BuildArquivosErros);
        tabs.CloseComponent();
    }

    /// <summary>
    /// Lays out two lists side by side: one button per verified file on the left, and the rows of
    /// the selected file on the right.
    /// </summary>
    private void BuildDadosVerificados(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenStack>(29);
        builder.AddComponentParameter(30, "Orientation", Orientation.Horizontal);
        builder.AddComponentParameter(31, "Gap", "2rem");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(lists =>
        {
            lists.OpenComponent<RadzenDataList<(FileModel fileModel, List<DadoGeracaoDistribuidaDto>? Data)>>(33);
            lists.AddComponentParameter(34, "Data", arquivosVerificados);
            lists.AddComponentParameter(35, "Density", Density.Compact);
            lists.AddComponentParameter(36, "Template", (RenderFragment<(FileModel fileModel, List<DadoGeracaoDistribuidaDto>? Data)>)(arquivo => button =>
            {
                button.OpenComponent<RadzenButton>(37);
                // Uses reference equality on the lists, so a button shows as selected only when
                // dados is that exact file's list instance.
                button.AddComponentParameter(38, "ButtonStyle", dados == arquivo.Data ? ButtonStyle.Danger : ButtonStyle.Primary);
                button.AddComponentParameter(39, "Size", ButtonSize.ExtraSmall);
                // The click swaps the right-hand list to this file's rows; the EventCallback
                // triggers a re-render afterwards.
                button.AddComponentParameter(40, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => { dados = arquivo.Data; }));
                button.AddComponentParameter(41, "Variant", Variant.Outlined);
                button.AddComponentParameter(42, "Text", arquivo.fileModel.Nome);
                button.CloseComponent();
            }));
            lists.CloseComponent();

            lists.OpenComponent<RadzenDataList<DadoGeracaoDistribuidaDto>>(44);
            // Shows no rows after a new selection until a file button is clicked, because LoadFile
            // resets dados to an empty list.
            lists.AddComponentParameter(45, "Data", dados);
            lists.AddComponentParameter(46, "Density", Density.Compact);
            lists.AddComponentParameter(47, "Template", (RenderFragment<DadoGeracaoDistribuidaDto>)(d => item =>
            {
                item.OpenComponent<RadzenStack>(48);
                item.AddComponentParameter(49, "Orientation", Orientation.Horizontal);
                item.AddComponentParameter(50, "Gap", "1rem");
                item.AddAttribute(51, "ChildContent", (RenderFragment)(texts =>
                {
                    texts.OpenComponent<RadzenText>(52);
                    texts.AddAttribute(53, "ChildContent", (RenderFragment)(text =>
                    {
                        // Fixed labels go through AddMarkupContent, while row values use
                        // AddContent, which renders them as text.
                        text.AddMarkupContent(54, "Instalação: ");
                        text.AddContent(55, d.Instalacao);
                    }));
                    texts.CloseComponent();

                    texts.OpenComponent<RadzenText>(57);
                    texts.AddAttribute(58, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(59, "Período: ");
                        text.AddContent(60, d.PeriodoMes);
                        text.AddContent(61, "/");
                        text.AddContent(62, d.PeriodoAno);
                    }));
                    texts.CloseComponent();

                    texts.OpenComponent<RadzenText>(64);
                    texts.AddAttribute(65, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(66, "Geração: ");
                        text.AddContent(67, d.Geracao);
                        text.AddMarkupContent(68, " KWh");
                    }));
                    texts.CloseComponent();

                    texts.OpenComponent<RadzenText>(70);
                    texts.AddAttribute(71, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(72, "Consumo: ");
                        text.AddContent(73, d.Consumo);
                        text.AddMarkupContent(74, " KWh");
                    }));
                    texts.CloseComponent();

                    texts.OpenComponent<RadzenText>(76);
                    texts.AddAttribute(77, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(78, "Compensado: ");
                        text.AddContent(79, d.Compensacao);
                        text.AddMarkupContent(80, " KWh");
                    }));
                    texts.CloseComponent();

                    texts.OpenComponent<RadzenText>(82);
                    texts.AddAttribute(83, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(84, "Saldo Atual: ");
                        text.AddContent(85, d.SaldoAtual);
                        text.AddMarkupContent(86, " KWh");
                    }));
                    texts.CloseComponent();
                }));
                item.CloseComponent();
            }));
            lists.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing while there are no errors. Otherwise it shows a heading row, then one row
    /// per failed file with the name in a third of the width and the error text in the remaining
    /// two thirds.
    /// </summary>
    private void BuildArquivosErros(RenderTreeBuilder builder)
    {
        if (arquivosErros != null && arquivosErros.Count > 0)
        {
            builder.OpenComponent<RadzenRow>(92);
            builder.AddAttribute(93, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(94);
                // Takes all 12 columns of the grid, so the heading spans the full width.
                row.AddComponentParameter(95, "Size", (int?)12);
                row.AddAttribute(96, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(97);
                    column.AddComponentParameter(98, "TextStyle", TextStyle.H4);
                    column.AddAttribute(99, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(100, "Arquivos com erros");
                    }));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // The same sequence numbers repeat on each pass of the loop, which Blazor accepts
            // because each pass produces the same structure.
            foreach (var arquivoErro in arquivosErros)
            {
                builder.OpenComponent<RadzenRow>(101);
                builder.AddAttribute(102, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(103);
                    // Four of twelve columns for the file name; the error text below takes the
                    // other eight.
                    row.AddComponentParameter(104, "Size", (int?)4);
                    row.AddAttribute(105, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenCard>(106);
                        column.AddComponentParameter(107, "class", "p-2");
                        column.AddAttribute(108, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<RadzenText>(109);
                            card.AddAttribute(110, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(111, arquivoErro.fileModel?.Nome);
                            }));
                            card.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(113);
                    row.AddComponentParameter(114, "Size", (int?)8);
                    row.AddAttribute(115, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenCard>(116);
                        column.AddComponentParameter(117, "class", "p-2");
                        column.AddAttribute(118, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<RadzenText>(119);
                            card.AddAttribute(120, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(121, arquivoErro.erro);
                            }));
                            card.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
