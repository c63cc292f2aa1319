/*
 * Renders a small modal with a Radzen circular spinner and a text line, hidden or shown by
 * changing the display style, CSS class and a backdrop flag rather than by adding or removing the
 * modal markup. Open and Close set those fields and request a re-render through InvokeAsync, so
 * parents can call them through a captured reference from event handlers or background tasks. The
 * IsLoading parameter drives the same two methods. The text starts as "Aguarde..."; Open and
 * UpdateText can replace it, and every Close restores the default, so custom text lasts for one
 * showing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Infra.Client.Services.Notifications;
using System;

namespace ElleTra.WebAssembly.Dialogs
{
    public class LoadingDialog : ComponentBase
    {
        /// <summary>
        /// Backing field for IsLoading; Open and Close do not change it.
        /// </summary>
        private bool _isLoading;
        private string _texto = "Aguarde...";
        /// <summary>
        /// Default text restored by every Close.
        /// </summary>
        const string TEXTO_ORIGINAL = "Aguarde...";
        public Guid Guid = Guid.NewGuid();
        /// <summary>
        /// Appended to "display:" in the style attribute: "none;" at start, "block;" after Open and
        /// "none" after Close.
        /// </summary>
        public string ModalDisplay = "none;";
        public string ModalClass = "";
        public bool ShowBackdrop = false;         
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private DialogService radzenDialog { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IToastNotification toast { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // ModalClass is "Show" while open and empty otherwise.
            builder.AddAttribute(1, "class", "modal " + ModalClass);
            builder.AddAttribute(2, "tabindex", "-1");
            builder.AddAttribute(3, "role", "dialog");
            builder.AddAttribute(4, "style", "display:" + ModalDisplay);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "modal-dialog modal-sm modal-dialog-centered");
            builder.AddAttribute(7, "role", "document");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row justify-content-center w-100");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-2");
            builder.OpenComponent<RadzenStack>(12);
            builder.AddAttribute(13, "AlignItems", AlignItems.Center);
            builder.AddAttribute(14, "class", "p-5");
            // Nested render fragments continue the component's sequence numbering (16 to 28) so
            // each frame keeps a distinct number.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenCard>(16);
                stack.AddAttribute(17, "class", "py-sm-2 py-4 px-sm-2 px-4 border-light");
                stack.AddAttribute(18, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<RadzenStack>(19);
                    card.AddAttribute(20, "JustifyContent", JustifyContent.Center);
                    card.AddAttribute(21, "AlignItems", AlignItems.Center);
                    card.AddAttribute(22, "ChildContent", (RenderFragment)(conteudo =>
                    {
                        conteudo.OpenComponent<RadzenProgressBarCircular>(23);
                        conteudo.AddAttribute(24, "Mode", ProgressBarMode.Indeterminate);
                        conteudo.AddAttribute(25, "ShowValue", false);
                        conteudo.CloseComponent();
                        conteudo.AddMarkupContent(26, " ");
                        conteudo.OpenComponent<RadzenText>(27);
                        // Reads Texto at render time, so a text change shows up on the next
                        // re-render.
                        conteudo.AddAttribute(28, "Text", Texto);
                        conteudo.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Emitted after the modal element is closed, so the backdrop is a sibling of the modal
            // that appears and disappears with ShowBackdrop.
            if (ShowBackdrop)
            {
                builder.AddMarkupContent(29, "<div class=\"modal-backdrop fade show\"></div>");
            }
        }

        [Parameter]
        public bool IsLoading
        {
            get => _isLoading;
            // Each assignment, including every re-render of a parent passing the parameter, calls
            // Open or Close; a false value therefore also resets the text to the default.
            set
            {
                _isLoading = value;
                if (_isLoading)
                    Open();
                else
                    Close();
            }
        }
        
        [Parameter]
        public string Texto
        {
            get => _texto;
            // Every assignment queues a re-render through the dispatcher, so the text can be set
            // from code outside the renderer's context.
            set
            {
                _texto = value;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Lets a parent change the message while the dialog is open; the next Close reverts it to
        /// the default.
        /// </summary>
        public void UpdateText(string text)
        {
            Texto = text;
        }

        public EventCallback<string> TextoChanged { get; set; }

        /// <summary>
        /// The fields are set before the first await, so the new state is in place as soon as the
        /// call returns even though the re-render is only queued; passing null keeps the current
        /// text.
        /// </summary>
        public async void Open(string texto = null)
        {
            ModalDisplay = "block;";
            ModalClass = "Show";
            ShowBackdrop = true;
            if (texto != null)
                Texto = texto;
            await InvokeAsync(StateHasChanged);
        }

        public async void Close()
        {
            ModalDisplay = "none";
            ModalClass = "";
            ShowBackdrop = false;
            // Writes the backing field directly instead of the Texto setter, so only the re-render
            // below is requested.
            _texto = TEXTO_ORIGINAL;
            await InvokeAsync(StateHasChanged);
        }
    }
}
