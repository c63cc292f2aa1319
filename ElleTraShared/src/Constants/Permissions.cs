/*
 * Holds the permission strings as constants, one nested static class per group, each value written
 * as Group.Action. GetGroupedPermissionsString reads them back by reflection: it maps each public
 * nested class name to the values of its public static fields. A new constant or nested class
 * therefore shows up there with no other edit. Every public static field in a nested class must be
 * a string, since each value is cast to string.
 */
using System.Reflection;

namespace ElleTra.Shared.Constants.Permission;

/// <summary>
/// Every permission that the pages and handlers test, one nested class per group. A user's
/// permissions travel as Role claims.
/// </summary>
public static class Permissions
{
    public static class Caixas
    {
        public const string Listar = "Caixas.Listar";
    }

    public static class CarteirasCobranca
    {
        /// <summary>
        /// Claims are matched against these values, not against the field names, so changing a
        /// value changes which claims grant it.
        /// </summary>
        public const string Cadastrar = "CarteirasCobranca.Cadastrar";
        public const string Editar = "CarteirasCobranca.Editar";
        public const string Excluir = "CarteirasCobranca.Excluir";
        public const string AlterarVencimento = "CarteirasCobranca.AlterarVencimento";
    }

    public static class Clientes
    {
        public const string Cadastrar = "Clientes.Cadastrar";
        /// <summary>
        /// Its value adds a third segment under Clientes.Cadastrar instead of following
        /// Group.Field, so claims must carry this exact string.
        /// </summary>
        public const string CadastrarSemCpfCnpj = "Clientes.Cadastrar.SemCpfCnpj";
        public const string Editar = "Clientes.Editar";
        public const string Excluir = "Clientes.Excluir";
    }

    public static class Consorcios
    {
        public const string Cadastrar = "Consorcios.Cadastrar";
        public const string Editar = "Consorcios.Editar";
        public const string Excluir = "Consorcios.Excluir";
    }

    public static class GruposClientes
    {
        public const string Cadastrar = "GruposClientes.Cadastrar";
        public const string Editar = "GruposClientes.Editar";
        public const string Excluir = "GruposClientes.Excluir";
    }

    public static class GruposUsuarios
    {
        public const string Cadastrar = "GruposUsuarios.Cadastrar";
        public const string Editar = "GruposUsuarios.Editar";
        public const string Excluir = "GruposUsuarios.Excluir";
    }

    public static class Instalacoes
    {
        public const string Cadastrar = "Instalacoes.Cadastrar";
        public const string Editar = "Instalacoes.Editar";
        public const string Excluir = "Instalacoes.Excluir";
    }

    public static class TiposInstalacao
    {
        public const string Cadastrar = "TiposInstalacao.Cadastrar";
        public const string Editar = "TiposInstalacao.Editar";
        public const string Excluir = "TiposInstalacao.Excluir";
    }

    public static class Titulos
    {
        public const string GerarFaturamento = "Titulos.GerarFaturamento";
        public const string Importar = "Titulos.Importar";
        public const string Imprimir = "Titulos.Imprimir";
    }

    /// <summary>Group name (the nested class) to its permission strings.</summary>
    public static Dictionary<string, List<string>> GetGroupedPermissionsString() =>
        typeof(Permissions).GetNestedTypes().ToDictionary(
            t => t.Name,
            t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null)).ToList());
}
