/*
 * Password confirmation dialog. The typed password is hashed on the client and sent to the user
 * manager for verification, and the dialog closes with true only when the server reports success.
 * Blank input, a rejected password and a thrown exception each leave the dialog open and show a
 * toast; cancelling closes it with null. The authentication state is awaited from the cascading
 * task during initialization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Features.Usuarios.Commands;
using ElleTra.Application.Models;
using ElleTra.Infra.Client.Managers.Usuarios;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;

namespace ElleTra.WebAssembly.Dialogs;

public partial class VerificadorSenhaUsuarioDialog : ComponentBase
{
    private AuthenticationState AuthState;

    [Inject] private IJSRuntime js { get; set; }
    [Inject] private DialogService radzenDialog { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IToastNotification toast { get; set; }
    [Inject] public IUsuarioManager usuarioManager { get; set; } 

    [CascadingParameter]
    public Task<AuthenticationState> AuthStateTask { get; set; }

    LoadingDialog loadingDialog;

    private string senha;

    protected override async Task OnInitializedAsync()
    {
        // Awaiting here requires a component higher in the tree to cascade
        // Task<AuthenticationState>.
        AuthState = await AuthStateTask;

        await base.OnInitializedAsync();
    }

    string pass;

    private async Task ValidarSenha()
    {
        try
        {
            if (string.IsNullOrEmpty(senha))
            {
                await toast.ShowWarning("A senha não foi informada!");
                return;
            }

            // The command carries the hash produced by Utilidades.GetHashString, not the plain
            // password.
            var query = new VerificarSenhaCommand()
            {
                HashSenha = Utilidades.GetHashString(senha),
            };

            var response = await usuarioManager.VerificarSenhaAsync(query);

            // A rejected password is reported with the server's messages, and the dialog stays
            // open so the user can try again.
            if (!response.Succeeded)
            {
                await toast.ShowWarning(response.Messages);
                return;
            }

            await toast.ShowSuccess("A senha foi validada com éxito!");

            // True is the result the opener receives on success.
            radzenDialog.Close(true);
           
        }
        catch (Exception e)
        {
            // Any exception from hashing or from the call becomes an error toast, and the dialog
            // stays open.
            await toast.ShowError(e.Message);
        }
    }

    private async Task Cancelar()
    {
        radzenDialog.Close(null);
    }
}
