namespace ElleTra.WebAssembly.Dialogs;

/// <summary>
/// No members here; the dialog's markup carries everything.
/// </summary>
public partial class TrocarSenhaDialog
{
}
