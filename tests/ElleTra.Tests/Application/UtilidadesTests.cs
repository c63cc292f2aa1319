/*
 * Checks the CPF and CNPJ check-digit validators and the hash helper in Utilidades against fixed
 * inputs.
 */
using ElleTra.Application.Models;

namespace ElleTra.Tests.Application;

public class UtilidadesTests
{
    [Theory]
    [InlineData("52998224725", true)]
    [InlineData("529.982.247-25", true)]
    [InlineData("52998224724", false)]
    [InlineData("11111111111", false)]
    [InlineData("5299822472", false)]
    public void ValidaCPF_confere_os_digitos(string cpf, bool valido) => Assert.Equal(valido, Utilidades.ValidaCPF(cpf));

    [Theory]
    [InlineData("11222333000181", true)]
    [InlineData("11.222.333/0001-81", true)]
    [InlineData("11222333000180", false)]
    [InlineData("00000000000000", false)]
    public void ValidaCNPJ_confere_os_digitos(string cnpj, bool valido) => Assert.Equal(valido, Utilidades.ValidaCNPJ(cnpj));

    [Fact]
    public void GetHashString_e_sha256_em_hex_maiusculo()
    {
        // Pins the exact uppercase hex digest of "abc"; the next lines require the hash to be
        // repeatable for non-ASCII text and case-sensitive.
        Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", Utilidades.GetHashString("abc"));
        Assert.Equal(Utilidades.GetHashString("Senhá1"), Utilidades.GetHashString("Senhá1"));
        Assert.NotEqual(Utilidades.GetHashString("senha"), Utilidades.GetHashString("Senha"));
    }
}
