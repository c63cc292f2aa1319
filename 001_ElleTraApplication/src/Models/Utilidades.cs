using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ElleTra.Application.Models;

/// <summary>
/// Text helpers shared by the handlers and the client: digits, CPF/CNPJ, e-mail, phone and the
/// password hash.
/// </summary>
public static class Utilidades
{
    private static readonly CultureInfo ptBR = new("pt-BR");
    private static readonly string[] meses = ["JAN", "FEV", "MAR", "ABR", "MAI", "JUN", "JUL", "AGO", "SET", "OUT", "NOV", "DEZ"];

    /// <summary>SHA-256 of the UTF-8 text, as upper-case hex.</summary>
    public static string GetHashString(string texto) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(texto)));

    public static string SoNumeros(this string texto) => texto is null ? null : new string(texto.Where(char.IsDigit).ToArray());

    /// <summary>Keeps the digits and the separators "," "." and "-".</summary>
    public static string SoNumerosDecimal(string texto) => texto is null ? null : new string(texto.Where(c => char.IsDigit(c) || c is ',' or '.' or '-').ToArray());

    public static bool ValidaCPF(string cpf)
    {
        var d = SoNumeros(cpf ?? "");
        if (d.Length != 11 || d.Distinct().Count() == 1)
            return false;
        return d[9] - '0' == DigitoVerificador(d[..9], [10, 9, 8, 7, 6, 5, 4, 3, 2])
            && d[10] - '0' == DigitoVerificador(d[..10], [11, 10, 9, 8, 7, 6, 5, 4, 3, 2]);
    }

    public static bool ValidaCNPJ(string cnpj)
    {
        var d = SoNumeros(cnpj ?? "");
        if (d.Length != 14 || d.Distinct().Count() == 1)
            return false;
        return d[12] - '0' == DigitoVerificador(d[..12], [5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2])
            && d[13] - '0' == DigitoVerificador(d[..13], [6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2]);
    }

    private static int DigitoVerificador(string digitos, int[] pesos)
    {
        var resto = digitos.Select((c, i) => (c - '0') * pesos[i]).Sum() % 11;
        return resto < 2 ? 0 : 11 - resto;
    }

    public static bool ValidaEmail(string email) =>
        !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>DDD plus a nine-digit mobile number starting with 9.</summary>
    public static bool ValidarCelular(string celular)
    {
        var d = SoNumeros(celular ?? "");
        return d.Length == 11 && d[2] == '9';
    }

    /// <summary>DDD plus a landline (8 digits) or mobile (9 digits) number.</summary>
    public static bool ValidarTelefone(string telefone)
    {
        var d = SoNumeros(telefone ?? "");
        return d.Length == 10 || ValidarCelular(d);
    }

    public static string FormatarCpfCnpj(string cpfCnpj)
    {
        var d = SoNumeros(cpfCnpj);
        return d?.Length switch
        {
            11 => Convert.ToUInt64(d).ToString(@"000\.000\.000\-00"),
            14 => Convert.ToUInt64(d).ToString(@"00\.000\.000\/0000\-00"),
            _ => cpfCnpj
        };
    }

    public static string FormatarTelefone(string telefone)
    {
        var d = SoNumeros(telefone);
        return d?.Length switch
        {
            10 => $"({d[..2]}) {d[2..6]}-{d[6..]}",
            11 => $"({d[..2]}) {d[2..7]}-{d[7..]}",
            _ => telefone
        };
    }

    /// <summary>The first number in the text, read with a decimal comma; null when there is none.</summary>
    public static decimal? ObterDecimalOuNulo(string texto)
    {
        var m = Regex.Match(texto ?? "", @"-?\d+(,\d+)?");
        return m.Success ? decimal.Parse(m.Value, ptBR) : null;
    }

    /// <summary>The month number of "JAN".."DEZ" (or the full name, or the number itself); 0 when unknown.</summary>
    public static int ObterMesInteiro(string mes)
    {
        var t = (mes ?? "").Trim().ToUpperInvariant();
        if (int.TryParse(t, out var n))
            return n;
        return t.Length < 3 ? 0 : Array.IndexOf(meses, t[..3]) + 1;
    }
}
