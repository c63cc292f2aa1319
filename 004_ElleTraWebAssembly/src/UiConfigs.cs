/*
 * Shared UI settings. DialogOptions builds fresh options on each read. AplicarTextosGrid sets a
 * Radzen grid's filter and empty-list labels in Portuguese. The nested classes hold the string
 * values of menu items, so the item and the code that reacts to it compare the same constant.
 */
using Radzen;
using Radzen.Blazor;

namespace ElleTra.WebAssembly
{
    /// <summary>
    /// Settings shared by the screens: dialog options, grid texts and the values of menu items.
    /// </summary>
    public static class UiConfigs
    {
        /// <summary>
        /// A new instance on every read, so a dialog that changes its options changes no other.
        /// </summary>
        public static DialogOptions DialogOptions => new DialogOptions
        {
            Width = "80%",
            Resizable = true,
            Draggable = true,
            CloseDialogOnEsc = true
        };

        /// <summary>
        /// Call it once the grid reference is bound, after the component renders; a null grid
        /// throws at the first assignment.
        /// </summary>
        public static void AplicarTextosGrid<T>(ref RadzenDataGrid<T> grid)
        {
            grid.FilterText = "Filtro";
            grid.AndOperatorText = "E";
            grid.OrOperatorText = "OU";
            grid.ApplyFilterText = "Aplicar";
            grid.ClearFilterText = "Limpar";
            grid.EqualsText = "IGUAL";
            grid.NotEqualsText = "DIFERENTE";
            grid.LessThanText = "MENOR QUE";
            grid.LessThanOrEqualsText = "MENOR OU IGUAL QUE";
            grid.GreaterThanText = "MAIOR QUE";
            grid.GreaterThanOrEqualsText = "MAIOR QUE OU IGUAL";
            grid.ContainsText = "CONTÊM";
            grid.DoesNotContainText = "NÃO CONTÊM";
            grid.StartsWithText = "COMEÇA COM";
            grid.EndsWithText = "TERMINA COM";
            grid.IsNullText = "NULO";
            grid.IsNotNullText = "NÃO É NULO";
            grid.IsEmptyText = "TEXTO VAZIO";
            grid.IsNotEmptyText = "NÃO É TEXTO VAZIO";
            grid.EnumFilterSelectText = "Selecione...";
            grid.EmptyText = "sem registros";
        }

        /// <summary>
        /// Values of the profile menu items.
        /// </summary>
        public static class ProfileLinks
        {
            public const string Sair = "sair";
            public const string TrocarSenha = "trocar-senha";
        }

        /// <summary>
        /// Values choosing which titles to print.
        /// </summary>
        public static class ImpressaoTitulo
        {
            public const string Selecionados = "selecionados";
            public const string NaoEnviados = "nao-enviados";
        }

        /// <summary>
        /// Values of the per-customer action menu.
        /// </summary>
        public static class OpcoesCliente
        {
            public const string GerarBoleto = "gerar-boleto";
            public const string GerarEtiquetas = "gerar-etiquetas";
            public const string ExportarXlsx = "exportar-xlsx";
        }
    }
}
