/*
 * Builds the application's top-level layout by hand with RenderTreeBuilder and keeps an in-memory
 * list of task notifications. AuthorizeView picks one of three trees. A signed-in user gets a
 * header with a theme toggle and profile menu, a collapsible sidebar with the nav menu, and the
 * routed page. A user still being authorized gets a spinner card. A signed-out user gets a header
 * with a theme toggle and the login page. A LoadingDialog rendered after the layout is captured by
 * reference and offered to descendants through a CascadingValue. Notification changes and
 * re-renders go through InvokeAsync so the component's dispatcher applies them.
 */
using System.Security.Claims;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using ElleTra.Application.Models;
using ElleTra.Infra.Client.Authentication;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using ElleTra.WebAssembly.Pages.Auth;

namespace ElleTra.WebAssembly.Layout
{
    public class MainLayout : LayoutComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// While true, both computed class strings below add "notificacao", which the animscale
        /// keyframes in EstiloLayout pulse endlessly from scale 1 to 1.5 and back.
        /// </summary>
        bool notificacaoPendente = false;
        string classIconeNotificacao => notificacaoPendente ? $"notificacao": "";
        string classBadgeNotificacao => notificacaoPendente ? "badge text-bg-secondary notificacao" : "badge text-bg-secondary";

        [Inject] NavigationManager Navigation { get; set; }

        [Inject] IToastNotification toast { get; set; }

        [Inject] ILocalStorageService storageService { get; set; }

        [Inject] IJSRuntime js { get; set; }

        [Inject] NavigationManager nav { get; set; }

        [Inject] public IAuthenticationManager authManager { get; set; }
        [Inject] DialogService radzenDialog { get; set; }

        RadzenButton btnNotificacao;

        bool modoEscuro = true;
        /// <summary>
        /// Bound to RadzenSidebar.Expanded. It is flipped by the header toggle and by ToggleDrawer,
        /// and written back through ExpandedChanged.
        /// </summary>
        bool sidebar1Expanded = true;
        /// <summary>
        /// Null until the LoadingDialog at the end of BuildRenderTree has rendered and its
        /// reference capture has run. The CascadingValue therefore passes null until the layout
        /// renders again.
        /// </summary>
        LoadingDialog loadingDialog;
        AuthenticationState AuthState { get; set; }

        RadzenAppearanceToggle btnToggle;

        LocalAuthenticationStateProvider LocalAuthenticationStateProvider;

        /// <summary>
        /// Lookups by TaskId take the first match. If two entries share a TaskId, only the first
        /// one is ever updated or removed.
        /// </summary>
        List<Notificacao> notificacoes = new List<Notificacao>();

        /// <summary>
        /// Emitted as raw markup ahead of everything else in the tree. It defines the pulsing
        /// notification class and a hover pointer cursor, and it turns off text-transform on input
        /// placeholders across the engine-specific selectors.
        /// </summary>
        private const string EstiloLayout = @"<style>
    #background-video {
        width: 100%;
        height: 100%;
        object-fit: cover;
        position: fixed;
        left: 0;
        right: 0;
        top: 0;
        bottom: 0;
        z-index: -1;
    }

    .notificacao {
        animation-name: animscale;
        animation-duration: 1s;
        animation-iteration-count: infinite;
    }

    @keyframes animscale {
        0% {
            transform: scale(1);
        }

        50% {
            transform: scale(1.5);
        }

        100% {
            transform: scale(1);
        }
    }
    .pointer:hover{
        cursor: pointer;
    }


    ::-webkit-input-placeholder { /* WebKit browsers */
        text-transform: none;
    }

    :-moz-placeholder { /* Mozilla Firefox 4 to 18 */
        text-transform: none;
    }

    ::-moz-placeholder { /* Mozilla Firefox 19+ */
        text-transform: none;
    }

    :-ms-input-placeholder { /* Internet Explorer 10+ */
        text-transform: none;
    }

    ::placeholder { /* Recent browsers */
        text-transform: none;
    }
