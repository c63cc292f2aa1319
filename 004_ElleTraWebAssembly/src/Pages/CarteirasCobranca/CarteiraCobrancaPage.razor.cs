/*
 * A Blazor page that loads the bank and account lists and one billing-wallet record, lets the user
 * edit the record, and checks the required fields for its charge type before saving through the
 * wallet manager. OnInitializedAsync runs CarregarBancos, CarregarContas and then CarregarModel.
 * CarregarModel either fetches the existing record by CarteiraCobrancaId or builds a new default
 * one. Logo and EFI certificate uploads pass through LoadFile, which reads the browser file into
 * memory and hands its name and bytes to a callback that sends them to the server. After each
 * successful change on the server, the model is reloaded. CarteiraCobranca is the shared state
 * that ItensEspecie, MostrarAbaCertificado and the save checks read, so they depend on
 * CarregarModel having set it.
 */
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using ElleTra.WebAssembly.Dialogs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Radzen;
using System.Buffers;
using System.IO;

using ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook;
using ElleTra.Application.Models;
using ElleTra.Application.Models.Requests.PagPix;

namespace ElleTra.WebAssembly.Pages.CarteirasCobranca;

public partial class CarteiraCobrancaPage : ComponentBase
{
    /// <summary>
    /// Used only in OnAfterRenderAsync, to call the page's "MaskAll" script function.
    /// </summary>
    [Inject] private IJSRuntime js { get; set; }
    [Inject] public ICarteiraCobrancaManager carteiraCobManager { get; set; }
    [Inject] public IBancoManager bancoManager { get; set; }
    [Inject] public IContaManager contaManager { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    /// <summary>
    /// This is the instance that every load, save, logo, certificate and webhook-related wallet
    /// call in this class goes through.
    /// </summary>
    [Inject] public ICarteiraCobrancaManager manager { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }
    [CascadingParameter] public LoadingDialog loadingDialog { get; set; }
    private Radzen.Variant variant = Radzen.Variant.Outlined;
    private bool isLoading;
    /// <summary>
    /// Whole-number upload percentage written by LoadFile during reading, alongside isLoading.
    /// </summary>
    private double progress;
    /// <summary>
    /// Valor is a two-character code: two spaces stands for the "Não Permitir" choice, and "01" to
    /// "06" are installment counts.
    /// </summary>
    private List<ItemDropDown<string>> QuantidadesParcelas = new List<ItemDropDown<string>>()
    {
        new ItemDropDown<string>() { Valor = "  ", Texto = "Não Permitir" },
        new ItemDropDown<string>() { Valor = "01", Texto = "01" },
        new ItemDropDown<string>() { Valor = "02", Texto = "02" },
        new ItemDropDown<string>() { Valor = "03", Texto = "03" },
        new ItemDropDown<string>() { Valor = "04", Texto = "04" },
        new ItemDropDown<string>() { Valor = "05", Texto = "05" },
        new ItemDropDown<string>() { Valor = "06", Texto = "06" }
    };

    /// <summary>
    /// Built once per component instance from the Sicoob fine-type dictionary, with each key
    /// becoming Valor and each value becoming Texto.
    /// </summary>
    private List<ItemDropDown<int>> TiposMulta = OpcoesTitulos.TiposMultaSicoob.Select(x => new ItemDropDown<int> { Valor = x.Key, Texto = x.Value }).ToList();

    /// <summary>
    /// Same mapping as TiposMulta, applied to the Sicoob late-interest types.
    /// </summary>
    private List<ItemDropDown<int>> TiposJurosMora = OpcoesTitulos.TiposJurosMoraSicoob.Select(x => new ItemDropDown<int> { Valor = x.Key, Texto = x.Value }).ToList();

    /// <summary>
    /// A code and description pair used as an option for the title-species choice.
    /// </summary>
    private class ItemEspecie
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }

    /// <summary>
    /// A generic value and label pair for the drop-down lists above.
    /// </summary>
    private class ItemDropDown<T>
    {
        public T Valor { get; set; }
        public string Texto { get; set; }
    }

