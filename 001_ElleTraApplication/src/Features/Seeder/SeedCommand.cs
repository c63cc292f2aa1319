/*
 * Seeds the base rows in one pass: the handler checks each table group with AnyAsync, adds only
 * what is missing, links new rows through navigation properties so EF Core resolves the keys, and
 * writes everything with a single SaveChangesAsync. Running it again on a seeded database adds
 * nothing and still answers success.
 */
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Models;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Constants.Permission;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Seeder
{
    /// <summary>
    /// Fills an empty database at start-up: a user group holding every permission, the
    /// administrator given here, one Config row with a placeholder logo, and the 27 UFs with their
    /// capitals and one CEP per capital. Each part is written only while its tables are empty.
    /// </summary>
    public class SeedCommand : IRequest<IResponse>
    {
        /// <summary>
        /// Becomes the administrator's e-mail; used only when no group and no user exist.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Plain password, hashed with Utilidades.GetHashString before storing; only SenhaHash is
        /// kept on the Usuario.
        /// </summary>
        public string Senha { get; set; }
    }

    /// <summary>
    /// Has no try/catch, so a failing query or save throws to the caller instead of returning a
    /// failed IResponse.
    /// </summary>
    internal class SeedHandler(IElleTraContext repo) : IRequestHandler<SeedCommand, IResponse>
    {
        // Sigla, UF name, capital, the capital's CEP.
        private static readonly (string Sigla, string Nome, string Capital, string Cep)[] ufs =
        [
            ("AC", "Acre", "Rio Branco", "69900000"),
            ("AL", "Alagoas", "Maceió", "57000000"),
            ("AP", "Amapá", "Macapá", "68900000"),
            ("AM", "Amazonas", "Manaus", "69000000"),
            ("BA", "Bahia", "Salvador", "40000000"),
            ("CE", "Ceará", "Fortaleza", "60000000"),
            ("DF", "Distrito Federal", "Brasília", "70000000"),
            ("ES", "Espírito Santo", "Vitória", "29000000"),
            ("GO", "Goiás", "Goiânia", "74000000"),
            ("MA", "Maranhão", "São Luís", "65000000"),
            ("MT", "Mato Grosso", "Cuiabá", "78000000"),
            ("MS", "Mato Grosso do Sul", "Campo Grande", "79000000"),
            ("MG", "Minas Gerais", "Belo Horizonte", "30000000"),
            ("PA", "Pará", "Belém", "66000000"),
            ("PB", "Paraíba", "João Pessoa", "58000000"),
            ("PR", "Paraná", "Curitiba", "80000000"),
            ("PE", "Pernambuco", "Recife", "50000000"),
            ("PI", "Piauí", "Teresina", "64000000"),
            ("RJ", "Rio de Janeiro", "Rio de Janeiro", "20000000"),
            ("RN", "Rio Grande do Norte", "Natal", "59000000"),
            ("RS", "Rio Grande do Sul", "Porto Alegre", "90000000"),
            ("RO", "Rondônia", "Porto Velho", "76800000"),
            ("RR", "Roraima", "Boa Vista", "69300000"),
            ("SC", "Santa Catarina", "Florianópolis", "88000000"),
            ("SP", "São Paulo", "São Paulo", "01000000"),
            ("SE", "Sergipe", "Aracaju", "49000000"),
            ("TO", "Tocantins", "Palmas", "77000000"),
        ];

        public async Task<IResponse> Handle(SeedCommand request, CancellationToken cancellationToken)
        {
            // Both tables must be empty; one existing group or user skips the whole administrator
            // block, so the two are created together or not at all.
            if (!await repo.GruposUsuarios.AnyAsync(cancellationToken) && !await repo.Usuarios.AnyAsync(cancellationToken))
            {
                // Permissoes is every permission string from all groups, flattened and
                // deduplicated, so one listed under two groups appears once.
                var grupo = new GrupoUsuario
                {
                    Nome = "Administradores",
                    Permissoes = Permissions.GetGroupedPermissionsString().Values.SelectMany(x => x).Distinct().ToArray()
                };
                repo.GruposUsuarios.Add(grupo);
                // Linked to the group object rather than an id, since the group has no key until
                // the save; EF Core fills the foreign key then.
                repo.Usuarios.Add(new Usuario
                {
                    Nome = "Administrador",
                    Email = request.Email,
                    SenhaHash = Utilidades.GetHashString(request.Senha),
                    GrupoUsuario = grupo,
                    Ativo = true
                });
            }

            // Only the first Config is seeded; any existing row leaves this block out.
            if (!await repo.Configs.AnyAsync(cancellationToken))
            {
                // The logo is a blank 1x1 PNG placeholder, which the delinquency report requires.
                repo.Configs.Add(new Config
                {
                    ModoTexto = ModoTexto.Normal,
                    PermitirAutoCadastroCliente = false,
                    LogoEmpresa = new Arquivo { Nome = "logo.png", Bytes = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC") }
                });
            }

            // Keyed on Ufs only: with none present, 27 Ufs, 27 Municipios and 27 Ceps are added,
            // one of each per tuple.
            if (!await repo.Ufs.AnyAsync(cancellationToken))
            {
                foreach (var (sigla, nome, capital, cep) in ufs)
                {
                    var uf = new Uf { Sigla = sigla, Nome = nome };
                    // Each capital and its Cep reference the same Uf instance, so all three rows
                    // share one key after saving.
                    var municipio = new Municipio { Nome = capital, Uf = uf };
                    repo.Ufs.Add(uf);
                    repo.Municipios.Add(municipio);
                    repo.Ceps.Add(new Cep { NumeroCep = cep, Municipio = municipio, Uf = uf });
                }
            }

            // The one write for every block above; if nothing was added it saves nothing.
            await repo.SaveChangesAsync(cancellationToken);
            return await Response.SuccessAsync();
        }
    }
}
