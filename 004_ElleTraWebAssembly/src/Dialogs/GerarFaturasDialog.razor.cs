/*
 * Code-behind for a Blazor dialog that builds a billing prospect for a chosen month and year, lets
 * the user adjust it, and turns it into invoices. On init it loads the billing wallets and
 * preselects the first one. ObterProspeccao then asks the installation manager for the prospect
 * rows for the selected scope, wallet and period. The user can upload a file through LoadFile. Its
 * bytes go to a callback such as LoadFileCemig, which writes consumption values onto matching
 * rows. BloqueiaGeracao gates GerarFaturamento, which submits only the rows that have no problems.
 * The Load* handlers serve paged, filtered lookups for the scope pickers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Components;
using ElleTra.WebAssembly.Dialogs;
using System.Buffers;
using System.Text;

namespace ElleTra.WebAssembly.Dialogs;

public partial class GerarFaturasDialog
{
    private readonly string styleInputs = "max-width: 6rem;";
    /// <summary>
    /// Month and year of today, zero-padded as "MM/yyyy"; for example, month 7 becomes "07".
    /// </summary>
    private readonly string periodo = DateTime.Today.Month.ToString().PadLeft(2, '0') + "/" +
                               DateTime.Today.Year.ToString().PadLeft(4, '0');

    private IEnumerable<int> meses = Enumerable.Range(1, 12);

    [Inject]
    private IJSRuntime js { get; set; }

    [Inject]
    private DialogService radzenDialog { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private IToastNotification toast { get; set; }

    [Inject]
    public IGrupoClienteManager grupoClienteManager { get; set; }

    [Inject]
    public IClienteManager clienteManager { get; set; }

    [Inject]
    public ITituloManager tituloManager { get; set; }
    [Inject]
    public ICarteiraCobrancaManager carteiraManager { get; set; }

    [Inject]
    public IInstalacaoManager instalacaoManager { get; set; }

    [Inject]
    public IConcessionariaService service { get; set; }
    /// <summary>
    /// Reference period used both for the prospect query and for filtering rows from an uploaded
    /// file; it defaults to the current month and year.
    /// </summary>
    public int MesRef { get; set; } = DateTime.Now.Month;
    public int AnoRef { get; set; } = DateTime.Now.Year;

    /// <summary>
    /// Four selectable years, running from two years before the current one through one year after
    /// it.
    /// </summary>
    private IEnumerable<int> anos = Enumerable.Range(DateTime.Now.Year - 2, 4);
    private LoadingDialog loagingDialog;
    private IEnumerable<CarteiraCobrancaDto> CarteirasCobranca;
    /// <summary>
    /// Stays null until CarregarCarteiras finds at least one wallet, and ObterProspeccao refuses to
    /// run while it is null.
    /// </summary>
    private int? caretiraId;

    private RadzenDataGrid<ItemPropectoCobrancaDto> gridDados;
    private ProspectoCobrancaDto? ProspectoCobrancaDto;
    private decimal valorEntrada;
    private RadzenPopup Popup;
    private bool isLoading = false;
    private double progress = 0;
    private TipoProspeccao tipoProspeccao;
    private IEnumerable<InstalacaoDto>? Instalacoes;
    private int CountInstalacoes;
    private IEnumerable<GrupoClienteDto>? GruposClientes;
    private int CountGruposClientes;
    private IEnumerable<ClienteDto>? Clientes;
    private int CountClientes;
    /// <summary>
    /// Id of the selected group, installation or client, depending on tipoProspeccao; it is sent
    /// as-is, so it is 0 when nothing is picked.
    /// </summary>
    private int idSelecionado = 0;
    /// <summary>
    /// True when there is no prospect, when no row is free of problems, or when any problem-free
    /// row has Consumo of zero or less. For example, rows [ok with 0, problem with 50] block
    /// generation, because the only eligible row has no consumption.
    /// </summary>
    private bool BloqueiaGeracao
    {
        get
        {
            if (ProspectoCobrancaDto == null)
                return true;
            if (ProspectoCobrancaDto.DadosFaturar == null || ProspectoCobrancaDto.DadosFaturar.Where(x => x.Problemas.Count == 0).Count() <= 0)
                return true;

            if (ProspectoCobrancaDto.DadosFaturar.Where(x => x.Problemas.Count == 0).Any(x => x.Consumo <= 0))
                return true;
            return false;
        }
    }
    private string[] allowedExtensions = [".xml", ".xlsx"];
    /// <summary>
    /// 2 GiB cap passed to OpenReadStream; a larger file throws, and LoadFile reports the exception
    /// as an error toast.
    /// </summary>
    private long maxFileSize = 2L * 1024 * 1024 * 1024;
    protected override async Task OnInitializedAsync()
    {
        await CarregarCarteiras();
        await base.OnInitializedAsync();
    }
    /// <summary>
    /// Removes the row from the prospect list, then re-renders the component and reloads the grid
    /// so the removed row disappears.
    /// </summary>
    private async Task RemoverItem(ItemPropectoCobrancaDto item)
    {
        ProspectoCobrancaDto.DadosFaturar.Remove(item);
        await InvokeAsync(StateHasChanged);
        await gridDados.Reload();
        await Task.CompletedTask;
    }
    /// <summary>
    /// On a failed result or an exception, CarteirasCobranca and caretiraId keep their previous
    /// values and only a toast is shown.
    /// </summary>
    private async Task CarregarCarteiras()
    {
        try
        {
            var result = await carteiraManager.ObterTodasAsync();
            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }


            CarteirasCobranca = result.Data;
            if (CarteirasCobranca.Count() > 0)
                caretiraId = CarteirasCobranca.FirstOrDefault().Id;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }
    /// <summary>
    /// Gives every row that has no consumption a random Consumo from 100 to 799 and an Injetado 50
    /// to 98 below it. For example, a draw of 300 and then 60 gives Injetado 240. Rows that already
    /// have a positive Consumo are left unchanged.
    /// </summary>
    private async Task PreencherConsumos()
    {
        var rand = new Random();

        foreach (var item in ProspectoCobrancaDto.DadosFaturar)
        {
            if (item.Consumo <= 0)
            { 
                item.Consumo = rand.Next(100, 800);
                item.Injetado = item.Consumo - rand.Next(50, 99);
            }
        }
    }
    private async Task ObterProspeccao()
    {
        try
        {
            if (!caretiraId.HasValue)
            {
                await toast.ShowWarning("Selecione uma carteira de cobrança.");
                return;
            }
            // The finally block closes this loading dialog on every exit path, including the early
            // return after a failed result.
            loagingDialog.Open("Gerando Prospecção...");
            var result = await instalacaoManager.ObterProspectoFaturasAsync(new ObterProspectoFaturamentoQuery
            {
                TipoProspeccao = tipoProspeccao,
                Id = idSelecionado,
                CarteiraCobrancaId = caretiraId.Value,
                Ano = AnoRef,
                Mes = MesRef
            });

            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }
            ProspectoCobrancaDto = result.Data;
            // Sets the due date to seven days from today, overriding whatever value the server
            // returned.
            ProspectoCobrancaDto.Vencimento = DateOnly.FromDateTime(DateTime.Today.AddDays(7));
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
    /// Reads the uploaded file fully into memory and hands its name and bytes to OnFinish. A null
    /// allowedExt falls back to the default .xml/.xlsx list, and the extension check ignores case.
    /// </summary>
    private async Task LoadFile(InputFileChangeEventArgs args,
        Func<string, byte[], Task> OnFinish,
        string[]? allowedExt = null)
    {
        try
        {
            loagingDialog.Open("Processando arquivo GB CEMIG....");
            if (allowedExt is null)
                allowedExt = allowedExtensions;
            if (allowedExt is not null && !allowedExt.Contains(System.IO.Path.GetExtension(args.File.Name).ToLowerInvariant()))
            {
                await toast.ShowWarning(
                    $"Tipo de arquivo inválido. Tipos de arquivos permitidos: {string.Join(", ", allowedExtensions)}.");
                return;
            }
            if (args.File is not null)
            {

                // Registers the code-page encodings provider, so those encodings can be resolved
                // by any decoding done later in the process.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                isLoading = true;
                var stream = args.File.OpenReadStream(maxFileSize);
                var bufferSize = 1024 * 512;
                // A rented array can be larger than bufferSize, and ReadAsync fills up to the
                // whole array. The array is returned to the pool in finally, so it goes back even
                // when a read throws.
                var buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
                var totalBytesRead = 0L;
                var fileSize = args.File.Size;
                using var ms = new MemoryStream();

                try
                {
                    int bytesRead;
                    while ((bytesRead = await stream.ReadAsync(buffer)) != 0)
                    {
                        totalBytesRead += bytesRead;
                        // Integer percentage, computed before it is stored as a double. For
                        // example, 1,000,000 of 3,000,000 bytes gives 33 rather than 33.3.
                        progress = 100L * totalBytesRead / fileSize;
                        await ms.WriteAsync(buffer, 0, bytesRead);
                    }
                }
                finally
                {
                    ArrayPool<byte>.Shared.Return(buffer);
                    isLoading = false;
                }

                // ToArray copies the whole buffered file, so the callback receives its own array.
                await OnFinish(args.File.Name, ms.ToArray());
            }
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
    /// Applies consumption values parsed from the file by the concessionaire service. A row is
    /// updated when its installation number matches and the file's period equals the dialog's
    /// AnoRef/MesRef. Only Consumo changes; Injetado is left as it was.
    /// </summary>
    private async Task LoadFileCemig(string nome, byte[] bytes)
    {
        try
        {
            var atualizados = 0;
            var result = await service.ObterDadosGeracaoDistribuidaAsync(new FileModel(nome, bytes));
            if (!result.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', result.Messages));
                return;
            }

            foreach (var item in result.Data)
            {

                // Takes the first row with that installation number. If the file lists the same
                // installation and period twice, both entries count and the later value wins.
                var p = ProspectoCobrancaDto.DadosFaturar.FirstOrDefault(x => x.NumeroInstalacao == item.Instalacao);
                if (p is not null && item.PeriodoAno == AnoRef && item.PeriodoMes == MesRef)
                {
                    p.Consumo = item.Consumo;
                    atualizados += 1;
                }

            }
            await toast.ShowInfo(atualizados > 0 ? $"{atualizados} propecto(s) atualizado(s) " : "Nenhum prospecto teve o consumo informado pelo arquivo");
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Sends a new DTO that copies the header fields and only the problem-free rows, so the
    /// displayed list is not modified by the filter.
    /// </summary>
    private async Task GerarFaturamento()
    {
        try
        {
            loagingDialog.Open("Gerando Faturas...");
            var model = new ProspectoCobrancaDto
            {
                AnoRef = ProspectoCobrancaDto.AnoRef,
                MesRef = ProspectoCobrancaDto.MesRef,
                CarteiraCobrancaId = ProspectoCobrancaDto.CarteiraCobrancaId,
                Vencimento = ProspectoCobrancaDto.Vencimento,
                DadosFaturar = ProspectoCobrancaDto.DadosFaturar.Where(x => x.Problemas.Count == 0).ToList()
            };
            var result = await tituloManager.GerarFaturamentoPorProspectoAsync(model);

            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }
            await toast.ShowSuccess("Faturas geradas com sucesso. Você pode acompanhá-las em Financeiro>Títulos");


            // Clearing the prospect empties the grid and makes BloqueiaGeracao true again until a
            // new prospect is fetched.
            ProspectoCobrancaDto = null;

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
    private async Task ImprimirTeste()
    {
        // Calls the page's JavaScript function getGraficoConsumoB64 with an empty first argument
        // and the element key "testeGr".
        await js.InvokeVoidAsync("getGraficoConsumoB64", "", "testeGr");

    }
    /// <summary>
    /// Backslashes are doubled before quotes are escaped; the reverse order would double the
    /// backslashes added for the quotes. For example, a"b becomes a\"b.
    /// </summary>
    private static string EscaparFiltro(string filtro)
        => filtro.Replace("\\", "\\\\").Replace("\"", "\\\"");
    private async Task LoadClientes(LoadDataArgs args)
    {
        try
        {


            // The search text is embedded in a string expression matching Nome or CpfCnpj, and the
            // picker's Top and Skip values are passed through for paging.
            var result = await clienteManager.GetClientesPaginadosAsync(new GetClientesPaginadosQuery
            {
                Busca = args.Filter != null ? $"Nome.Contains(\"{EscaparFiltro(args.Filter)}\") || CpfCnpj.Contains(\"{EscaparFiltro(args.Filter)}\")" : null,
                Ordenacao = args.OrderBy,
                Take = args.Top,
                Skip = args.Skip
            });
            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }
            Clientes = result.Data.Itens;
            // The total count lets the picker size its paging, separately from the current page of
            // items.
            CountClientes = result.Data.Total;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }

    }
    private async Task LoadInstalacoes(LoadDataArgs args)
    {
        try
        {


            // Matches on the installation number or on the owning client's name.
            var result = await instalacaoManager.ObterPaginadosAsync(new BasePagedQuery
            {
                Busca = args.Filter != null ? $"NumeroInstalacao.Contains(\"{EscaparFiltro(args.Filter)}\") || Cliente.Nome.Contains(\"{EscaparFiltro(args.Filter)}\")" : null,
                Ordenacao = args.OrderBy,
                Take = args.Top,
                Skip = args.Skip
            });
            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }
            Instalacoes = result.Data.Itens;
            CountInstalacoes = result.Data.Total;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }

    }
    private async Task LoadGruposClientes(LoadDataArgs args)
    {
        try
        {
            var result = await grupoClienteManager.ObterPaginadosAsync(new BasePagedQuery
            {
                Busca = args.Filter != null ? $"Nome.Contains(\"{EscaparFiltro(args.Filter)}\")" : null,
                Ordenacao = args.OrderBy,
                Take = args.Top,
                Skip = args.Skip
            });
            if (!result.Succeeded)
            {
                await toast.ShowWarning(result.Messages);
                return;
            }
            GruposClientes = result.Data.Itens;
            CountGruposClientes = result.Data.Total;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }

    }

    /// <summary>
    /// Confirm returns null when the dialog is dismissed without an answer, and then nothing
    /// happens. On "Sim", rows with Consumo of zero or less are dropped and the grid is reloaded.
    /// </summary>
    private async Task RemoverConsumosZerados()
    {
        var result = await radzenDialog.Confirm("Deseja remover os consumos zerados?", "Confirma?",
            new ConfirmOptions { OkButtonText = "Sim", CancelButtonText = "Não" });

        if (result.HasValue)
        {
            if (result.Value)
            {
                ProspectoCobrancaDto.DadosFaturar = ProspectoCobrancaDto.DadosFaturar.Where(x => x.Consumo > 0).ToList();
                await gridDados.Reload();
            }
            StateHasChanged();
        }
    }
    private async Task MostrarProblemas(List<string> problemas)
    {
        // Shows the row's problem list in a ListagemDialog, passed as its "Lista" parameter.
        await radzenDialog.OpenAsync<ListagemDialog>
            ("Problemas", new Dictionary<string, object>()
            {
                { "Lista", problemas }
            }, UiConfigs.DialogOptions);
    }

    public string GetPString(TipoProspeccao p)
        => p switch
        {
            TipoProspeccao.Todos => "Todos os Contratos",
            TipoProspeccao.Grupo => "Por Grupo de Cliente",
            TipoProspeccao.Instalacao => "Por Instalação",
            TipoProspeccao.Cliente => "Por Cliente",
            _ => "Todos os Contratos"
        };
    private void Cancelar()
    {
        radzenDialog.Close();
    }
}
