/*
 * Blazor code-behind for a dialog that creates or edits a user group and the permissions granted
 * to it. On initialization it loads every permission grouped by key, then either fetches the group
 * through the manager when the id is positive or starts an empty one. Checkbox handlers edit the
 * PermissoesSelecionadas list, and Salvar copies that list into the DTO before saving. The Radzen
 * dialog closes with true after a successful save and with false from Sair.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Constants.Permission;

namespace ElleTra.WebAssembly.Pages.GruposUsuarios
{
    public partial class GrupoUsuarioPage
    {
        [Parameter]
        public int GrupoUsuarioId { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject]
        private DialogService radzenDialog { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IToastNotification toast { get; set; }

        [Inject]
        public IGrupoUsuarioManager manager { get; set; }

        private GrupoUsuarioDto GrupoUsuario;
        private Dictionary<string, List<string>> Permissoes = new();
        private List<string> PermissoesSelecionadas = new();
        private IEnumerable<string> Source { get => _source; set { if (_source != value) { _source = value; Console.WriteLine("Source updated"); } } }
        private IEnumerable<string> Target { get => _target; set { if (_target != value) { _target = value; Console.WriteLine("Target updated"); } } }
        private IEnumerable<string> _source;
        private IEnumerable<string> _target;

        /// <summary>
        /// Runs the JavaScript function MaskAll once, after the first render, when the page
        /// elements exist in the DOM.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                js.InvokeVoidAsync("MaskAll");
            }
            return base.OnAfterRenderAsync(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await CarregarDados();
        }

        private async Task CarregarDados()
        {
            // The grouped permission dictionary is loaded before the group, so the checkbox
            // handlers can look up groups whatever the fetch result.
            Permissoes = Permissions.GetGroupedPermissionsString();

            if (GrupoUsuarioId > 0)
            {
                var response = await manager.ObterAsync(GrupoUsuarioId);

                // On a failed fetch, the messages are joined one per line into a warning and
                // GrupoUsuario stays unset.
                if (!response.Succeeded)
                {
                    await toast.ShowWarning(string.Join('\n', response.Messages));
                    return;
                }

                GrupoUsuario = response.Data;
                if (GrupoUsuario.Permissoes != null)
                {
                    // ToList makes a separate list, so toggling checkboxes does not change the
                    // DTO's array until Salvar writes it back.
                    PermissoesSelecionadas = GrupoUsuario.Permissoes.ToList();
                }
            }
            else
            {
                // A non-positive id means a new group, starting with an empty permission array.
                GrupoUsuario = new() { Permissoes = [] };                
            }
        }

        private async Task Salvar()
        {
            try
            {
                // The selection reaches the DTO only here, so unsaved toggles are lost when the
                // dialog closes without saving.
                GrupoUsuario.Permissoes = PermissoesSelecionadas.ToArray();

                var response = await manager.SalvarAsync(GrupoUsuario);

                if (!response.Succeeded)
                {
                    await toast.ShowWarning(string.Join('\n', response.Messages));
                    return;
                }

                await toast.ShowSuccess("Grupo Usuario salvo com sucesso!");

                // True tells the caller that a save succeeded.
                radzenDialog.Close(true);
            }
            catch (Exception ex)
            {
                // Any exception from the save call is shown as an error toast and the dialog stays
                // open.
                await toast.ShowError(ex.Message);
            }
        }

        private void CheckAllGroup(string group)
        {
            if (PermissoesSelecionadas == null) return;
            // The indexer throws if the group key is not in Permissoes. The Contains check
            // prevents duplicates: with group [A, B] and selection [A], the result is [A, B].
            foreach (var perm in Permissoes[group])
            {
                if (!PermissoesSelecionadas.Contains(perm))
                {
                    PermissoesSelecionadas.Add(perm);
                }
            }
            // Forces a re-render so the checkboxes show the changed selection.
            StateHasChanged();
        }

        private void UncheckAllGroup(string group)
        {
            if (PermissoesSelecionadas == null) return;

            // Removes only the group's permissions. Selected permissions from other groups stay.
            foreach (var perm in Permissoes[group])
            {
                if (PermissoesSelecionadas.Contains(perm))
                {
                    PermissoesSelecionadas.Remove(perm);
                }
            }
            StateHasChanged();
        }

        private bool PermissionChecked(string perm)
        {
            // An empty or null selection reports every permission as unchecked.
            if (PermissoesSelecionadas == null || PermissoesSelecionadas.Count < 1) return false;
            return PermissoesSelecionadas.Contains(perm);
        }

        private void TooglePermission(string perm)
        {
            if (PermissoesSelecionadas == null) return;
            // Flips one permission: a selected one is removed, an unselected one is added.
            if (PermissoesSelecionadas.Contains(perm))
            {
                PermissoesSelecionadas.Remove(perm);
            }
            else
            {
                PermissoesSelecionadas.Add(perm);
            }
            StateHasChanged();
        }

        private async Task Sair()
        {
            await Task.CompletedTask;
            // False tells the caller that the dialog closed without saving.
            radzenDialog.Close(false);
        }
    }
}
