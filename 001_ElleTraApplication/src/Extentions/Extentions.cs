using ElleTra.Application.Models;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Extentions;

public static class Extentions
{
    private static readonly string[] meses = ["JAN", "FEV", "MAR", "ABR", "MAI", "JUN", "JUL", "AGO", "SET", "OUT", "NOV", "DEZ"];

    public static string FormatWithValues(this string format, params object[] values) => string.Format(format, values);

    public static string FormatarCpfCnpj(this string cpfCnpj) => Utilidades.FormatarCpfCnpj(cpfCnpj);

    public static string FormatarTelefone(this string telefone) => Utilidades.FormatarTelefone(telefone);

    public static string FormatarCep(this string cep)
    {
        var d = cep.SoNumeros();
        return d?.Length == 8 ? $"{d[..5]}-{d[5..]}" : cep;
    }

    /// <summary>47 digits as "AAAAA.AAAAA BBBBB.BBBBBB CCCCC.CCCCCC D EEEEEEEEEEEEEE".</summary>
    public static string FormatarLinhaDigitavel(this string linha)
    {
        var d = linha.SoNumeros();
        return d?.Length == 47
            ? $"{d[..5]}.{d[5..10]} {d[10..15]}.{d[15..21]} {d[21..26]}.{d[26..32]} {d[32]} {d[33..]}"
            : linha;
    }

    /// <summary>1 gives "JAN", 12 gives "DEZ"; any other number is written as it is.</summary>
    public static string IntMonthToShortName(this int month) => month is >= 1 and <= 12 ? meses[month - 1] : month.ToString();

    /// <summary>A data URL for an img src; null when there is no file.</summary>
    public static string ToB64ImgSrc(this Arquivo arquivo) =>
        arquivo?.Bytes is null ? null : $"data:{ContentType(arquivo.Nome)};base64,{Convert.ToBase64String(arquivo.Bytes)}";

    /// <summary>The image content type for the file name's extension.</summary>
    public static string ContentType(string nomeArquivo) => Path.GetExtension(nomeArquivo ?? "").ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "image/jpeg",
        ".gif" => "image/gif",
        ".svg" => "image/svg+xml",
        ".webp" => "image/webp",
        ".bmp" => "image/bmp",
        ".pdf" => "application/pdf",
        ".png" => "image/png",
        _ => "application/octet-stream"
    };
}
