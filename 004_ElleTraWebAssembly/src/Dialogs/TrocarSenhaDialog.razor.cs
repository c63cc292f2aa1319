namespace ElleTra.WebAssembly.Dialogs;

/// <summary>
/// A plain class with no members; the dialog's markup carries everything.
/// </summary>
public class TrocarSenhaDialog
{
}
