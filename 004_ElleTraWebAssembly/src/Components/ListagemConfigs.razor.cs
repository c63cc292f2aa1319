/*
 * Renders a settings card with two controls: a select bar choosing And ("E") or Or ("OU") between
 * filters, and a dropdown of page sizes from 20 to 100 in steps of 20. Each control writes its
 * choice straight into this component's own Operador or ItensPagina parameter through a
 * ValueChanged lambda. No callback tells the parent about the change, and Blazor overwrites
 * parameters when the parent re-renders, so a parent passing its own values resets these choices.
 */
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen;
using ElleTra.Infra.Client.Services.Notifications;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace ElleTra.WebAssembly.Components;

public class ListagemConfigs : ComponentBase
{
    [Inject] private IJSRuntime js { get; set; } = null!;
    [Inject] private DialogService radzenDialog { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private IToastNotification toast { get; set; }

    /// <summary>
    /// Defaults to Or; the select bar offers only And and Or.
    /// </summary>
    [Parameter]
    public LogicalFilterOperator Operador { get; set; } = LogicalFilterOperator.Or;
    /// <summary>
    /// Defaults to 20, the first option in the dropdown list.
    /// </summary>
    [Parameter]
    public int ItensPagina { get; set; } = 20;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenCard>(0);
        builder.AddComponentParameter(1, "Class", "px-3 py-2");
        builder.AddComponentParameter(2, "MinWidth", "300px");
        builder.AddComponentParameter(3, "Elevation", "3");
        builder.AddComponentParameter(4, "Outlined", "true");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<RadzenStack>(6);
            card.AddComponentParameter(7, "Gap", "2");
            card.AddAttribute(8, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenStack>(9);
                stack.AddComponentParameter(10, "Gap", "1");
                stack.AddAttribute(11, "ChildContent", (RenderFragment)(operatorStack =>
                {
                    operatorStack.OpenComponent<RadzenText>(12);
                    operatorStack.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(14, "Operação entre filtros");
                    }));
                    operatorStack.CloseComponent();
                    operatorStack.AddMarkupContent(15, "\r\n            ");
                    operatorStack.OpenComponent<RadzenSelectBar<LogicalFilterOperator>>(16);
                    operatorStack.AddComponentParameter(17, "Value", Operador);
                    // The callback is created with this as receiver, so the assignment is followed
                    // by a re-render of this component.
                    operatorStack.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<LogicalFilterOperator>(this, (LogicalFilterOperator value) => Operador = value));
                    // Completes the Value, ValueChanged, ValueExpression trio that Blazor two-way
                    // binding uses to identify the bound member.
                    operatorStack.AddComponentParameter(19, "ValueExpression", (Expression<Func<LogicalFilterOperator>>)(() => Operador));
                    operatorStack.AddComponentParameter(20, "Items", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSelectBarItem>(21);
                        // Boxed to object because the item's Value parameter is passed untyped
                        // here.
                        items.AddComponentParameter(22, "Value", (object)LogicalFilterOperator.And);
                        items.AddComponentParameter(23, "Text", "E");
                        items.CloseComponent();
                        items.AddMarkupContent(24, "\r\n                    ");
                        items.OpenComponent<RadzenSelectBarItem>(25);
                        items.AddComponentParameter(26, "Value", (object)LogicalFilterOperator.Or);
                        items.AddComponentParameter(27, "Text", "OU");
                        items.CloseComponent();
                    }));
                    operatorStack.CloseComponent();
                }));
                stack.CloseComponent();
                stack.AddMarkupContent(28, "\r\n        ");
                stack.OpenComponent<RadzenFormField>(29);
                stack.AddComponentParameter(30, "Text", "Registros por Página");
                stack.AddComponentParameter(31, "Class", "mt-2");
                stack.AddComponentParameter(32, "Variant", Variant.Outlined);
                stack.AddAttribute(33, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenDropDown<int>>(34);
                    // Fixed choices; a new array is built on every render.
                    field.AddComponentParameter(35, "Data", new int[] { 20, 40, 60, 80, 100 });
                    field.AddComponentParameter(36, "Value", (object)ItensPagina);
                    // Stores the picked size locally; the parent is not notified.
                    field.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => ItensPagina = value));
                    field.AddComponentParameter(38, "ValueExpression", (Expression<Func<int>>)(() => ItensPagina));
                    field.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
