/*
 * Renders an optional Radzen label and a plain input bound to a decimal Value, then on first
 * render calls the JS function "maskMoney" on that input, using the generated id as a selector.
 * Text committed in the input goes through an onchange binder into the Value setter, which raises
 * ValueChanged only when the number actually differs. Focus calls the JS function "SetFocus" with
 * the same id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Infra.Client.Services.Notifications;
using System.Linq.Expressions;

namespace ElleTra.WebAssembly.Components;

public class CurrencyInput : ComponentBase
{

    [Inject] private IJSRuntime js { get; set; } = null!;
    [Inject] private DialogService radzenDialog { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private IToastNotification toast { get; set; }
    [Parameter]
    public EventCallback<decimal> ValueChanged { get; set; }

    [Parameter]
    public EventCallback<string> LabelChanged { get; set; }

    [Parameter]
    public string Label { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; }
    /// <summary>
    /// Generated once per instance; it links the label's Component target, the input's id and Name,
    /// and the "#"+id selector used by JS.
    /// </summary>
    private string id = Guid.NewGuid().ToString();

    [Parameter]
    public string CssClass { get; set; } = "rz-textbox";

    [Parameter]
    public bool FocusOnLoad { get; set; } = false;

    private decimal _value = 0;
    [Parameter]
    public decimal Value
    {
        get => _value;
        set
        {
            // Skipping equal values keeps a parent that echoes the value back through the
            // parameter from raising ValueChanged again.
            if(_value == value)
            {
                return;
            }
            _value = value;
            // Not awaited, so the setter returns before the parent's handler finishes.
            ValueChanged.InvokeAsync(value);
        }
    }

    public void Focus() => js.InvokeVoidAsync("SetFocus", $"{id ?? ""}");

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await js.InvokeVoidAsync("maskMoney", "#" + id);

            if (FocusOnLoad)
            {
                await Task.Delay(100);
                Focus();
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenComponent<RadzenLabel>(0);
            builder.AddComponentParameter(1, "Text", Label);
            builder.AddComponentParameter(2, "Component", id);
            builder.CloseComponent();
        }
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "id", id);
        // Blazor keeps the last of same-named attributes, so the Name, class, value and onchange
        // added after this override captured ones, while a captured id replaces the generated one.
        builder.AddMultipleAttributes(5, AdditionalAttributes);
        builder.AddAttribute(6, "Name", id);
        builder.AddAttribute(7, "class", CssClass);
        builder.AddAttribute(8, "value", BindConverter.FormatValue(Value, culture: null));
        // Converts the input text to decimal with the current culture and assigns it through
        // Value, so ValueChanged fires from here too.
        builder.AddAttribute<ChangeEventArgs>(9, "onchange", EventCallback.Factory.CreateBinder(this, (decimal value) => Value = value, Value, culture: null));
        // Marks value as changed by the browser, so diffing compares against what the user typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
