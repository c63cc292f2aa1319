/*
 * Holds a text paired with a value of any type, both settable after construction.
 */
namespace ElleTra.WebAssembly.Pages.Recebimentos;

class TextoValor<T>
{
    public string Texto { get; set; }
    public T Valor { get; set; }

    public TextoValor(string texto, T valor)
    {
        Texto = texto;
        Valor = valor;
    }
}
