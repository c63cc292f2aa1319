/*
 * Edits one bank record inside a Radzen dialog. On initialization it either fetches the record by
 * BancoId through the bank manager or starts a blank BancoDto, and until Banco is set the render
 * shows only a loading indicator. The form binds the ID, name, site and code fields to Banco,
 * shows the stored logo or a placeholder, and lets the user pick a new logo file that is read into
 * Banco.FileModel. Submitting saves Banco through the manager and closes the dialog with true, and
 * cancelling closes it with false. Failures reported by the manager appear as warning toasts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;

namespace ElleTra.WebAssembly.Pages.Bancos;

public class BancoPage : ComponentBase
{
    #region Parameters
    [Inject] IJSRuntime js { get; set; }
    [Inject] DialogService radzenDialog { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] public IBancoManager manager { get; set; } = default!;
    [Inject] IToastNotification toast { get; set; }

    /// <summary>
    /// Passed to every RadzenFormField in the form, so changing it restyles all four fields at
    /// once.
    /// </summary>
    Variant variant = Variant.Text;

    /// <summary>
    /// Any value above zero loads an existing record, and zero or a negative value starts a new
    /// one.
    /// </summary>
    [Parameter] public int BancoId { get; set; }
    #endregion

    #region Variaveis
    /// <summary>
    /// Stays null until OnInitializedAsync assigns it. The render tree checks it to choose between
    /// the form and the loading dialog, and every binding writes into this instance.
    /// </summary>
    BancoDto Banco;
    #endregion

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Calls the JavaScript function MaskAll only after the first render, so the DOM
            // elements from that render already exist when it runs.
            js.InvokeVoidAsync("MaskAll");
        }

        return base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnInitializedAsync()
    {
        // For example, BancoId 7 fetches record 7, while BancoId 0 skips the manager and creates
        // an empty DTO.
        if (BancoId > 0)
        {
            var response = await manager.GetByIdAsync(BancoId);
            // On failure the manager's messages are joined with newlines into one warning. Banco
            // then stays null, so the page keeps showing the loading dialog.
            if (!response.Succeeded)
            {
                await toast.ShowWarning(string.Join('\n', response.Messages));
                return;
            }

            Banco = response.Data;
        }
        else
        {
            Banco = new BancoDto();
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Runs on form submit and saves the current state of Banco, including any logo loaded by
    /// LoadFile. Only a successful response closes the dialog, and it closes with true so the
    /// opener can tell a save from a cancel.
    /// </summary>
    async Task Salvar()
    {
        try
        {
            var response = await manager.SaveAsync(Banco);
            if (!response.Succeeded)
            {
                // A rejected save shows the messages and returns, leaving the dialog open with the
                // user's edits intact.
                await toast.ShowWarning(string.Join('\n', response.Messages));
                return;
            }

            await toast.ShowSuccess("Banco salvo com sucesso!");

            radzenDialog.Close(true);
        }
        catch (Exception ex)
        {
            // An exception from the save call becomes an error toast and leaves the dialog open
            // for another try.
            await toast.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Handles the InputFile change by copying the picked file into a byte array and storing it
    /// with its name on Banco as FileModel, which the logo card then renders.
    /// </summary>
    async Task LoadFile(InputFileChangeEventArgs args)
    {
        if (args.File != null)
        {
            byte[] bytes;
            var byte1 = 0;
            try
            {
                // 512000 bytes is 500 KB. A larger file makes the stream throw IOException, which
                // is caught below and reported with the size warning.
                var stream = args.File.OpenReadStream(maxAllowedSize: 512000);
                bytes = new byte[stream.Length];
                int read;
                // ReadAsync may return fewer bytes than requested, so the loop keeps reading at
                // offset byte1 until the buffer is full or the stream returns 0.
                while (byte1 < bytes.Length && (read = await stream.ReadAsync(bytes, byte1, bytes.Length - byte1)) > 0)
                {
                    byte1 += read;
                }
            }
            catch (System.IO.IOException)
            {
                await toast.ShowWarning("O arquivo excede o tamanho máximo permitido de 500 KB.");
                return;
            }
            // An empty file leaves byte1 at 0, so any existing FileModel is kept.
            if (byte1 > 0)
            {
                Banco.FileModel = new FileModel(args.File.Name, bytes);
                // Rerenders so the logo card switches to the new image at once.
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Closes the dialog with false so the opener knows nothing was saved. The awaited completed
    /// task only gives this method its async form for the click callback.
    /// </summary>
    async Task Sair()
    {
        await Task.CompletedTask;
        radzenDialog.Close(false);
    }

    /// <summary>
    /// Builds the form markup. Each numeric argument is a sequence number that the renderer uses to
    /// match frames between renders, so each number must stay tied to its own position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Everything below dereferences Banco, so the whole form is skipped while it is still
        // null.
        if (Banco is not null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container-fluid");
            __builder.OpenElement(2, "form");
            // Submitting the form through the Salvar button runs Salvar. The Cancelar button has
            // type button, so it does not submit.
            __builder.AddAttribute(3, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Salvar));
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "row");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "col-12");
            __builder.AddMarkupContent(8, "<button class=\"btn btn-outline-success\" type=\"submit\">Salvar</button>\r\n                    ");
            __builder.OpenElement(9, "button");
            __builder.AddAttribute(10, "class", "btn btn-outline-danger");
            __builder.AddAttribute(11, "type", "button");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(12, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Sair));
            __builder.AddContent(13, "Cancelar");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n                ");
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "col-sm-12 col-md-6");
            __builder.OpenComponent<Radzen.Blazor.RadzenFormField>(17);
            __builder.AddComponentParameter(18, "Text", "ID");
            __builder.AddComponentParameter(19, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(variant));
            __builder.AddAttribute(20, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenNumeric<int>>(21);
                __builder2.AddComponentParameter(22, "ShowUpDown", false);
                // The ID field is read-only. It shows the loaded record's Id, or 0 for a new
                // record, and the user cannot edit it.
                __builder2.AddComponentParameter(23, "ReadOnly", true);
                __builder2.AddComponentParameter(24, "Value", Banco.Id);
                // ValueChanged makes the binding two-way by writing edits straight into Banco.
                // ValueExpression lets the field identify which property it is bound to.
                __builder2.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int>(this, EventCallback.Factory.CreateInferred(this, __value => Banco.Id = __value, Banco.Id)));
                __builder2.AddComponentParameter(26, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => Banco.Id));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(27, "\r\n                    ");
            __builder.OpenComponent<Radzen.Blazor.RadzenFormField>(28);
            __builder.AddComponentParameter(29, "Text", "Nome Banco");
            __builder.AddComponentParameter(30, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(variant));
            __builder.AddAttribute(31, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenTextBox>(32);
                __builder2.AddComponentParameter(33, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Banco.Nome));
                // Name edits go directly into Banco.Nome, so Salvar always sends the latest text
                // without a separate copy step.
                __builder2.AddComponentParameter(34, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>(this, EventCallback.Factory.CreateInferred(this, __value => Banco.Nome = __value, Banco.Nome))));
                __builder2.AddComponentParameter(35, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => Banco.Nome));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(36, "\r\n                    \r\n                    ");
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "card mt-2");
            __builder.AddMarkupContent(39, "<div class=\"card-header\">Logotipo</div>");
            // Without a FileModel a fixed placeholder image is shown. Otherwise the stored bytes
            // are embedded as a base64 data URL, so no separate request is needed.
            if (Banco.FileModel is null)
            {
                __builder.AddMarkupContent(40, "<img class=\"card-img-top\" src=\"https://www.tribunadeituverava.com.br/wp-content/uploads/2017/12/sem-foto-sem-imagem.jpeg\">");
            }
            else
            {
                __builder.OpenElement(41, "img");
                __builder.AddAttribute(42, "src", "data:image/bmp;base64, " + Convert.ToBase64String(Banco.FileModel.Bytes));
                __builder.AddAttribute(43, "class", "card-img-top");
                // The title tooltip shows the name of the file the logo came from.
                __builder.AddAttribute(44, "title", Banco.FileModel.Nome);
                __builder.AddAttribute(45, "alt", "...");
                __builder.CloseElement();
            }
            __builder.OpenElement(46, "div");
            __builder.AddAttribute(47, "class", "card-body");
            __builder.AddMarkupContent(48, "<label class=\"card-title\">Alterar Logotipo</label>\r\n                            ");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputFile>(49);
            // Picking a file runs LoadFile. The accept parameter limits the browser's file chooser
            // to .png and .jpg.
            __builder.AddComponentParameter(50, "OnChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>>(EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadFile)));
            __builder.AddComponentParameter(51, "accept", ".png,.jpg");
            __builder.AddComponentParameter(52, "text", "Alterar");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\r\n                ");
            __builder.OpenElement(54, "div");
            __builder.AddAttribute(55, "class", "col-sm-12 col-md-6");
            __builder.OpenComponent<Radzen.Blazor.RadzenFormField>(56);
            __builder.AddComponentParameter(57, "Text", "Site");
            __builder.AddComponentParameter(58, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(variant));
            __builder.AddAttribute(59, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenTextBox>(60);
                __builder2.AddComponentParameter(61, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Banco.Site));
                // Site uses the same two-way binding, writing straight into Banco.Site.
                __builder2.AddComponentParameter(62, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>(this, EventCallback.Factory.CreateInferred(this, __value => Banco.Site = __value, Banco.Site))));
                __builder2.AddComponentParameter(63, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => Banco.Site));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(64, "\r\n                    ");
            __builder.OpenComponent<Radzen.Blazor.RadzenFormField>(65);
            __builder.AddComponentParameter(66, "Text", "Codigo Banco");
            __builder.AddComponentParameter(67, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(variant));
            __builder.AddAttribute(68, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenNumeric<int>>(69);
                __builder2.AddComponentParameter(70, "ShowUpDown", false);
                // Codigo uses the same two-way binding as ID but without ReadOnly, so the user can
                // change it.
                __builder2.AddComponentParameter(71, "Value", Banco.Codigo);
                __builder2.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<int>(this, EventCallback.Factory.CreateInferred(this, __value => Banco.Codigo = __value, Banco.Codigo)));
                __builder2.AddComponentParameter(73, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => Banco.Codigo));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            // Shown while Banco is null, which happens before OnInitializedAsync finishes or after
            // a failed fetch.
            __builder.OpenComponent<LoadingDialog>(74);
            __builder.AddComponentParameter(75, "IsLoading", true);
            __builder.AddComponentParameter(76, "Texto", "Carregando...");
            __builder.CloseComponent();
        }
    }
}
