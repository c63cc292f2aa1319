/*
 * Builds a report request from a user-chosen date range and a set of include flags, sends it
 * through relatorioManager, and hands the returned data to the browser function ImprimirRelatorio.
 * The dates start at thirty days ago through today and can be replaced by preset periods. The
 * change handlers and presets keep DataInicio from falling after DataFim. A failed response shows
 * a warning toast, and any exception shows an error toast.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Features.Relatorios.Queries;
using ElleTra.Application.Models.DTOs.Relatorios;
using ElleTra.Infra.Client.Managers.Relatorios;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;

namespace ElleTra.WebAssembly.Pages.Relatorios;

[Route("/relatorios/relatorio-inadimplencia")]
public partial class RelatorioInadimplenciaPage
{
    // Atributos obrigatórios
    [Inject] IJSRuntime js { get; set; }
    [Inject] DialogService radzenDialog { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] IToastNotification toast { get; set; }

    // Variaveis
    private enum TipoData { Data, Periodo};
    private RadzenDatePicker<DateOnly?> dpInicio;
    private RadzenDatePicker<DateOnly?> dpFim;
    /// <summary>
    /// The default range runs from thirty days before today up to today, both as dates without a
    /// time.
    /// </summary>
    DateOnly? DataInicio { get; set; } = DateOnly.FromDateTime(DateTime.Today.AddDays(-30));
    DateOnly? DataFim { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    private bool incluirCpfCnpj = true;
    private bool incluirEmail = false;
    private bool incluirInstalacao = true;
    private bool incluirTelefone = true;
    
    [Inject]
    IRelatorioManager relatorioManager { get; set; } = null!;

    /// <summary>
    /// A null value is ignored. If the new start falls after the current end, the end moves to that
    /// same day, giving a one-day range. StateHasChanged re-renders so the end picker shows the
    /// moved value.
    /// </summary>
    private void InicioChange(DateTime? value)
    {
        if (value != null)
        {
            var valueDate = DateOnly.FromDateTime(value.Value);
            // Example: end is the 10th and the user picks the 15th as start, so the end becomes
            // the 15th.
            if (DataFim != null && DataFim < valueDate)
            {
                DataFim = DateOnly.FromDateTime(value.Value);
                this.StateHasChanged();
            }
        }
    }


    /// <summary>
    /// Mirrors InicioChange. An end chosen before the current start pulls the start back to the
    /// same day.
    /// </summary>
    private void FimChange(DateTime? value)
    {
        if (value != null)
        {
            var valueDate = DateOnly.FromDateTime(value.Value);
            if (DataInicio != null && DataInicio > valueDate)
            {
                DataInicio = DateOnly.FromDateTime(value.Value);
                this.StateHasChanged();
            }
        }
    }

    private void InicioDateRender(DateRenderEventArgs args)
    {
        if (DataFim.HasValue)
        {
            if (DataFim.Value.ToDateTime(TimeOnly.MaxValue) > args.Date)
            {
                args.Attributes.Add("style", $"");
            }
        }        
    }

    private void FimDateRender(DateRenderEventArgs args)
    {
        if (DataInicio == null || DataFim == null)
        {
            return;
        }
        if (args.Date > DataInicio.Value.ToDateTime(TimeOnly.MinValue))
        {
            if (args.Date < DataInicio.Value.ToDateTime(TimeOnly.MinValue))
            {
                args.Attributes.Add("style", $"backgroud-color: blue");
            }
        }
    }

    private void OnFocusInicio(FocusEventArgs args)
    {
    }

    private void OnFocusFim(FocusEventArgs args)
    {
    }


    /// <summary>
    /// Presets: 1 is the current month so far, 2 is the whole previous month, 3 is the year so far,
    /// and 4 is the whole previous year. Any other value leaves both dates unchanged.
    /// </summary>
    private void AlterarPeriodo(int arg)
    {
        var dataAtual = DateTime.Today;
        switch (arg)
        {
            case 1:
                DataInicio = DateOnly.FromDateTime(new DateTime(dataAtual.Year, dataAtual.Month, 1));
                DataFim = DateOnly.FromDateTime(dataAtual);
                break;
            case 2:
                // AddMonths(-1) rolls January back to December of the prior year. DaysInMonth
                // gives the true last day, so in March of a leap year the range ends on February
                // 29.
                var valor = dataAtual.AddMonths(-1);
                DataInicio = DateOnly.FromDateTime(new DateTime(valor.Year, valor.Month, 1));
                DataFim = DateOnly.FromDateTime(new DateTime(valor.Year, valor.Month, DateTime.DaysInMonth(valor.Year, valor.Month)));
                break;
            case 3:
                DataInicio = DateOnly.FromDateTime(new DateTime(dataAtual.Year, 1, 1));
                DataFim = DateOnly.FromDateTime(dataAtual);
                break;
            case 4:
                var valor1 = dataAtual.AddYears(-1);
                DataInicio = DateOnly.FromDateTime(new DateTime(valor1.Year, 1, 1));
                DataFim = DateOnly.FromDateTime(new DateTime(valor1.Year, 12, 31));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends the filters, stops on an unsuccessful response, and otherwise passes the report data
    /// to JavaScript for printing.
    /// </summary>
    async Task GerarRelatorio()
    {
        try
        {
            // If either date is null, .Value throws, and the catch below turns this into an error
            // toast.
            var filtros = new RelatorioInadimplentesQuery
            {
                DataInicio = DataInicio.Value,
                DataFim = DataFim.Value,
                IncluirCpfCnpj = incluirCpfCnpj,
                IncluirEmail = incluirEmail,
                IncluirInstalacao = incluirInstalacao,
                IncluirTel = incluirTelefone
            };
            var response = await relatorioManager.GerarRelatorioInadimplentesAsync(filtros);
            if (response.Succeeded == false)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }
            // response.Data goes unchanged to the JavaScript function.
            await js.InvokeVoidAsync("ImprimirRelatorio", response.Data);
        }
        catch (Exception ex)
        {
            await toast.ShowError(ex.Message);
        }        
    }
}
