/*
 * Implements the anonymous login page as a hand-built Blazor render tree. On first render it reads
 * a remembered email from browser localStorage and focuses either the password box or the email
 * box. Submitting the form calls Login, which validates the fields locally, sends a token request
 * through the authentication manager and, on success, navigates to the root. The "Salvar Email"
 * checkbox drives the SalvarEmail property, whose setter writes or deletes the same localStorage
 * key at once, and a successful login writes that key again. The component references captured
 * while rendering (the two inputs and the loading dialog) are what the later methods call into, so
 * those methods depend on the tree having rendered once.
 */
namespace ElleTra.WebAssembly.Pages.Auth
{
    using System.Linq.Expressions;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using ElleTra.Application.Models;
    using ElleTra.Application.Models.Requests.Identity;
    using ElleTra.Infra.Client.Managers.Authentication;
    using ElleTra.Infra.Client.Services.Notifications;
    using ElleTra.WebAssembly.Dialogs;

    [AllowAnonymous]
    public class LoginPage : ComponentBase
    {
        /// <summary>
        /// The single localStorage key that loading, saving and removing the remembered email all
        /// use.
        /// </summary>
        private const string ChaveEmailStore = "login.email";
        [Inject]
        public IAuthenticationManager _authenticationManager { get; set; } = null!;
        [Inject]
        private IJSRuntime js { get; set; } = null!;
        [Inject]
        private DialogService radzenDialog { get; set; } = null!;
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;
        [Inject]
        private IToastNotification toast { get; set; } = null!;

        private RadzenTextBox txtEmail = null!;
        private RadzenPassword txtSenha = null!;

        private string? email { get; set; }
        private string? senha { get; set; }

        private bool salvarEmail;
        /// <summary>
        /// The setter reacts only to a real change of value. Turning it on stores the email as it
        /// is at that moment, and turning it off deletes the key. The storage call is scheduled
        /// through InvokeAsync and not awaited, so the setter returns before storage is touched.
        /// </summary>
        private bool SalvarEmail
        {
            get { return salvarEmail; }
            set
            {
                if (salvarEmail == value)
                    return;

                salvarEmail = value;

                if (!salvarEmail)
                    InvokeAsync(RemoverEmailAsync);
                else
                    InvokeAsync(SalvarEmailAsync);
            }
        }
        private LoadingDialog loading = null!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Component references are only assigned once rendering has happened, so the first render
        /// is the earliest point at which txtEmail and txtSenha exist for FocusAsync.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
                await CarregarEmail();
        }

        private async Task CarregarEmail()
        {
            var emailCache = await js.InvokeAsync<string>("window.localStorage.getItem", ChaveEmailStore);

            if (!string.IsNullOrEmpty(emailCache))
            {
                // This writes the backing field rather than the property, so loading a stored
                // email ticks the checkbox without triggering the setter's write back to storage.
                salvarEmail = true;
                email = emailCache;
                await txtSenha.FocusAsync();
            }
            else
                await txtEmail.FocusAsync();

            // Blazor does not re-render on its own after OnAfterRenderAsync, so without this call
            // the loaded email and ticked checkbox would not appear.
            StateHasChanged();
        }

        private async Task SalvarEmailAsync()
        {
            // Yielding makes the method return to its caller before the JavaScript call starts,
            // and the rest runs as a later continuation.
            await Task.Yield();
            await js.InvokeAsync<string>("window.localStorage.setItem", ChaveEmailStore, email);
        }

        private async Task RemoverEmailAsync()
        {
            await Task.Yield();
            await js.InvokeAsync<string>("window.localStorage.removeItem", ChaveEmailStore);
        }

