// Part of the stand-in that replaces the Sicoob Cobrança and Efí Pix APIs for this project:
// the FEBRABAN rules for the bank slip's barcode and linha digitável, and the Sicoob free field.
namespace BancoStub;

public static class Febraban
{
    private static readonly DateOnly DataBaseFator = new(1997, 10, 7);

    /// <summary>Days since 1997-10-07; after 9999 (2025-02-21) the factor starts again at 1000.</summary>
    public static int FatorVencimento(DateOnly vencimento)
    {
        int dias = vencimento.DayNumber - DataBaseFator.DayNumber;
        return dias < 1000 ? dias : (dias - 1000) % 9000 + 1000;
    }

    /// <summary>Check digit of the barcode: weights 2..9 from the right; 0, 10 and 11 give 1.</summary>
    public static int Modulo11CodigoBarras(string numero)
    {
        int soma = 0, peso = 2;
        for (int i = numero.Length - 1; i >= 0; i--)
        {
            soma += (numero[i] - '0') * peso;
            peso = peso == 9 ? 2 : peso + 1;
        }
        int dv = 11 - soma % 11;
        return dv is 0 or 10 or 11 ? 1 : dv;
    }

    /// <summary>Check digit of a linha digitável field: weights 2,1,2,1... from the right, products' digits summed.</summary>
    public static int Modulo10(string numero)
    {
        int soma = 0, peso = 2;
        for (int i = numero.Length - 1; i >= 0; i--)
        {
            int p = (numero[i] - '0') * peso;
            soma += p / 10 + p % 10;
            peso = 3 - peso;
        }
        return (10 - soma % 10) % 10;
    }

    /// <summary>44 digits: bank, currency 9, check digit, due factor, amount in cents (10), free field (25).</summary>
    public static string CodigoBarras(string banco, DateOnly vencimento, decimal valor, string campoLivre)
    {
        string semDv = banco + "9" + FatorVencimento(vencimento).ToString("D4")
            + ((long)Math.Round(valor * 100, MidpointRounding.AwayFromZero)).ToString("D10") + campoLivre;
        return semDv[..4] + Modulo11CodigoBarras(semDv) + semDv[4..];
    }

    /// <summary>47 digits: three fields of the free field with their modulo 10 digits, the barcode's check digit, factor and amount.</summary>
    public static string LinhaDigitavel(string codigoBarras)
    {
        string c1 = codigoBarras[..4] + codigoBarras[19..24];
        string c2 = codigoBarras[24..34];
        string c3 = codigoBarras[34..44];
        return c1 + Modulo10(c1) + c2 + Modulo10(c2) + c3 + Modulo10(c3) + codigoBarras[4] + codigoBarras[5..19];
    }

    /// <summary>Sicoob nosso número check digit: cooperative (4), client (10), nosso número (7), weights 3,1,9,7.</summary>
    public static int DvNossoNumeroSicoob(string cooperativa, int cliente, int nossoNumero)
    {
        string seq = cooperativa + cliente.ToString("D10") + nossoNumero.ToString("D7");
        int[] pesos = [3, 1, 9, 7];
        int soma = 0;
        for (int i = 0; i < seq.Length; i++)
            soma += (seq[i] - '0') * pesos[i % 4];
        int resto = soma % 11;
        return resto <= 1 ? 0 : 11 - resto;
    }

    /// <summary>Sicoob free field (25): carteira 1, cooperative, modalidade 01, client (7), nosso número with its digit (8), parcela 001.</summary>
    public static string CampoLivreSicoob(string cooperativa, int cliente, int nossoNumero)
        => "1" + cooperativa + "01" + (cliente % 10000000).ToString("D7")
           + nossoNumero.ToString("D7") + DvNossoNumeroSicoob(cooperativa, cliente, nossoNumero) + "001";

    public static bool CpfCnpjValido(string doc)
    {
        if (doc == null || !doc.All(char.IsDigit) || doc.All(c => c == doc[0]))
            return false;
        if (doc.Length == 11)
            return Dv(doc[..9], 11) == doc[9] - '0' && Dv(doc[..10], 11) == doc[10] - '0';
        if (doc.Length == 14)
            return Dv(doc[..12], 9) == doc[12] - '0' && Dv(doc[..13], 9) == doc[13] - '0';
        return false;
    }

    private static int Dv(string numero, int pesoMaximo)
    {
        int soma = 0, peso = 2;
        for (int i = numero.Length - 1; i >= 0; i--)
        {
            soma += (numero[i] - '0') * peso;
            peso = peso == pesoMaximo ? 2 : peso + 1;
        }
        int resto = soma % 11;
        return resto < 2 ? 0 : 11 - resto;
    }
}
