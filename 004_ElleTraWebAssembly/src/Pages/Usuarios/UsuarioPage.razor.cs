/*
 * Blazor dialog page that creates or edits a user. After the first render it loads the receiving
 * cash accounts, the user groups and, when UsuarioId is positive, the existing user; otherwise it
 * starts from an empty UsuarioDto. Salvar checks the password, cash boxes, group, name and email
 * in turn, stores a hash of the new password, sends the user to usuarioManager and closes the
 * Radzen dialog with true. Sair closes it with false. Each load or save failure is reported
 * through toast instead of being thrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Managers.Usuarios;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.WebAssembly.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ElleTra.WebAssembly.Pages.Usuarios
{
    public partial class UsuarioPage
    {
        #region Variáveis        

        LoadingDialog loadingDialog;
        Variant variant = Variant.Text;
        bool password = true;
        /// <summary>
        /// Plain password typed by the user; only its hash from Utilidades.GetHashString is put on
        /// the DTO.
        /// </summary>
        string senha;
        IEnumerable<GrupoUsuarioDto> grupoUsuarios;
        IEnumerable<ContaDto> caixasRecebimento;
        /// <summary>
        /// When true on an existing user, Salvar requires and hashes a new password; a new user
        /// always needs one.
        /// </summary>
        bool trocarSenha;


        /// <summary>
        /// Acesso aos serviços do manager
        /// </summary>
        [Inject] public IUsuarioManager usuarioManager { get; set; }
        [Inject] public IGrupoUsuarioManager grupoUsuarioManager { get; set; }
        [Inject] public IContaManager contaManager { get; set; }




        #endregion

        #region Variaveis Injetadas

        [Inject] IJSRuntime js { get; set; }

        [Inject] DialogService radzenDialog { get; set; }

        [Inject] NavigationManager Navigation { get; set; }

        [Inject] IToastNotification toast { get; set; }

        [Parameter] public UsuarioDto Usuario { get; set; }

        /// <summary>
        /// Id of the user to edit; zero or negative means a new user.
        /// </summary>
        [Parameter] public int UsuarioId { get; set; }


        #endregion


        #region Constructor


        #endregion

        #region Eventos


        #endregion

        #region Métodos

        /// <summary>
        /// Loading runs once, after the first render, so that the JS interop call to MaskAll has
        /// rendered markup to act on.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await CarregarDados();
                await js.InvokeVoidAsync("MaskAll");
                // Clears the password field after loading so that it starts empty.
                senha = string.Empty;
            }

            await base.OnAfterRenderAsync(firstRender);
        }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Cash accounts and groups load before the user. Each loader catches its own exceptions,
        /// so loadingDialog.Close is still reached when a call fails.
        /// </summary>
        private async Task CarregarDados()
        {
            loadingDialog.Open();
            await CarregarCaixasRecebimento();
            await CarregarGruposUsuarios();

            // With UsuarioId 0 a fresh UsuarioDto is used, whose Id of 0 later makes Salvar demand
            // a password.
            if (UsuarioId > 0)
                await CarregarUsuario();
            else
                Usuario = new UsuarioDto();

            loadingDialog.Close();
            StateHasChanged();
        }

        /// <summary>
        /// Obtém o usuario selecionado passado como parametro para pagina
        /// </summary>
        private async Task CarregarUsuario()
        {
            try
            {
                // On failure the messages are shown and Usuario keeps its earlier value, which may
                // be the parameter passed in.
                var Response = await usuarioManager.ObterAsync(UsuarioId);
                if (!Response.Succeeded)
                {
                    await toast.ShowWarning(Response.Messages);
                    return;
                }
                else
                    Usuario = Response.Data;



            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Obtém a lista de grupos de uauarios
        /// </summary>
        private async Task CarregarGruposUsuarios()
        {
            try
            {
                var Response = await grupoUsuarioManager.ObterTodosAsync();
                if (!Response.Succeeded)
                {
                    await toast.ShowWarning(Response.Messages);
                    return;
                }
                else
                {
                    grupoUsuarios = Response.Data;
                    // StateHasChanged goes through InvokeAsync so the re-render runs on the
                    // component's dispatcher.
                    await InvokeAsync(() =>
                    {
                        StateHasChanged();
                    });
                }


            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// Obtém a lista de caixas de recebimento
        /// </summary>
        private async Task CarregarCaixasRecebimento()
        {
            try
            {
                var Response = await contaManager.ObterTodosCaixasAsync();
                if (!Response.Succeeded)
                {
                    await toast.ShowWarning(Response.Messages);
                    return;
                }
                else
                {
                    caixasRecebimento = Response.Data;
                    await InvokeAsync(() =>
                    {
                        StateHasChanged();
                    });
                }


            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        private void TogglePassword()
        {
            password = !password;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each showing one warning.
        /// </summary>
        private async Task Salvar()
        {

            List<string> erros = new List<string>();

            if (trocarSenha || Usuario.Id == 0)
            {
                //Caso seja alteração de usuário e foi selecionado a opção de alterar a senha
                if (string.IsNullOrEmpty(senha))
                {
                    await toast.ShowWarning("A senha deve ser informada.");
                    return;
                }
                // For example, "abc12" has 5 characters and is rejected; 6 or more pass.
                if (senha.Length < 6)
                {
                    toast.ShowWarning("A senha deve ter no mínimo 6 caracteres.");
                    return;
                }

                // The hash is set only when a password is required. An edit without trocarSenha
                // leaves NovaSenhaHash as it is.
                Usuario.NovaSenhaHash = Utilidades.GetHashString(senha);
            }



            // The two cash boxes clash only when both are set and equal. For example, 3 and 3 are
            // rejected, while 3 and null pass.
            if (Usuario.CaixaDestinoFechamentoId != null && Usuario.CaixaRecebimentoId != null && Usuario.CaixaDestinoFechamentoId == Usuario.CaixaRecebimentoId)
            {
                toast.ShowWarning("O caixa padrão de recebimento não pode ser o mesmo caixa de fechamento padrão. Troque um dos 2 e tente novamente.");
                return;
            }
            
            // A group id of 0 or below counts as no group selected.
            if (Usuario.GrupoUsuarioId <= 0)
            {
                toast.ShowWarning("O grupo do usuário deve ser informado.");
                return;
            }
            if (string.IsNullOrEmpty(Usuario.Nome))
            {
                toast.ShowWarning("O nome do devoto deve ser preenchido.");
                return;
            }

            // Email format is decided by Utilidades.ValidaEmail.
            if (!Utilidades.ValidaEmail(Usuario.Email))
            {
                toast.ShowWarning("O Email do usuário é inválido.");
                return;
            }


            if (erros.Count > 0)
            {
                erros.ForEach(e =>
                {
                    toast.ShowWarning(e);
                });

                return;
            }

            try
            {
                var Response = await usuarioManager.SalvarAsync(Usuario);
                if (!Response.Succeeded)
                {
                    await toast.ShowWarning(Response.Messages);
                    return;
                }
                await toast.ShowSuccess("Usuario salvo com sucesso!");
                // Closing with true tells the caller that the user was saved.
                radzenDialog.Close(true);
            }
            catch (Exception ex)
            {
                await toast.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Closes the dialog with false, with no save and no validation.
        /// </summary>
        private async Task Sair()
        {
            radzenDialog.Close(false);
        }



        #endregion

    }
}
