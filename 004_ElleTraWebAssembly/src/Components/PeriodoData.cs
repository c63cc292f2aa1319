/*
 * Holds a day range as two DateOnly values, start in Inicio, end in Fim.
 */
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Components;

public struct PeriodoData
{
    public DateOnly Inicio { get; set; }
    public DateOnly Fim { get; set; }
}