    /// <summary>
    /// Rebuilt on every read from the current TipoCobranca. BradescoBoleto gives the Bradesco
    /// species and SicoobApiBoleto gives the Sicoob species. Any other type gives an empty list, so
    /// changing the type switches the options immediately.
    /// </summary>
    private List<ItemEspecie> ItensEspecie
    {
        get
        {
            if (CarteiraCobranca.TipoCobranca == TipoCobranca.BradescoBoleto)
            {
                return OpcoesTitulos.EspeciesBradesco.Select(x => new ItemEspecie { Codigo = x.Key, Descricao = x.Value }).ToList();
            }
            else if (CarteiraCobranca.TipoCobranca == TipoCobranca.SicoobApiBoleto)
            {
                return OpcoesTitulos.EspeciesSicoob.Select(x => new ItemEspecie { Codigo = x.Key, Descricao = x.Value }).ToList();
            }
            else
            {
                return new List<ItemEspecie>();
            }
        }
    }

    /// <summary>
    /// Only on the first render, the masking script is invoked once the inputs exist in the DOM;
    /// the returned task is not awaited before delegating to the base.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender == true)
        {
            js.InvokeVoidAsync("MaskAll");
        }
        return base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Filled by CarregarBancos; it keeps its previous contents if that call fails.
    /// </summary>
    private List<BancoDto> bancos = new List<BancoDto>();

    /// <summary>
    /// Filled by CarregarContas; it keeps its previous contents if that call fails.
    /// </summary>
    private List<ContaDto> contas = new List<ContaDto>();

    public CarteiraCobrancaDto CarteiraCobranca { get; set; }

    /// <summary>
    /// Zero means a new wallet. Salvar replaces zero with the id returned by the first successful
    /// save.
    /// </summary>
    [Parameter] public int CarteiraCobrancaId { get; set; }