</style>
";

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task HubTest()
        {
            await hubConnection.SendAsync("IniciarTarefa", "teste");
        }

        HubConnection hubConnection;
        private async Task StartHub()
        {
        }

        bool notiOpen = false;
        void ShowContextMenuWithItems(MouseEventArgs args)
        {
        }

        private async Task OnReconnect(string s)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Hands the data and file name to the page's JavaScript function SaveFile, then drops the
        /// entry from the list. If the JS call throws, Remove is never reached and the entry stays.
        /// For a 'd' notification coming from AdicinarNotificacao the entry was never added, so
        /// Remove simply returns false.
        /// </summary>
        private async Task Download(Notificacao n)
        {
            await js.InvokeVoidAsync("SaveFile", n.Dados, n.NomeArquivo);
            notificacoes.Remove(n);
        }

        /// <summary>
        /// Raises two separate error toasts, first the message and then the stack trace, each
        /// tagged with the task id so they can be matched.
        /// </summary>
        private async Task NotificarExcecao(Guid taskId, string message, string stacktrace)
        {
            await toast.ShowError($"ERRO em {taskId}: {message}");
            await toast.ShowError($"Stack em {taskId}: {stacktrace}");
        }

        /// <summary>
        /// An unknown taskId does nothing. After a removal, the flag and re-render run inside
        /// InvokeAsync so this can be called from outside the component's render context.
        /// </summary>
        private async Task RemoverNotificacao(Guid taskId)
        {
            var n = notificacoes.FirstOrDefault(x => x.TaskId.Equals(taskId));
            if (n is not null)
            {
                notificacoes.Remove(n);
                await this.InvokeAsync(() =>
                {
                    notificacaoPendente = true;
                    StateHasChanged();
                });
            }
        }

        /// <summary>
        /// A notification of type 'd' is treated as a finished file. It is downloaded at once and
        /// never enters the list. Any other type is listed, raises the pending flag and plays a
        /// sound.
        /// </summary>
        private async Task AdicinarNotificacao(Notificacao n)
        {
            if (n.Tipo == 'd')
                await Download(n);
            else
            {
                notificacoes.Add(n);
                await this.InvokeAsync(() =>
                {
                    notificacaoPendente = true;
                    // The JS sound call is discarded rather than awaited, so StateHasChanged runs
                    // without waiting for the sound.
                    _ = js.InvokeVoidAsync("PlayFx", "fx/511484__mlaudio__success_bell.wav");
                    StateHasChanged();
                });
            }            
        }

        /// <summary>
        /// Overwrites the progress of the first entry with this TaskId and re-renders. Progress for
        /// a task that is not in the list is ignored.
        /// </summary>
        private async Task OnProgress(Guid taskId, double progress)
        {
            var n = notificacoes.FirstOrDefault(x => x.TaskId.Equals(taskId));
            if (n is not null)
            {
                n.Progresso = progress;
                await this.InvokeAsync(() => StateHasChanged());
            }
        }

        /// <summary>
        /// The Task returned by InvokeAsync is discarded. The method returns at once and the toast
        /// is shown when the dispatcher runs the lambda.
        /// </summary>
        private void RetornoTask(string arg)
             => this.InvokeAsync(() => { toast.ShowInfo(arg); });

        private async Task<bool> VerificarSessao()
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Logout must finish before navigating. The navigation to the root stays inside the
        /// running app because forceLoad is false.
        /// </summary>
        private async Task LogOut()
        {
            await authManager.Logout();
            nav.NavigateTo("/", forceLoad: false, replace: false);
        }

        /// <summary>
        /// Compares the clicked item's Value against the same UiConfigs constants assigned to the
        /// menu items in RenderAutorizado. Any other value is ignored.
        /// </summary>
        private async Task ProfileMenuClick(RadzenProfileMenuItem e)
        {
            if (e.Value.Equals(UiConfigs.ProfileLinks.Sair))
                await LogOut();
            else if (e.Value.Equals(UiConfigs.ProfileLinks.TrocarSenha))
            {
                // Opens the change-password dialog with no parameters and the shared dialog
                // options. The await ends when the dialog closes.
                await radzenDialog.OpenAsync<TrocarSenhaDialog>("Trocar Senha", null, UiConfigs.DialogOptions);
            }
        }

        /// <summary>
        /// Public because NavMenu receives this layout as a parameter. A call from another
        /// component does not re-render this one, so StateHasChanged is called explicitly.
        /// </summary>
        public void ToggleDrawer()
        {
            sidebar1Expanded = !sidebar1Expanded;
            StateHasChanged();
        }

        /// <summary>
        /// Disposes the hub connection only if one was assigned. Otherwise disposal does nothing.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (hubConnection is not null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        /// <summary>
        /// Every sequence number is a hard-coded literal tied to its source position, and Blazor's
        /// diffing relies on them staying stable. When editing, keep existing numbers and give new
        /// calls unused ones. The order of the tree is: style markup, then a CascadingValue
        /// wrapping the RadzenLayout and the error alert, then the LoadingDialog outside the
        /// cascade.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, EstiloLayout);
            builder.OpenComponent<CascadingValue<LoadingDialog>>(1);
            builder.AddComponentParameter(2, "Value", loadingDialog);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(conteudo =>
            {
                conteudo.OpenComponent<RadzenLayout>(4);
                conteudo.AddComponentParameter(5, "Style", "height:100vh;");
                conteudo.AddComponentParameter(6, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<AuthorizeView>(7);
                    // AuthorizeView passes the resolved AuthenticationState. RenderAutorizado
                    // captures it so the profile avatar can read the user's claims.
                    layout.AddComponentParameter(8, "Authorized", (RenderFragment<AuthenticationState>)(u => RenderAutorizado(u)));
                    layout.AddComponentParameter(79, "Authorizing", (RenderFragment)RenderAutorizando);
                    // The state argument is ignored. The signed-out tree does not depend on it.
                    layout.AddComponentParameter(94, "NotAuthorized", (RenderFragment<AuthenticationState>)(u => RenderNaoAutorizado));
                    layout.CloseComponent();
                }));
                conteudo.CloseComponent();
                // Rendered inside the cascade but outside RadzenLayout, so the alert is not part
                // of the header/sidebar/body arrangement.
                RenderErroNaoTratado(conteudo);
            }));
            builder.CloseComponent();
            builder.OpenComponent<LoadingDialog>(133);
            // Runs after the dialog renders and stores the instance that the CascadingValue above
            // hands to descendants.
            builder.AddComponentReferenceCapture(134, referencia => loadingDialog = (LoadingDialog)referencia);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment closed over u. The Name claim feeds the Gravatar email, and the
        /// null-conditional passes null when the claim is missing.
        /// </summary>
        private RenderFragment RenderAutorizado(AuthenticationState u) => builder =>
        {
            builder.OpenComponent<RadzenHeader>(9);
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(cabecalho =>
            {
                cabecalho.OpenComponent<RadzenStack>(11);
                cabecalho.AddComponentParameter(12, "Orientation", Orientation.Horizontal);
                cabecalho.AddComponentParameter(13, "JustifyContent", JustifyContent.SpaceBetween);
                cabecalho.AddComponentParameter(14, "AlignItems", AlignItems.Stretch);
                cabecalho.AddComponentParameter(15, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<RadzenStack>(16);
                    pilha.AddComponentParameter(17, "Orientation", Orientation.Horizontal);
                    pilha.AddComponentParameter(18, "AlignItems", AlignItems.Center);
                    pilha.AddComponentParameter(19, "ChildContent", (RenderFragment)(marca =>
                    {
                        marca.OpenComponent<RadzenSidebarToggle>(20);
                        // Flips the flag without calling StateHasChanged. An EventCallback created
                        // with this as receiver re-renders this component after the handler runs.
                        marca.AddComponentParameter(21, "Click", EventCallback.Factory.Create<EventArgs>(this, () => { sidebar1Expanded = !sidebar1Expanded; }));
                        marca.CloseComponent();
                        marca.OpenComponent<RadzenLink>(23);
                        marca.AddComponentParameter(24, "Path", "/");
                        marca.AddComponentParameter(25, "ChildContent", (RenderFragment)(link =>
                        {
                            link.OpenComponent<RadzenImage>(26);
                            link.AddComponentParameter(27, "Path", "/media/sun.png");
                            link.AddComponentParameter(28, "Style", "width: 32px;");
                            link.CloseComponent();
                            link.OpenComponent<RadzenLabel>(30);
                            link.AddComponentParameter(31, "Text", "Sol☀\uFE0FControl");
                            link.CloseComponent();
                        }));
                        marca.CloseComponent();
                    }));
                    pilha.CloseComponent();

                    pilha.OpenComponent<RadzenStack>(33);
                    pilha.AddComponentParameter(34, "Orientation", Orientation.Horizontal);
                    pilha.AddComponentParameter(35, "Gap", "1rem");
                    pilha.AddComponentParameter(36, "class", "pe-2");
                    pilha.AddComponentParameter(37, "JustifyContent", JustifyContent.End);
                    pilha.AddComponentParameter(38, "AlignItems", AlignItems.Center);
                    pilha.AddComponentParameter(39, "ChildContent", (RenderFragment)(acoes =>
                    {
                        // The signed-in header switches between the "software" theme pair. The
                        // signed-out header uses the "material" pair.
                        acoes.OpenComponent<RadzenAppearanceToggle>(40);
                        acoes.AddComponentParameter(41, "DarkTheme", "software-dark");
                        acoes.AddComponentParameter(42, "LightTheme", "software");
                        acoes.CloseComponent();

                        acoes.OpenComponent<RadzenProfileMenu>(44);
                        // Each item click delivers the RadzenProfileMenuItem to ProfileMenuClick,
                        // which dispatches on its Value.
                        acoes.AddComponentParameter(45, "Click", EventCallback.Factory.Create<RadzenProfileMenuItem>(this, ProfileMenuClick));
                        acoes.AddComponentParameter(46, "Template", (RenderFragment)(modelo =>
                        {
                            modelo.OpenComponent<RadzenGravatar>(47);
                            modelo.AddComponentParameter(48, "Email", u.User.FindFirst(ClaimTypes.Name)?.Value);
                            modelo.CloseComponent();
                        }));
                        acoes.AddComponentParameter(49, "ChildContent", (RenderFragment)(itens =>
                        {
                            itens.OpenComponent<RadzenProfileMenuItem>(50);
                            itens.AddComponentParameter(51, "Text", "TrocarSenha");
                            itens.AddComponentParameter(52, "Icon", "logout");
                            itens.AddComponentParameter(53, "Value", UiConfigs.ProfileLinks.TrocarSenha);
                            itens.CloseComponent();
                            itens.OpenComponent<RadzenProfileMenuItem>(55);
                            itens.AddComponentParameter(56, "Text", "Sair");
                            itens.AddComponentParameter(57, "Icon", "logout");
                            itens.AddComponentParameter(58, "Value", UiConfigs.ProfileLinks.Sair);
                            itens.CloseComponent();
                        }));
                        acoes.CloseComponent();
                    }));
                    pilha.CloseComponent();
                }));
                cabecalho.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenSidebar>(60);
            builder.AddComponentParameter(61, "Expanded", sidebar1Expanded);
            // Completes two-way binding, so the sidebar's own collapse and expand changes are kept
            // in sidebar1Expanded.
            builder.AddComponentParameter(62, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, (bool valor) => { sidebar1Expanded = valor; }));
            builder.AddComponentParameter(63, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<NavMenu>(64);
                // Gives NavMenu this instance so it can call ToggleDrawer.
                menu.AddComponentParameter(65, "Layout", this);
                menu.CloseComponent();
                menu.OpenComponent<RadzenLink>(67);
                menu.AddComponentParameter(68, "class", "px-2 py-3 align-content-center w-100");
                menu.AddComponentParameter(69, "Style", "bottom:0px;");
                menu.AddComponentParameter(70, "Target", "_about_blank");
                menu.AddComponentParameter(71, "Path", "https://portal.example");
                menu.AddComponentParameter(72, "ChildContent", (RenderFragment)(texto => texto.AddContent(73, "portal.example")));
                menu.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenBody>(75);
            builder.AddComponentParameter(76, "class", "px-2 py-1");
            // Body is the routed page content that the router supplies to the layout.
            builder.AddComponentParameter(77, "ChildContent", (RenderFragment)(corpo => corpo.AddContent(78, Body)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Shown while AuthorizeView is still resolving the authentication state: a centered
        /// "Autorizando..." text above an indeterminate circular progress bar.
        /// </summary>
        private void RenderAutorizando(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(80);
            builder.AddComponentParameter(81, "class", "pt-6");
            builder.AddComponentParameter(82, "ChildContent", (RenderFragment)(cartao =>
            {
                cartao.OpenComponent<RadzenStack>(83);
                cartao.AddComponentParameter(84, "AlignItems", AlignItems.Center);
                cartao.AddComponentParameter(85, "JustifyContent", JustifyContent.Center);
                cartao.AddComponentParameter(86, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<RadzenText>(87);
                    pilha.AddComponentParameter(88, "ChildContent", (RenderFragment)(texto => texto.AddContent(89, "Autorizando...")));
                    pilha.CloseComponent();
                    pilha.OpenComponent<RadzenProgressBarCircular>(91);
                    pilha.AddComponentParameter(92, "Mode", ProgressBarMode.Indeterminate);
                    pilha.AddComponentParameter(93, "ProgressBarStyle", ProgressBarStyle.Primary);
                    pilha.CloseComponent();
                }));
                cartao.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// For signed-out users, the login page takes the place of the routed body. The header's
        /// theme toggle is captured into btnToggle.
        /// </summary>
        private void RenderNaoAutorizado(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenHeader>(95);
            builder.AddComponentParameter(96, "ChildContent", (RenderFragment)(cabecalho =>
            {
                cabecalho.OpenComponent<RadzenStack>(97);
                cabecalho.AddComponentParameter(98, "Orientation", Orientation.Horizontal);
                cabecalho.AddComponentParameter(99, "Gap", "1rem");
                cabecalho.AddComponentParameter(100, "class", "pe-2 pt-2");
                cabecalho.AddComponentParameter(101, "JustifyContent", JustifyContent.End);
                cabecalho.AddComponentParameter(102, "AlignItems", AlignItems.Center);
                cabecalho.AddComponentParameter(103, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<RadzenAppearanceToggle>(104);
                    pilha.AddComponentParameter(105, "DarkTheme", "material-dark");
                    pilha.AddComponentParameter(106, "LightTheme", "material");
                    // The capture runs each time this fragment renders the toggle, so btnToggle
                    // refers to the current instance.
                    pilha.AddComponentReferenceCapture(107, referencia => btnToggle = (RadzenAppearanceToggle)referencia);
                    pilha.CloseComponent();
                }));
                cabecalho.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenBody>(109);
            builder.AddComponentParameter(110, "ChildContent", (RenderFragment)(corpo =>
            {
                corpo.OpenComponent<LoginPage>(111);
                corpo.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The alert carries the id blazor-error-ui, the element Blazor's client script reveals
        /// when an unhandled error occurs. The alert can be closed, and it offers a refresh button
        /// labeled "Recarregar".
        /// </summary>
        private void RenderErroNaoTratado(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(113);
            builder.AddComponentParameter(114, "id", "blazor-error-ui");
            builder.AddComponentParameter(115, "AllowClose", true);
            builder.AddComponentParameter(116, "AlertStyle", AlertStyle.Warning);
            builder.AddComponentParameter(117, "ChildContent", (RenderFragment)(alerta =>
            {
                alerta.OpenComponent<RadzenStack>(118);
                alerta.AddComponentParameter(119, "Orientation", Orientation.Horizontal);
                alerta.AddComponentParameter(120, "AlignItems", AlignItems.Center);
                alerta.AddComponentParameter(121, "JustifyContent", JustifyContent.Center);
                alerta.AddComponentParameter(122, "ChildContent", (RenderFragment)(pilha =>
                {
                    pilha.OpenComponent<RadzenText>(123);
                    pilha.AddComponentParameter(124, "TextStyle", TextStyle.DisplayH5);
                    pilha.AddComponentParameter(125, "Text", "Um erro não tratado ocorreu.");
                    pilha.CloseComponent();
                    pilha.OpenComponent<RadzenButton>(127);
                    pilha.AddComponentParameter(128, "Icon", "refresh");
                    pilha.AddComponentParameter(129, "ButtonStyle", ButtonStyle.Success);
                    pilha.AddComponentParameter(130, "Class", "reload");
                    pilha.AddComponentParameter(131, "Title", "Recarregar");
                    pilha.CloseComponent();
                }));
                alerta.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }



}