        private async Task Login()
        {
            loading.Open(default);

            // All problems are collected before anything is reported. For example, an empty email
            // and an empty password produce two warnings. The format check runs only when the
            // email is non-empty.
            List<string> mensagens = [];
            if (string.IsNullOrEmpty(email))
                mensagens.Add("O Email deve ser informado.");
            else if (!Utilidades.ValidaEmail(email))
                mensagens.Add("Email inválido.");

            if (string.IsNullOrEmpty(senha))
                mensagens.Add("A senha deve ser informada.");

            // Returning here skips the server call entirely. The dialog is closed by hand because
            // this path is outside the try/finally below.
            if (mensagens.Count > 0)
            {
                mensagens.ForEach(x => toast.ShowWarning(x));
                loading.Close();
                return;
            }

            try
            {
                // The null-forgiving operators rest on the checks above, which have already
                // rejected empty values. The password goes through the helper, and only its result
                // is sent, as PasswordHash.
                var tokenResponse = await _authenticationManager.Login(new TokenRequest
                {
                    Email = email!,
                    PasswordHash = Utilidades.GetHashString(senha!)
                });

                // Each server message becomes its own error toast. Returning still runs the
                // finally block, so the dialog closes, but the email is not saved and no
                // navigation happens.
                if (!tokenResponse.Succeeded)
                {
                    foreach (var error in tokenResponse.Messages)
                        await toast.ShowError(error);
                    return;
                }

                await toast.ShowSuccess("Autenticado com sucesso!");

                // This stores the email that actually succeeded, overwriting whatever the checkbox
                // wrote earlier while the field may have held a different value.
                if (salvarEmail)
                    await SalvarEmailAsync();
                // With forceLoad and replace both false, this is a client-side navigation that
                // adds a history entry instead of reloading the app.
                Navigation.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                // Any exception from the request surfaces only as an error toast. The finally
                // block still closes the dialog, and the page stays where it is.
                await toast.ShowError(ex.Message);
            }
            finally
            {
                loading.Close();
            }
        }

