/*
 * Shows a read-only list of strings in a Radzen dialog: a red "Fechar" button that closes the
 * dialog, then one card per entry of Lista, inside a stack with a 2rem gap. BuildRenderTree builds
 * the tree by hand. The button is the only interaction, and it closes through DialogService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.WebAssembly.Dialogs
{
    public class ListagemDialog : ComponentBase
    {
        [Inject]
        IJSRuntime js { get; set; } = null!;

        [Inject]
        DialogService radzenDialog { get; set; } = null!;

        [Inject]
        NavigationManager Navigation { get; set; } = null!;

        [Inject]
        IToastNotification toast { get; set; } = null!;

        /// <summary>
        /// Must be set by whoever opens the dialog; BuildRenderTree iterates it directly, so a null
        /// list throws during render and an empty list shows only the button.
        /// </summary>
        [Parameter]
        public List<string> Lista { get; set; } = null!;
      

        /// <summary>
        /// Closes with no result, so a caller awaiting the dialog gets no value back.
        /// </summary>
        private void Fechar()
        {
            radzenDialog.Close();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Gap", "2rem");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(conteudo =>
            {
                conteudo.OpenComponent<RadzenButton>(3);
                conteudo.AddComponentParameter(4, "ButtonStyle", ButtonStyle.Danger);
                conteudo.AddComponentParameter(5, "Text", "Fechar");
                conteudo.AddComponentParameter(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Fechar));
                conteudo.CloseComponent();

                // Sequence numbers 7 to 10 repeat on each pass, which is the usual pattern for
                // loops; without keys, cards are matched by position when Lista changes.
                foreach (var item in Lista)
                {
                    conteudo.OpenComponent<RadzenCard>(7);
                    conteudo.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<RadzenText>(9);
                        card.AddComponentParameter(10, "Text", item);
                        card.CloseComponent();
                    }));
                    conteudo.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
