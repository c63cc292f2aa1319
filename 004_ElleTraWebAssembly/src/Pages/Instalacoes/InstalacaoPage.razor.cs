/*
 * Drives a form for creating or editing one installation, plus the list of consuming installations
 * linked to it. OnInitializedAsync loads installation types, then the installation or new-record
 * defaults, then the linked consumers. UF, municipality and CEP lookups fill the address, and the
 * selected UF is held in ufSelecionado. Changes to the consumer list are saved as a whole list
 * through SalvarConsumidoras. Salvar closes the hosting dialog with true, and Sair closes it with
 * false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Localizacao;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Instalacoes
{
    public partial class InstalacaoPage
    {
        InstalacaoDto Instalacao = new();
        Variant variant = Variant.Outlined;
        Variant radVariant = Variant.Outlined;
        Variant buttonVariant;
        /// <summary>
        /// True only for ids above zero, so a new record with id 0 gives false and 7 gives true.
        /// </summary>
        Predicate<int> MostrarId = id => id > 0;

        RadzenPopup popupConsumidoras;

        [Inject]
        public ILocalizacaoManager locManager { get; set; }

        [Inject]
        public ITipoInstalacaoManager tipoInstManager { get; set; }

        [Inject]
        public IInstalacaoManager instalacaoMng { get; set; }

        private LoadingDialog loadingDialog;

        List<UfDto> Ufs;
        List<MunicipioDto> Municipios;

        [Parameter]
        public int InstalacaoId { get; set; }

        [Parameter]
        public int ClienteId { get; set; }

        [Inject]
        IJSRuntime js { get; set; }

        [Inject]
        DialogService radzenDialog { get; set; }

        [Inject]
        NavigationManager Navigation { get; set; }

        [Inject]
        IToastNotification toast { get; set; }

        int? ufSelecionado;
        /// <summary>
        /// Setting a UF starts loading its municipalities and returns without waiting.
        /// CarregarMunicipios refreshes the view itself when it finishes. A null UF maps to 0,
        /// which CarregarMunicipios ignores.
        /// </summary>
        public int? UfSelecionado
        {
            get => ufSelecionado;
            set
            {
                ufSelecionado = value;
                if (value != null)
                {
                    CarregarMunicipios((int)value, true);
                }
                else
                {
                    CarregarMunicipios(value ?? 0, false);
                }
            }
        }

        RadzenDropDown<int?> selectMunicipio;
        int quotaConsumo;

        /// <summary>
        /// Percentage of the generation not yet given to consumers. With no consumers it is 100;
        /// with quotas 30 and 45 it is 100 - 75 = 25.
        /// </summary>
        decimal QuotaRestante
        {
            get
            {
                if (Consumidoras is null || !Consumidoras.Any()) return 100;
                return 100 - Consumidoras.Sum(x => x.Quota);
            }
        }

        /// <summary>
        /// Copies the shared quotaConsumo value onto the given consumer entry.
        /// </summary>
        private void AplicarQuota(ConsumidoraGeradoraDto consumidoraGeradoraDto)
        {
            consumidoraGeradoraDto.Quota = quotaConsumo;
        }
        IEnumerable<TipoInstalacaoDto>? TiposInstalacao;
        int countMunicipios;
        IEnumerable<DadoGeracaoDistribuidaDto> dadosGeracao;
        int countDadosGeracao;
        /// <summary>
        /// Types load first, because for a new installation CarregarTiposInstalacao writes a
        /// default TipoInstalacaoId into Instalacao. CarregarDados keeps that object when
        /// InstalacaoId is 0, so the default survives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await CarregarTiposInstalacao();
            await CarregarDados();
            await CarregarConsumidoras();
        }

        List<ConsumidoraGeradoraDto>? Consumidoras;

        private async Task CarregarConsumidoras()
        {
            try
            {
                var ret = await instalacaoMng.ObterConsumidorasAsync(InstalacaoId);
                if (!ret.Succeeded)
                {
                    await toast.ShowWarning(ret.Messages);
                    return;
                }
                Consumidoras = ret.Data.ToList();
                // Set only after the consumer list has loaded successfully.
                carregou = true;
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        bool carregou;
        bool geradorasModificadas;

        private async Task CarregarDados()
        {
            if (InstalacaoId > 0)
            {
                await CarregarModelo();
            }
            else
            {
                // A new installation is tied to the ClienteId parameter and starts marked as a
                // consumer.
                Instalacao.ClienteId = ClienteId;
                Instalacao.Consumidora = true;
            }
            await CarregarUfs()
                .ContinueWith(async x =>
                {
                    // Runs after the UF list has been fetched. Only a saved installation that has
                    // a municipality gets its UF preselected, falling back to UF 1 when UfId is
                    // null. Going through the property starts the municipality load.
                    if (Instalacao.Id > 0)
                    {
                        if (Instalacao.MunicipioId.HasValue)
                        {
                            UfSelecionado = Instalacao.UfId.GetValueOrDefault(1);
                        }
                    }
                });
        }

        private async Task CarregarModelo()
        {
            try
            {
                var ret = await instalacaoMng.ObterAsync(InstalacaoId);
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async x => await toast.ShowError(x));
                    return;
                }
                // Replaces the whole bound object, so any unsaved edits in the form are discarded.
                Instalacao = ret.Data;
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        private async Task Salvar(bool sairApos = false)
        {
            try
            {
                var ret = await instalacaoMng.SalvarAsync(Instalacao);
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async x => await toast.ShowError(x));
                    return;
                }
                await toast.ShowSuccess("Instalação salva com sucesso!");
                // The dialog is closed with true before the record is reloaded, so the caller can
                // tell a save from Sair.
                if (sairApos)
                {
                    radzenDialog.Close(true);
                }
                // For a new record the id returned by the save becomes InstalacaoId, so the
                // CarregarModelo call below reloads the record that was just created.
                if (InstalacaoId == 0)
                {
                    InstalacaoId = ret.Data;
                }
                await CarregarModelo();
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message ?? "");
            }
        }

        private async Task SalvarConsumidoras()
        {
            try
            {
                // Sends the complete current list; a null list is sent as an empty one.
                SalvarConsumidorasCommand request = new()
                {
                    InstalacaoId = InstalacaoId,
                    Consumidoras = Consumidoras?.ToList() ?? new()
                };
                var ret = await instalacaoMng.SalvarConsumidorasAsync(request);
                if (!ret.Succeeded)
                {
                    await toast.ShowWarning(ret.Messages);
                    return;
                }
                await toast.ShowSuccess("Consumidoras salvas com sucesso!");
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message ?? "");
            }
        }

        private async Task CarregarTiposInstalacao()
        {
            try
            {
                var ret = await tipoInstManager.ObterTodosAsync();
                if (!ret.Succeeded)
                {
                    await toast.ShowWarning(ret.Messages);
                    return;
                }
                TiposInstalacao = ret.Data;
                // Only a new installation gets a default type: the first one returned, whatever
                // order the manager gives.
                if (InstalacaoId == 0 && TiposInstalacao is not null && TiposInstalacao.Count() > 0)
                {
                    Instalacao.TipoInstalacaoId = TiposInstalacao.FirstOrDefault().Id;
                }
            }
            catch (Exception ex)
            {

                await toast.ShowError(ex.Message);
            }
        }

        private async Task CarregarUfs()
        {
            try
            {
                var ret = await locManager.GetUfs();
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => await toast.ShowError(m));
                    return;
                }
                Ufs = ret.Data;
                // UFs are shown sorted by Sigla.
                Ufs = Ufs.OrderBy(x => x.Sigla).ToList();
                // If a UF was already chosen before the list arrived, its municipalities are
                // loaded now.
                if (Ufs is not null && ufSelecionado.HasValue)
                {
                    await CarregarMunicipios((int)ufSelecionado);
                }
                // The refresh goes through InvokeAsync so that it runs on the component's renderer
                // context.
                await InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            }
            catch (Exception ex)
            {

                await toast.ShowError(ex.Message);
            }
        }

        private async Task CarregarMunicipios(int ufId, bool mudouUf = false)
        {
            // A UF id of 0 means no UF, so nothing is fetched and the loading dialog is never
            // opened.
            if (ufId == 0) return;
            //busca todos os municipios do estado selecionado
            try
            {
                // The finally block closes this dialog on every path after it opens, including the
                // early return on failure.
                loadingDialog.Open("Carregando municípios....");
                var ret = await locManager.GetMunicipiosPorUfId(ufId);

                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => await toast.ShowWarning(m));
                    return;
                }
                Municipios = ret.Data;
                // When the chosen UF differs from the one stored on the installation, the
                // municipality is reset to the first one in the new list, or to null if the list
                // is empty.
                if (ufSelecionado != Instalacao.UfId)
                {
                    Instalacao.MunicipioId = Municipios.FirstOrDefault()?.Id;
                }
                await InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            }
            catch (Exception ex)
            {

                await toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }
        }

        private async Task OnCepBlur()
        {
            // Empty CEPs are skipped; otherwise only the digits kept by SoNumeros are sent.
            if (string.IsNullOrEmpty(Instalacao.EndCep)) return;
            try
            {
                var ret = await locManager.BuscarCep(Instalacao.EndCep.SoNumeros());
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => await toast.ShowWarning(m));
                    return;
                }
                var cep = ret.Data;
                if (cep is not null)
                {
                    Instalacao.CepId = cep.Id;
                    Instalacao.MunicipioId = cep.MunicipioId;
                    // Street and district are overwritten only when the lookup returned a
                    // non-empty value, so existing text is kept otherwise.
                    if (!string.IsNullOrEmpty(cep.Logradouro)) Instalacao.EndLogradouro = cep.Logradouro;
                    if (!string.IsNullOrEmpty(cep.Bairro)) Instalacao.EndBairro = cep.Bairro;
                    // The field is set directly rather than through UfSelecionado, so the setter
                    // does not start a second municipality load alongside the one below.
                    ufSelecionado = cep.UfId;
                    // CarregarMunicipios may reset MunicipioId to the first municipality when this
                    // UF differs from Instalacao.UfId. The continuation then puts back the CEP's
                    // municipality if it is in the loaded list.
                    await CarregarMunicipios((int)UfSelecionado).ContinueWith(x =>
                    {
                        var municipio = Municipios.FirstOrDefault(b => b.Id == cep.MunicipioId);
                        if (municipio is not null)
                        {
                            Instalacao.MunicipioId = municipio.Id;
                        }
                    });

                    await InvokeAsync(StateHasChanged);
                    await toast.ShowInfo("O CEP foi encontrado e o endereço preenchido automaticamente.");
                }
            }
            catch (Exception ex)
            {

                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Supplies one page of municipalities to the dropdown. With no UF selected it shows an
        /// empty list and a count of 0.
        /// </summary>
        private async Task LoadDataMunicipios(LoadDataArgs args)
        {
            if (!ufSelecionado.HasValue)
            {
                Municipios = new();
                countMunicipios = 0;
                return;
            }

            BasePagedQuery query = new()
            {
                Ordenacao = args.OrderBy,
                Busca = !string.IsNullOrEmpty(args.Filter) ? $"Nome.Contains(\"{args.Filter}\")" : null,
                Skip = args.Skip,
                Take = args.Top,
            };
            // The UF filter is always put in front of any name filter. With UF 5 and filter Rio
            // the query becomes UfId=5 && Nome.Contains("Rio"); with no filter it is just UfId=5.
            if (ufSelecionado.HasValue)
            {
                if (string.IsNullOrEmpty(query.Busca))
                {
                    query.Busca = $"UfId={ufSelecionado}";
                }
                else
                {
                    query.Busca = $"UfId={ufSelecionado} && {query.Busca}";
                }
            }

            var ret = await locManager.GetMunicipiosPorUfIdPaginados(query);
            if (!ret.Succeeded)
            {
                ret.Messages.ForEach(async m => await toast.ShowError(m));
                return;
            }

            Municipios = ret.Data.Itens.ToList();
            // The total drives the dropdown's paging and is separate from the size of the current
            // page.
            countMunicipios = ret.Data.Total;
        }

        private async Task RemoverGeradora(ConsumidoraGeradoraDto geradora)
        {
            try
            {
                // A null entry only raises a message; nothing is removed or saved.
                if (geradora is null)
                {
                    await toast.ShowError("Selecione uma consumidora para remover.");
                    return;
                }
                // The removal is saved straight away by sending the remaining list.
                Consumidoras.Remove(geradora);
                await SalvarConsumidoras();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Fetches generation data whose Instalacao field equals this installation's
        /// NumeroInstalacao. Only the sort order from the grid is passed on, not Skip or Top.
        /// </summary>
        private async Task LoadDataDadosGeracao(LoadDataArgs args)
        {
            try
            {
                BasePagedQuery query = new()
                {
                    Ordenacao = args.OrderBy,
                    Busca = $"Instalacao == \"{Instalacao.NumeroInstalacao}\""
                };

                var ret = await dadosGeracaoManager.DadosGeracaoPaginadosAsync(query);
                if (!ret.Succeeded)
                {
                    ret.Messages.ForEach(async m => await toast.ShowError(m));
                    return;
                }

                // Newest period first: year descending, then month, so 2024/3 comes before
                // 2023/12, and 2023/12 before 2023/11.
                dadosGeracao = ret.Data.Itens.OrderByDescending(x => x.PeriodoAno).ThenByDescending(x => x.PeriodoMes).ToList();
                countDadosGeracao = ret.Data.Total;
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        [Inject]
        private IDadosGeracaoDistribuidaManager dadosGeracaoManager { get; set; }

        /// <summary>
        /// Opens the dialog with a new entry already linked to this installation as generator. The
        /// offered generation is copied from GeracaoOferecia, using 0 when it is null.
        /// </summary>
        private async Task AdicionarConsumidora()
        {
            var ret = await radzenDialog.OpenAsync<AdicionarConsumidoraDialog>($"Adicionar Consumidora",
                  new Dictionary<string, object>() { { "ConsumidoraGeradora", new ConsumidoraGeradoraDto()
                  {
                      GeradoraId = InstalacaoId,
                      GeradoraGeracaoOferecida = Instalacao.GeracaoOferecia ?? 0
                  } } }, new DialogOptions());

            // Only a returned ConsumidoraGeradoraDto is added and saved; any other result leaves
            // the list unchanged.
            if (ret is ConsumidoraGeradoraDto item)
            {
                Consumidoras.Add(item);
                await SalvarConsumidoras();
                StateHasChanged();
            }
        }

        /// <summary>
        /// The list entry itself is passed to the dialog. When a ConsumidoraGeradoraDto comes back,
        /// the whole list is saved in whatever state its entries hold then.
        /// </summary>
        private async Task EditarConsumidora(ConsumidoraGeradoraDto consumidoraGeradora)
        {
            var ret = await radzenDialog.OpenAsync<AdicionarConsumidoraDialog>($"Editar Consumidora " + consumidoraGeradora.ConsumidoraNumInstalacao,
                  new Dictionary<string, object>() { { "ConsumidoraGeradora", consumidoraGeradora } }, new DialogOptions());

            if (ret is ConsumidoraGeradoraDto)
            {
                await SalvarConsumidoras();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Closes the hosting dialog with false, unlike a save with sairApos, which closes it with
        /// true.
        /// </summary>
        private void Sair()
        {
            radzenDialog?.Close(false);
        }
    }
}