        /// <summary>
        /// Blazor's diffing relies on the literal sequence numbers. Each must stay fixed to its
        /// position in this code, while gaps in the numbering are harmless.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "JustifyContent", JustifyContent.Center);
            builder.AddComponentParameter(2, "Style", "height:100%");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(linha =>
            {
                linha.OpenComponent<RadzenColumn>(4);
                linha.AddComponentParameter(5, "SizeXS", (int?)12);
                linha.AddComponentParameter(6, "SizeMD", (int?)6);
                linha.AddComponentParameter(7, "Style", "top: calc(100vh - 50%)");
                linha.AddAttribute(8, "ChildContent", (RenderFragment)(coluna =>
                {
                    coluna.OpenComponent<RadzenCard>(9);
                    coluna.AddComponentParameter(10, "Class", "px-4 py-4");
                    coluna.AddAttribute(11, "ChildContent", (RenderFragment)(cartao =>
                    {
                        cartao.AddMarkupContent(12, "<div class=\"row justify-content-center mb-3\"><div class=\"col-sm-12 col-md-10\"><h3 class=\"textoutline\" style=\"text-align: center; -webkit-text-stroke: medium;\">SOL ☀\uFE0F CONTROL</h3></div></div>\r\n            ");
                        cartao.OpenElement(13, "form");
                        // Login is invoked by the form's submit event, which the Entrar button
                        // raises because its ButtonType is Submit.
                        cartao.AddAttribute(14, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Login));
                        cartao.OpenComponent<RadzenStack>(15);
                        cartao.AddComponentParameter(16, "Gap", "3em");
                        cartao.AddAttribute(17, "ChildContent", (RenderFragment)(campos =>
                        {
                            campos.OpenComponent<RadzenFormField>(18);
                            campos.AddComponentParameter(19, "Text", "Email");
                            campos.AddComponentParameter(20, "Variant", Variant.Filled);
                            campos.AddAttribute(21, "ChildContent", (RenderFragment)(campo =>
                            {
                                campo.OpenComponent<RadzenTextBox>(22);
                                campo.AddComponentParameter(23, "Name", "Email");
                                campo.AddComponentParameter(24, "id", "txtEmail");
                                campo.AddComponentParameter(25, "AutoComplete", false);
                                campo.AddComponentParameter(26, "Value", email);
                                campo.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, (string valor) => email = valor));
                                // ValueExpression gives the form infrastructure the bound member
                                // for this input, together with Value and ValueChanged.
                                campo.AddComponentParameter(28, "ValueExpression", (Expression<Func<string?>>)(() => email));
                                // This assigns txtEmail after the tree renders, and CarregarEmail
                                // relies on it to focus the box.
                                campo.AddComponentReferenceCapture(29, referencia => txtEmail = (RadzenTextBox)referencia);
                                campo.CloseComponent();
                            }));
                            campos.CloseComponent();

                            campos.OpenComponent<RadzenFormField>(31);
                            campos.AddComponentParameter(32, "Text", "Senha");
                            campos.AddComponentParameter(33, "Variant", Variant.Filled);
                            campos.AddAttribute(34, "ChildContent", (RenderFragment)(campo =>
                            {
                                campo.OpenComponent<RadzenPassword>(35);
                                campo.AddComponentParameter(36, "Name", "Senha");
                                campo.AddComponentParameter(37, "Value", senha);
                                campo.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, (string valor) => senha = valor));
                                campo.AddComponentParameter(39, "ValueExpression", (Expression<Func<string?>>)(() => senha));
                                // This capture supplies txtSenha, which receives focus when a
                                // stored email was found.
                                campo.AddComponentReferenceCapture(40, referencia => txtSenha = (RadzenPassword)referencia);
                                campo.CloseComponent();
                            }));
                            campos.CloseComponent();

                            campos.OpenElement(42, "div");
                            campos.OpenComponent<RadzenCheckBox<bool>>(43);
                            campos.AddComponentParameter(44, "Name", "ckbEmail");
                            // The checkbox binds to the property, not the field, so every toggle
                            // goes through the setter and updates localStorage.
                            campos.AddComponentParameter(45, "Value", SalvarEmail);
                            campos.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool valor) => SalvarEmail = valor));
                            campos.AddComponentParameter(47, "ValueExpression", (Expression<Func<bool>>)(() => SalvarEmail));
                            campos.CloseComponent();
                            campos.OpenComponent<RadzenLabel>(49);
                            // The label is tied to the checkbox by the matching "ckbEmail" name
                            // given to the checkbox above.
                            campos.AddComponentParameter(50, "Component", "ckbEmail");
                            campos.AddComponentParameter(51, "Text", "Salvar Email");
                            campos.CloseComponent();
                            campos.CloseElement();

                            campos.AddMarkupContent(52, "<hr>");
                            campos.OpenComponent<RadzenStack>(53);
                            campos.AddComponentParameter(54, "Orientation", Orientation.Horizontal);
                            campos.AddComponentParameter(55, "JustifyContent", JustifyContent.Stretch);
                            campos.AddAttribute(56, "ChildContent", (RenderFragment)(botoes =>
                            {
                                botoes.OpenComponent<RadzenButton>(57);
                                botoes.AddComponentParameter(58, "Size", ButtonSize.Large);
                                botoes.AddComponentParameter(59, "Icon", "check");
                                botoes.AddComponentParameter(60, "ButtonType", ButtonType.Submit);
                                botoes.AddComponentParameter(61, "ButtonStyle", ButtonStyle.Danger);
                                botoes.AddComponentParameter(62, "Text", "Entrar");
                                botoes.AddComponentParameter(63, "class", "w-100");
                                botoes.CloseComponent();
                            }));
                            campos.CloseComponent();
                        }));
                        cartao.CloseComponent();
                        cartao.CloseElement();
                    }));
                    coluna.CloseComponent();
                }));
                linha.CloseComponent();
            }));
            builder.CloseComponent();

            // The loading dialog is rendered as a sibling of the row, outside the card. Its
            // captured reference is what Login opens and closes.
            builder.OpenComponent<LoadingDialog>(65);
            builder.AddComponentReferenceCapture(66, referencia => loading = (LoadingDialog)referencia);
            builder.CloseComponent();
        }
    }
}
