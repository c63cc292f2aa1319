/*
 * Shows a pill badge with the chosen range and two buttons, where the calendar button toggles a
 * Radzen popup anchored to it holding inline start and end pickers plus confirm and clear buttons.
 * Picks go through SetStartDate and SetEndDate, which keep start not after end, while the
 * DateRender handlers shade days from start onward and up to end. Save sends a PeriodoData, with
 * the end defaulting to the start, via ChangedCallback and closes the popup; Clear nulls both
 * dates and sends null. The popup and button references come from reference capture during
 * rendering, so toggling works only after the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Components;

public class DateRangePicker : ComponentBase
{

    [Inject] private IJSRuntime js { get; set; } = null!;
    [Inject] private DialogService radzenDialog { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private IToastNotification toast { get; set; }
    public bool EditMode { get; set; } = false;
    /// <summary>
    /// Filled by reference capture on the calendar button and used as the popup's anchor element.
    /// </summary>
    private Radzen.Blazor.RadzenButton btnAbrir = null!;
    private Radzen.Blazor.RadzenDatePicker<DateOnly> startDatePicker = null!;
    private Radzen.Blazor.RadzenDatePicker<DateOnly> endDatePicker = null!;

    [Parameter]
    public PeriodoData? Periodo { get; set; }
    [Parameter]
    public EventCallback<PeriodoData?> ChangedCallback { get; set; }

    private DateOnly? _startDate = null;
    [Parameter]
    public DateOnly? StartDate
    {
        get => _startDate;
        set
        {
            if (_startDate != value)
                _startDate = value;
        }
    }

    [Parameter]
    public DateOnly? EndDate { get; set; } = null;

    public void ToggleEditMode()
    {
        // Not awaited; needs both popup and btnAbrir captured, which happens in BuildRenderTree.
        popup.ToggleAsync(btnAbrir.Element);
    }

    private void Save()
    {
        // A null start sends null; with start on day 5 and no end, the callback gets Inicio and
        // Fim both day 5.
        ChangedCallback.InvokeAsync(StartDate is null ? null : new()
        {
            Inicio = StartDate.Value,
            Fim = EndDate ?? StartDate.Value
        });
        // Runs right after the unawaited callback, so the popup closes without waiting for the
        // parent.
        ToggleEditMode();
    }

    private void StartDateRender(DateRenderEventArgs args)
    {
        if (!StartDate.HasValue)
            return;


        // Example: start on day 10 shades day 10 and every later day shown in the start calendar.
        if (DateOnly.FromDateTime(args.Date) >= StartDate.Value)
        {
            args.Attributes.Add("style", "background-color: #A4C4FC;");
        }
    }

    private void EndDateRender(DateRenderEventArgs args)
    {
        if (!EndDate.HasValue)
            return;

        // Mirror of StartDateRender: with end on day 20, days up to and including 20 are shaded in
        // the end calendar.
        if (DateOnly.FromDateTime(args.Date) <= EndDate.Value)
        {
            args.Attributes.Add("style", "background-color: #A4C4FC;");
        }
    }

    private void SetStartDate(DateOnly? date)
    {
        StartDate = date;
        // Example: end on day 5, picking start day 8 moves end to day 8 so the range stays
        // ordered.
        if (EndDate is not null && StartDate > EndDate)
        {
            EndDate = StartDate;
        }
        StateHasChanged();
    }

    private void SetEndDate(DateOnly? date)
    {
        EndDate = date;
        // Example: start on day 8, picking end day 5 pulls start back to day 5.
        if (StartDate is not null && StartDate > EndDate)
        {
            StartDate = EndDate;
        }
        StateHasChanged();
    }

    private void Clear()
    {
        StartDate = null;
        EndDate = null;
        // Sends null without closing the popup, unlike Save.
        ChangedCallback.InvokeAsync(null);
        StateHasChanged();
    }

    Radzen.Blazor.RadzenPopup popup = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Runs after the first parameter set, so a Periodo passed by the parent is replaced by a
        // one-day range for today until parameters are set again.
        Periodo = new()
        {
            Inicio = DateOnly.FromDateTime(DateTime.Today),
            Fim = DateOnly.FromDateTime(DateTime.Today)
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style type=\"text/css\">\r\n    .my-popup {\r\n        display: none;\r\n        position: absolute;\r\n        overflow: hidden;\r\n        height: 360px;\r\n        width: 600px;\r\n        border: var(--rz-panel-border);\r\n        background-color: var(--rz-panel-background-color);\r\n        box-shadow: var(--rz-panel-shadow);\r\n        border-radius: var(--rz-border-radius)\r\n    }\r\n</style>\r\n\r\n");
        builder.OpenComponent<RadzenStack>(1);
        builder.AddComponentParameter(2, "Orientation", Orientation.Horizontal);
        builder.AddComponentParameter(3, "Gap", "2em");
        builder.AddComponentParameter(4, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(5, "JustifyContent", JustifyContent.Center);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(outer =>
        {
            outer.OpenComponent<RadzenBadge>(7);
            // Badge stays hidden until a start date exists and opens the popup when clicked.
            outer.AddComponentParameter(8, "Visible", StartDate.HasValue);
            outer.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEditMode));
            outer.AddComponentParameter(10, "IsPill", true);
            // A null end yields null, which concatenation treats as empty, so with only a start
            // the text ends in "-".
            outer.AddComponentParameter(11, "Text", StartDate?.ToString("dd/MM/yyyy") + "-" + EndDate?.ToString("dd/MM/yyyy"));
            outer.CloseComponent();
            outer.AddMarkupContent(12, "\r\n    ");
            outer.OpenComponent<RadzenStack>(13);
            outer.AddComponentParameter(14, "Orientation", Orientation.Horizontal);
            outer.AddComponentParameter(15, "Gap", "2");
            outer.AddComponentParameter(16, "AlignItems", AlignItems.Center);
            outer.AddAttribute(17, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(18);
                buttons.AddComponentParameter(19, "Size", ButtonSize.Small);
                buttons.AddComponentParameter(20, "Icon", "calendar_month");
                buttons.AddComponentParameter(21, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEditMode));
                buttons.AddComponentReferenceCapture(22, value => btnAbrir = (RadzenButton)value);
                buttons.CloseComponent();
                buttons.AddMarkupContent(23, "\r\n        ");
                buttons.OpenComponent<RadzenButton>(24);
                buttons.AddComponentParameter(25, "Size", ButtonSize.Small);
                buttons.AddComponentParameter(26, "Icon", "cancel");
                // Clears both dates and notifies the parent without opening the popup.
                buttons.AddComponentParameter(27, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                buttons.CloseComponent();
            }));
            outer.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\r\n\r\n");
        builder.OpenComponent<Radzen.Blazor.RadzenPopup>(29);
        builder.AddComponentParameter(30, "Lazy", true);
        builder.AddComponentParameter(31, "Style", "display:none;position:absolute;padding:5px;border:var(--rz-panel-border);background-color:var(--rz-panel-background-color);");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(popupContent =>
        {
            popupContent.OpenComponent<RadzenCard>(33);
            popupContent.AddAttribute(34, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenStack>(35);
                card.AddComponentParameter(36, "Gap", "2em");
                card.AddAttribute(37, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<RadzenStack>(38);
                    stack.AddComponentParameter(39, "Orientation", Orientation.Horizontal);
                    stack.AddAttribute(40, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(41);
                        fields.AddComponentParameter(42, "Text", "Início");
                        fields.AddAttribute(43, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateOnly>>(44);
                            field.AddComponentParameter(45, "Inline", true);
                            field.AddComponentParameter(46, "DateRender", (Action<DateRenderEventArgs>)StartDateRender);
                            // Boxed as object because the picker's parameter is DateOnly while
                            // StartDate is nullable; null shows no selection.
                            field.AddComponentParameter(47, "Value", (object)StartDate);
                            // Reads args.Value directly, so it relies on Change carrying a date,
                            // and drops the time part when converting.
                            field.AddComponentParameter(48, "Change", EventCallback.Factory.Create<DateTime?>(this, (DateTime? args) => SetStartDate(DateOnly.FromDateTime(args.Value))));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();
                        fields.AddMarkupContent(49, "\r\n                ");
                        fields.OpenComponent<RadzenFormField>(50);
                        fields.AddComponentParameter(51, "Text", "Fim");
                        fields.AddAttribute(52, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateOnly>>(53);
                            field.AddComponentParameter(54, "Inline", true);
                            field.AddComponentParameter(55, "DateRender", (Action<DateRenderEventArgs>)EndDateRender);
                            field.AddComponentParameter(56, "Value", (object)EndDate);
                            // Same conversion as the start picker, routed through SetEndDate to
                            // keep the order rule.
                            field.AddComponentParameter(57, "Change", EventCallback.Factory.Create<DateTime?>(this, (DateTime? args) => SetEndDate(DateOnly.FromDateTime(args.Value))));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();
                    }));
                    stack.CloseComponent();
                    stack.AddMarkupContent(58, "\r\n            ");
                    stack.OpenComponent<RadzenStack>(59);
                    stack.AddComponentParameter(60, "Orientation", Orientation.Horizontal);
                    stack.AddComponentParameter(61, "JustifyContent", JustifyContent.Stretch);
                    stack.AddAttribute(62, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<RadzenButton>(63);
                        actions.AddComponentParameter(64, "Icon", "check");
                        // Confirms the range, notifies the parent and closes the popup.
                        actions.AddComponentParameter(65, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                        actions.CloseComponent();
                        actions.AddMarkupContent(66, "\r\n                ");
                        actions.OpenComponent<RadzenButton>(67);
                        actions.AddComponentParameter(68, "Icon", "cancel");
                        actions.AddComponentParameter(69, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                        actions.CloseComponent();
                    }));
                    stack.CloseComponent();
                }));
                card.CloseComponent();
            }));
            popupContent.CloseComponent();
        }));
        // Captures the popup so ToggleEditMode can open and close it.
        builder.AddComponentReferenceCapture(70, value => popup = (Radzen.Blazor.RadzenPopup)value);
        builder.CloseComponent();
    }
}
