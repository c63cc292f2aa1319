/*
 * Shows a form for a label sheet layout (columns, rows, dividers, margins, barcode and text line
 * heights) and produces PDFs through MediatR queries. The layout object starts with defaults and,
 * during initialization, is replaced by the copy kept in browser local storage under
 * "configEtiqueta". One button sends only the layout to get a template sheet. The other sends the
 * ids of the clients whose CEP has exactly 8 characters to get the labels. A successful result's
 * bytes go to the JavaScript function SaveFile with a timestamped name, and the layout is then
 * written back to storage so the next opening reuses it. A child LoadingDialog, captured by
 * reference when rendered, is shown while a request runs. Clients with a missing or wrong-length
 * CEP are listed as ignored.
 */
using AutoMapper;
using Blazored.LocalStorage;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Features.Clientes.Queries.GerarEtiquetas;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Models;
using ElleTra.Domain.Entities;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ElleTra.WebAssembly.Dialogs
{
    public class EtiquetasDialog : ComponentBase
    {
        /// <summary>
        /// Clients supplied by the parent; every entry counts toward the displayed total, but only
        /// those with an 8-character CEP are sent for label generation.
        /// </summary>
        [Parameter] public List<GetClientesPaginadosResult> devotos { get; set; }
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is only usable after the first
        /// render, which is when the buttons that use it can be clicked.
        /// </summary>
        private LoadingDialog loadingDialog;
        /// <summary>
        /// One shared instance: the numeric inputs mutate it, both queries send it, and
        /// SalvarValores persists it; ObterUltimosValores may swap it for the stored object.
        /// </summary>
        private ConfigEtiqueta configEtiqueta = new ConfigEtiqueta();
        [Inject] private IMapper mapper { get; set; }
        [Inject] private ILocalStorageService storage { get; set; }
        [Inject] private ISender sender { get; set; }
        [Inject] private IToastNotification toast { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Lays out two form columns, the action buttons, the list of ignored clients and the
        /// loading overlay; sequence numbers are fixed literals so the renderer can diff successive
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-sm-12 col-md-6");
            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", "form-label");
            builder.AddContent(8, "Total de etiquetas:");
            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "class", "form-control");
            builder.AddAttribute(11, "readonly", true);
            builder.AddAttribute(12, "type", "number");
            // Counts every client, including invalid-CEP ones: with 10 clients of which 2 have a
            // 7-character CEP, this shows 10 while only 8 ids are sent.
            builder.AddAttribute(13, "value", devotos.Count);
            builder.CloseElement();
            builder.CloseElement();
            // Each field gets its own outer sequence number, which CampoNumerico opens as a region
            // so its inner numbers 0–8 can repeat across fields without clashing.
            CampoNumerico(builder, 14, "Colunas:", configEtiqueta.colunas, v => configEtiqueta.colunas = v);
            CampoNumerico(builder, 15, "Linhas:", configEtiqueta.linhas, v => configEtiqueta.linhas = v);
            CampoNumerico(builder, 16, "Divisória Horz.(mm):", configEtiqueta.espacadorH, v => configEtiqueta.espacadorH = v);
            CampoNumerico(builder, 17, "Divisória Vert.(mm):", configEtiqueta.espacadorV, v => configEtiqueta.espacadorV = v);
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-sm-12 col-md-6");
            CampoNumerico(builder, 20, "Margem Esquerda (mm):", configEtiqueta.margemEsq, v => configEtiqueta.margemEsq = v);
            CampoNumerico(builder, 21, "Margem Direita (mm):", configEtiqueta.margemDir, v => configEtiqueta.margemDir = v);
            CampoNumerico(builder, 22, "Margem Superior (mm):", configEtiqueta.margemSup, v => configEtiqueta.margemSup = v);
            CampoNumerico(builder, 23, "Margem Inferior (mm):", configEtiqueta.margemInf, v => configEtiqueta.margemInf = v);
            CampoNumerico(builder, 24, "Altura Cod Barras (mm):", configEtiqueta.alturaCodBarras, v => configEtiqueta.alturaCodBarras = v);
            CampoNumerico(builder, 25, "Altura linha texto (mm):", configEtiqueta.alturaLinha, v => configEtiqueta.alturaLinha = v);
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-12 mt-2");
            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "btn btn-warning");
            // Creating the callback with this as receiver makes the component re-render after the
            // handler's task finishes.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GerarGabarito));
            builder.AddContent(31, "Gerar Gabarito");
            builder.CloseElement();
            builder.AddMarkupContent(32, " ");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "btn btn-success");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GerarEtiquetas));
            builder.AddContent(36, "Gerar Etiquetas");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col-12");
            if (devotos != null)
            {
                builder.AddMarkupContent(39, "<h3>Esses devotos estão com o CEP inválido e serão ignorados:</h3>");
                // Exact complement of the filter in GerarEtiquetas, so every client appears either
                // in the request or in this list.
                foreach (var devoto in devotos.Where(x => string.IsNullOrEmpty(x.EndCep) || x.EndCep.Length != 8))
                {
                    builder.OpenElement(40, "div");
                    builder.AddContent(41, devoto.Nome);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<LoadingDialog>(42);
            // Stores the rendered LoadingDialog instance so the handlers can call Open and Close
            // on it directly.
            builder.AddComponentReferenceCapture(43, v => loadingDialog = (LoadingDialog)v);
            builder.CloseComponent();
        }

        /// <summary>
        /// Hand-written two-way binding: the int is written into the input with the invariant
        /// culture, and on change the binder parses the text back with the same culture and passes
        /// it to the setter delegate.
        /// </summary>
        private void CampoNumerico(RenderTreeBuilder builder, int sequencia, string rotulo, int valor, Action<int> alterar)
        {
            builder.OpenRegion(sequencia);
            builder.AddMarkupContent(0, " ");
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, "class", "form-label");
            builder.AddContent(3, rotulo);
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "type", "number");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(valor, CultureInfo.InvariantCulture));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, alterar, valor, CultureInfo.InvariantCulture));
            // Tells the renderer that the onchange event updates the value attribute, so the DOM
            // and render tree stay in step after the user types.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Stored settings are loaded before the user can generate anything, so the form and the
        /// queries use the last saved layout.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await ObterUltimosValores();
        }

        /// <summary>
        /// Queues GerarEtiquetas, followed by closing the overlay and saving the settings, onto the
        /// renderer's dispatcher without awaiting it, and opens the overlay right away.
        /// </summary>
        async Task IniciarGeracaoEtiquetas()
        {
            InvokeAsync(async () =>
            {
                await GerarEtiquetas();
                loadingDialog.Close();
                SalvarValores();
            });
            loadingDialog.Open();
        }

        async Task GerarEtiquetas()
        {
            try
            {
                loadingDialog.Open();
                var now = DateTime.Now;
                // Lazily evaluated; the CEP filter only runs when the ids are selected while
                // building the query.
                var query = devotos.Where(x => !string.IsNullOrEmpty(x.EndCep) && x.EndCep.Length == 8);
                // Date parts are not zero-padded, so minute 7 appears as "-7", and two runs in the
                // same minute produce the same name.
                var filename = $"etiquetas_{now.Day}-{now.Month}-{now.Year}_{now.Hour}-{now.Minute}.pdf";
                mapper.Map<List<Cliente>>(devotos);
                IResponse<FileModel> result = await sender.Send(new GerarEtiquetasQuery()
                {
                    Clientes = query.Select(x => x.Id).ToArray(),
                    ConfigEtiqueta = configEtiqueta
                });
                // On failure each message becomes an error toast and the return skips the download
                // and the save; the finally block still closes the overlay.
                if (!result.Succeeded)
                {
                    result.Messages.ForEach(async m => await toast.ShowError(m));
                    return;
                }
                // Hands the PDF bytes and file name to the page's SaveFile JavaScript function to
                // trigger the browser download.
                await js.InvokeVoidAsync("SaveFile", result.Data.Bytes, filename);
                // Settings are persisted only after a successful download, so a failed run leaves
                // the stored layout unchanged.
                await SalvarValores();
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success, early return and exception alike, so the overlay is never left
                // open by this method.
                loadingDialog.Close();
            }
        }

        /// <summary>
        /// Same flow as GerarEtiquetas but sends only the layout, producing a template sheet with a
        /// "gabarito_etiquetas_" file name.
        /// </summary>
        async Task GerarGabarito()
        {
            try
            {
                loadingDialog.Open();
                var now = DateTime.Now;
                var filename = $"gabarito_etiquetas_{now.Day}-{now.Month}-{now.Year}_{now.Hour}-{now.Minute}.pdf";
                IResponse<FileModel> result = await sender.Send(new GerarGabaritoQuery()
                {
                    ConfigEtiqueta = configEtiqueta
                });
                if (!result.Succeeded)
                {
                    result.Messages.ForEach(async m => await toast.ShowError(m));
                    return;
                }
                await js.InvokeVoidAsync("SaveFile", result.Data.Bytes, filename);
                SalvarValores();
            }
            catch (Exception ex)
            {
                toast.ShowError(ex.Message);
            }
            finally
            {
                loadingDialog.Close();
            }
        }

        /// <summary>
        /// Reads the saved layout from local storage; a null result leaves the defaults in place.
        /// </summary>
        async Task ObterUltimosValores()
        {
            try
            {
                var config = await storage.GetItemAsync<ConfigEtiqueta>("configEtiqueta");
                if (config != null)
                {
                    configEtiqueta = config;
                    // Re-renders so the inputs show the loaded values rather than the defaults
                    // drawn before loading finished.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                // Any read or deserialization error is shown as a toast and the current layout is
                // kept.
                toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Overwrites the whole layout under the same key that ObterUltimosValores reads.
        /// </summary>
        async Task SalvarValores()
        {
            try
            {
                await storage.SetItemAsync("configEtiqueta", configEtiqueta);
            }
            catch (Exception ex)
            {
                toast.ShowError(ex.Message);
            }
        }
    }
}
