/*
 * Period-picking dialog that closes with a (start, end) DateOnly tuple. With tipo 1 the chosen
 * Inicio and Fim are returned as they stand; any other value returns the whole calendar month that
 * contains Inicio.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs;

#pragma warning disable CS8618
public partial class SelecionarPeriodoDialog : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }

    /// <summary>
    /// Defaults to 2, so month mode applies unless the markup sets it to 1.
    /// </summary>
    private int tipo = 2;
    private DateOnly Inicio { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly Fim { get; set; } = DateOnly.FromDateTime(DateTime.Today.AddMonths(-1));


    private void Selecionar()
    {
        if(tipo == 1)
        {
            radzenDialog.Close((Inicio, Fim));
        }
        else
        {
            // Fim is ignored here. For example, Inicio on 14 February of a leap year gives 1
            // February to 29 February, because DaysInMonth accounts for leap years.
            var inicio = new DateOnly(Inicio.Year, Inicio.Month, 1);
            var fim = new DateOnly(Inicio.Year, Inicio.Month, DateTime.DaysInMonth(Inicio.Year, Inicio.Month));

            radzenDialog.Close((inicio, fim));
        }
    }
}
#pragma warning restore CS8618
