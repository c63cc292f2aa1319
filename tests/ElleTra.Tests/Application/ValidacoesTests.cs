/*
 * Runs the validators for client, installation, contract, installation type and self-registration
 * on small DTOs and compares the messages they return. Where Assert.Equal is used on the arrays,
 * the order of the messages matters too. ClienteValidation depends on the current user's roles,
 * which UsuarioAtual supplies.
 */
using System.Security.Claims;
using ElleTra.Application.Features.Clientes.Commands.AutoCadastro;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Validations;

namespace ElleTra.Tests.Application;

public class ValidacoesTests
{
    /// <summary>
    /// The principal carries one role claim per name passed in, and both id members return 1.
    /// </summary>
    private class UsuarioAtual(params string[] papeis) : ICurrentUserService
    {
        public int UserId => 1;
        public Task<int> GetUserIdAsync() => Task.FromResult(1);
        public Task<ClaimsPrincipal> GetUserPricipal() =>
            Task.FromResult(new ClaimsPrincipal(new ClaimsIdentity(papeis.Select(p => new Claim(ClaimTypes.Role, p)), "teste")));
    }

    /// <summary>
    /// Keeps the message texts in the order the validator reported them.
    /// </summary>
    private static string[] Erros(FluentValidation.Results.ValidationResult r) => r.Errors.Select(e => e.ErrorMessage).ToArray();

    [Fact]
    public async Task Cliente_sem_cpf_so_passa_com_a_permissao_e_celular_deve_ser_valido()
    {
        var cliente = new ClienteDto { Nome = "Maria", TelefoneCelular = "31987654321" };

        // Without a CPF/CNPJ the only error is the missing document, and the same client passes
        // once the user holds Clientes.Cadastrar.SemCpfCnpj.
        Assert.Equal(["O CPF/CNPJ deve ser informado."], Erros(await new ClienteValidation(new UsuarioAtual()).ValidateAsync(cliente)));
        Assert.True((await new ClienteValidation(new UsuarioAtual("Clientes.Cadastrar.SemCpfCnpj")).ValidateAsync(cliente)).IsValid);

        cliente.CpfCnpj = "52998224725";
        // With a valid CPF, a ten-digit number is refused as mobile while the same number is
        // accepted as landline, leaving exactly one error.
        cliente.TelefoneCelular = "3133334444";
        cliente.TelefoneFixo = "3133334444";
        Assert.Equal(["Número de telefone celular inválido"], Erros(await new ClienteValidation(new UsuarioAtual()).ValidateAsync(cliente)));
    }

    [Fact]
    public void Instalacao_exige_numero_e_cep_de_8_digitos()
    {
        Assert.True(new InstalacaoValidation().Validate(new InstalacaoDto { NumeroInstalacao = "3001234567", EndCep = "30140071" }).IsValid);
        // "30140-071" is refused here, so CEPs must reach this validator as bare digits.
        Assert.Equal(["O número da instalação deve ser informado", "O CEP deve conter 8 digitos"],
            Erros(new InstalacaoValidation().Validate(new InstalacaoDto { NumeroInstalacao = "", EndCep = "30140-071" })));
    }

    [Fact]
    public void Contrato_exige_carteira_instalacao_e_consorcio()
    {
        Assert.True(new ContratoValidation().Validate(new ContratoDto { CarteiraCobrancaId = 1, InstalacaoId = 2, ConsorcioId = 3 }).IsValid);
        Assert.Equal(3, new ContratoValidation().Validate(new ContratoDto()).Errors.Count);
    }

    [Fact]
    public void TipoInstalacao_exige_descricao()
    {
        Assert.True(new TipoInstalacaoValidation().Validate(new TipoInstalacaoDto { Descricao = "Monofásico" }).IsValid);
        Assert.Contains("A descrição deve ser informada", Erros(new TipoInstalacaoValidation().Validate(new TipoInstalacaoDto { Descricao = "" })));
    }

    [Fact]
    public void AutoCadastro_valida_cadastro_completo_e_aponta_cada_falta()
    {
        var cmd = new AutoCadastroCommand
        {
            Nome = "Maria Silva", CpfCnpj = "52998224725", TelefoneCelular = "31987654321", DataNascimento = new DateTime(1990, 5, 1),
            EndCep = "30140071", EndBairro = "Centro", EndNumero = "10", EndLogradouro = "Rua A", MunicipioId = 1
        };
        Assert.True(new AutoCadastroValidator().Validate(cmd).IsValid);

        // A 3-character name, a 14-digit CNPJ with a wrong check digit and a 3-digit mobile each
        // give one message, in this order.
        cmd.CpfCnpj = "11222333000180";
        cmd.TelefoneCelular = "123";
        cmd.Nome = "Ana";
        Assert.Equal(["O Nome deve ter no mínimo 5 caracteres", "CNPJ inválido", "Número de celular inválido"], Erros(new AutoCadastroValidator().Validate(cmd)));

        // Ten digits is neither a CPF's 11 nor a CNPJ's 14, and the generic CPF/CNPJ message is
        // expected instead of the CNPJ one.
        cmd.CpfCnpj = "5299822472";
        Assert.Contains("CPF/CNPJ inválido", Erros(new AutoCadastroValidator().Validate(cmd)));
    }
}