    /// <summary>
    /// Each loader catches its own errors and shows a toast, so a failure in one does not stop the
    /// next. The explicit StateHasChanged re-renders once all three have run.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            await CarregarBancos();
            await this.CarregarContas();
            await CarregarModel();
            StateHasChanged();
        }
        catch (Exception ex)
        {
            toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Any value above zero loads the stored record for editing. Zero or less builds a fresh DTO.
    /// On a failed or empty response a warning is shown and CarteiraCobranca keeps whatever value
    /// it had before.
    /// </summary>
    private async Task CarregarModel()
    {
        try
        {
            if (CarteiraCobrancaId > 0)
            {
                var req = await manager.GetAddEditModelByIdAsync(CarteiraCobrancaId);

                if (!req.Succeeded)
                {
                    await toast.ShowWarning(string.Join('\n', req.Messages));
                    return;
                }

                if (req.Data == null)
                {
                    await toast.ShowWarning("Erro ao carregar carteira de cobrança.");
                    return;
                }

                CarteiraCobranca = req.Data;
            }
            else
            {
                // Defaults for a new wallet: the charge type is Sicoob API boleto and the title
                // species is "DM", which is one of the codes the species list may offer for that
                // type.
                CarteiraCobranca = new CarteiraCobrancaDto();
                CarteiraCobranca.TipoCobranca = TipoCobranca.SicoobApiBoleto;
                CarteiraCobranca.EspecieTitulo = "DM";
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Replaces bancos only when the response succeeds. Otherwise the server messages are shown as
    /// a warning.
    /// </summary>
    private async Task CarregarBancos()
    {
        try
        {
            var req = await bancoManager.GetAllAsync();

            if (!req.Succeeded)
            {
                await toast.ShowWarning(req.Messages);
                return;
            }

            bancos = req.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Same pattern as CarregarBancos, for the destination-account list.
    /// </summary>
    private async Task CarregarContas()
    {
        try
        {
            var req = await contaManager.ObterTodosAsync();

            if (!req.Succeeded)
            {
                await toast.ShowWarning(req.Messages);
                return;
            }

            contas = req.Data;
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// The size cap in bytes (2^31, that is 2 GiB) given to OpenReadStream; a read past it fails,
    /// and the catch in LoadFile reports that failure.
    /// </summary>
    long maxFileSize = 2147483648;

    /// <summary>
    /// Compared against the file extension after lower-casing, so ".PFX" matches ".pfx".
    /// </summary>
    string[] formatosCertificados = new[] { ".p12", ".key", ".pfx" };

    /// <summary>
    /// Rejects the file when allowedExt is given and does not list its extension; a null allowedExt
    /// accepts any type. The file is then read in chunks into a MemoryStream, updating progress as
    /// it goes, and only after the whole file has been read does OnFinish receive the name and a
    /// byte array copy.
    /// </summary>
    private async Task LoadFile(InputFileChangeEventArgs args, Func<string, byte[], Task> OnFinish, string[] allowedExt = null)
    {
        try
        {
            if (allowedExt != null && !allowedExt.Contains(Path.GetExtension(args.File.Name).ToLowerInvariant()))
            {
                await toast.ShowWarning("Tipo de arquivo inválido. Tipos de arquivos permitidos: " + string.Join(", ", allowedExt) + ".");
                return;
            }

            if (args.File != null)
            {
                isLoading = true;
                var stream = args.File.OpenReadStream(maxFileSize);

                var bufferSize = 1024 * 512;
                // The buffer comes from the shared pool and may be larger than 512 KB; each read
                // fills at most its length.
                var buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
                var totalBytesRead = 0L;
                var fileSize = args.File.Size;

                using (var ms = new MemoryStream())
                {
                    try
                    {
                        int bytesRead;
                        while ((bytesRead = await stream.ReadAsync(buffer)) != 0)
                        {
                            totalBytesRead += bytesRead;
                            // Integer division yields whole percentages. For example, 524,288
                            // bytes read of 2,000,000 gives 52,428,800 / 2,000,000 = 26. An empty
                            // file never enters the loop, so there is no division by zero.
                            progress = (100L * totalBytesRead) / fileSize;
                            await ms.WriteAsync(buffer, 0, bytesRead);
                        }
                    }
                    finally
                    {
                        // Running in finally returns the pooled buffer and clears isLoading even
                        // if a read throws.
                        ArrayPool<byte>.Shared.Return(buffer);
                        isLoading = false;
                    }

                    await OnFinish(args.File.Name, ms.ToArray());
                }
            }
        }
        catch (Exception ex)
        {
            toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Sends the uploaded image for the current wallet id. On success it reloads the model so the
    /// page shows what was stored. The server's first message is preferred over the default text.
    /// </summary>
    private async Task LoadFileLogoBoleto(string nomeArquivo, byte[] buffer)
    {
        try
        {
            var ret = await manager.EditLogoBoleto(new EditLogoBoletoCommand()
            {
                Bytes = buffer,
                Nome = nomeArquivo,
                CatCobId = CarteiraCobrancaId
            });

            if (!ret.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', ret.Messages));
                return;
            }

            await CarregarModel();
            await toast.ShowSuccess(ret.Messages.FirstOrDefault() ?? "Imagem de fundo alterada com sucesso!");
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Same flow as LoadFileLogoBoleto for the EFI certificate, plus a reminder that the
    /// certificate password may also need filling in.
    /// </summary>
    private async Task LoadFileCertificadoEfi(string nomeArquivo, byte[] buffer)
    {
        try
        {
            var ret = await manager.EditCertificadoEfi(new AddEditCertificadoEfiCommand()
            {
                Bytes = buffer,
                Nome = nomeArquivo,
                CatCobId = CarteiraCobrancaId
            });

            if (!ret.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', ret.Messages));
                return;
            }

            await CarregarModel();
            await toast.ShowSuccess(ret.Messages.FirstOrDefault() ?? "Certificado EFI alterado com sucesso!");
            await toast.ShowInfo("Não esqueça de informar a senha do certificado caso o mesmo possua uma");
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Runs the checks in order and stops at the first that fails with a warning. It then saves,
    /// adopts the new id, reloads, and closes the dialog with true only when sair is set.
    /// </summary>
    private async Task Salvar(bool sair = false)
    {
        try
        {
            // An empty password is sent as null rather than as an empty string.
            if(CarteiraCobranca.SenhaCertificado == string.Empty)
            {
                CarteiraCobranca.SenhaCertificado = null;
            }

            if (string.IsNullOrEmpty(CarteiraCobranca.Nome))
            {
                await toast.ShowWarning("O nome da carteira de cobrança deve ser informado.");
                return;
            }

            // Null and 0 both count as no destination account chosen.
            if(CarteiraCobranca.DestinoContaId == null || CarteiraCobranca.DestinoContaId == 0)
            {
                await toast.ShowWarning("Uma conta de destino deve ser informada para a carteira cobrança.");
                return;
            }

            // Matches on the enum name, case-insensitively. Every type whose name contains
            // "boleto" must pass the checks below before saving; those of the fields that the page
            // shows for Bradesco alone apply to Bradesco. Sicoob's calls read its Conta Corrente.
            var bradesco = CarteiraCobranca.TipoCobranca == TipoCobranca.BradescoBoleto;
            if (CarteiraCobranca.TipoCobranca.ToString().ToLower().Contains("boleto"))
            {
                if (bradesco && !CarteiraCobranca.TipoRemessa.HasValue)
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar o tipo de remessa na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && !CarteiraCobranca.TipoRetorno.HasValue)
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar o tipo de retorno na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && string.IsNullOrEmpty(CarteiraCobranca.Convenio))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar o Convênio na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && string.IsNullOrEmpty(CarteiraCobranca.Carteira))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve preencher o campo Carteira na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && string.IsNullOrEmpty(CarteiraCobranca.Cedente))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar a Cedente na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && string.IsNullOrEmpty(CarteiraCobranca.Agencia))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar a Agência na guia 'Configurações Boleto'.");
                    return;
                }

                if (string.IsNullOrEmpty(CarteiraCobranca.ContaCorrente))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar a Conta Corrente na guia 'Configurações Boleto'.");
                    return;
                }

                if (bradesco && string.IsNullOrEmpty(CarteiraCobranca.ContaCorrenteDv))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar a Conta Corrente DV na guia 'Configurações Boleto'.");
                    return;
                }

                if (string.IsNullOrEmpty(CarteiraCobranca.NomeEmpresa))
                {
                    await toast.ShowWarning("Para uma carteira de cobrança do tipo BoletoProposta você deve informar o Nome Empresa na guia 'Configurações Boleto'.");
                    return;
                }

                // Reached only when NomeEmpresa is non-empty. For example, a 31-character name is
                // rejected and its length of 31 is shown.
                if (CarteiraCobranca.NomeEmpresa.Length > 30)
                {
                    await toast.ShowWarning($"O campo Nome Empresa na guia deve ter no máximo 30 caracteres. Tamanho atual: {CarteiraCobranca.NomeEmpresa.Length}. Tente abreviar se possível.");
                    return;
                }
            }

            // For a new wallet, ret.Data holds the id assigned by the server.
            var ret = await manager.SaveAsync(CarteiraCobranca);

            if (!ret.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', ret.Messages));
                return;
            }

            await toast.ShowSuccess("Carteira de Cobrança salva com sucesso!");

            // Adopting the new id makes the following CarregarModel fetch the saved record instead
            // of building a new default one. It also lets uploads and the certificate tab use a
            // real id.
            if (CarteiraCobrancaId == 0)
            {
                CarteiraCobrancaId = ret.Data;
            }

            await CarregarModel();

            if (sair)
            {
                radzenDialog.Close(true);
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Waits until the webhooks dialog closes, then reloads the model whatever the dialog returned.
    /// </summary>
    private async Task AbrirWebhooksDialog()
    {
        await radzenDialog.OpenAsync<WebhooksDialog>($"Webhooks de {CarteiraCobranca.Nome}",
                new Dictionary<string, object>()
                {
                    {nameof(WebhooksDialog.CarteiraCobrancaId),CarteiraCobrancaId}
                }, UiConfigs.DialogOptions);

        await CarregarModel();
    }

    /// <summary>
    /// Opens the webhook setup dialog with a command carrying the wallet id, the EFI Pix key, and a
    /// callback URL formed from the app's base URI plus the Pix webhook route.
    /// </summary>
    private async Task ConfigurarWebhook()
    {
        try
        {
            // Only a result that is the boolean true triggers a reload.
            var sucesso = await radzenDialog.OpenAsync<ConfigurarWebhookDialog>($"Configurar Webhook", new Dictionary<string, object>()
            {
                { "Command", new ConfigWebhookCommand()
                {
                    CarteiraCobrancaId = CarteiraCobrancaId,
                    Chave = CarteiraCobranca.EFIChavePix,
                    WebhookURL = $"{Navigation.BaseUri}{WebhooksRoutes.PixWebhook}"
                } }
            }, UiConfigs.DialogOptions);

            if (sucesso is bool confirmado && confirmado)
            {
                await CarregarModel();
            }
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Closing with false tells whoever opened this dialog that nothing was saved-and-closed.
    /// </summary>
    private void Sair()
    {
        radzenDialog.Close(false);
    }

    /// <summary>
    /// Hidden until the wallet has been saved (id 0). After that it is shown only for the Sicoob
    /// API boleto, Sicoob Pix and EFI Pix charge types.
    /// </summary>
    private bool MostrarAbaCertificado
    {
        get
        {
            if (this.CarteiraCobrancaId == 0)
            {
                return false;
            }

            return this.CarteiraCobranca.TipoCobranca switch
            {
                TipoCobranca.SicoobApiBoleto => true,
                TipoCobranca.SicoobPix => true,
                TipoCobranca.EfiPix => true,
                _ => false
            };
        }
    }
}
