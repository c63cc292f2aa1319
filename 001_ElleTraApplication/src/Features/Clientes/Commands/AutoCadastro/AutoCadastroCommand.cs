/*
 * Registers a customer from a self-service request, and PreCadastro picks one of two paths. The
 * handler first runs the injected validator and strips the CEP. It then either completes a
 * pre-registration found by Email, or, for a full registration, rejects duplicate name, CPF/CNPJ
 * and phone numbers before mapping the request to a new Cliente. Both paths end in one
 * SaveChangesAsync, and its affected-row count is returned as the success data.
 */
using AutoMapper;

using FluentValidation;

using MediatR;

using Microsoft.EntityFrameworkCore;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

using System.ComponentModel.DataAnnotations;

namespace ElleTra.Application.Features.Clientes.Commands.AutoCadastro
{
    /// <summary>
    /// The Required attributes mark Nome, Email and HashSenha, but Handle checks the request
    /// through the injected IValidator, not through these attributes.
    /// </summary>
    public class AutoCadastroCommand : IRequest<IResponse>
    {
        [Required]
        public string Nome { get; set; }
        public string CpfCnpj { get; set; }
        [Required]
        public string Email { get; set; }
        [Required]
        public string HashSenha { get; set; }
        public Sexo Sexo { get; set; }
        public EstadoCivil EstadoCivil { get; set; }
        public string TelefoneCelular { get; set; }
        public string TelefoneFixo { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string EndLogradouro { get; set; }
        public string EndNumero { get; set; }
        public string EndComplemento { get; set; }
        public string EndBairro { get; set; }
        public string EndCep { get; set; }
        public int? MunicipioId { get; set; }
        public int? UfId { get; set; }
        /// <summary>
        /// When true, Handle matches an existing record by Email instead of running the duplicate
        /// checks. It defaults to false, so a request that omits it takes the full-registration
        /// path.
        /// </summary>
        public bool PreCadastro { get; set; } = false;
    }
    internal class AutoCadastroHandler :  IRequestHandler<AutoCadastroCommand, IResponse>
    {
        private readonly IMapper mapper;
        private readonly IElleTraContext repo;
        private readonly IValidator<AutoCadastroCommand> validator;

        public AutoCadastroHandler(IMapper mapper, IElleTraContext repo, IValidator<AutoCadastroCommand> validator )
        {
            this.mapper = mapper;
            this.repo = repo;
            this.validator = validator;
        }
        public async Task<IResponse> Handle(AutoCadastroCommand request, CancellationToken cancellationToken)
        {
            // Any validation failure returns all error messages in one failure response, before
            // the database is touched.
            var valRes = await validator.ValidateAsync(request, cancellationToken);
            if (!valRes.IsValid)
            {
                return await Response
                    .FailAsync(valRes.Errors.Select(x => x.ErrorMessage).ToList());
            }
            // remove tudo do cep que não for numeros
            if(!string.IsNullOrEmpty(request.EndCep))
                request.EndCep = Application.Models.Utilidades.SoNumeros(request.EndCep);
            // devoto ends up either as a newly added entity or as a tracked existing one, and in
            // both cases the single SaveChangesAsync below persists it.
            Cliente devoto;
            if (request.PreCadastro)
            {
                // busca um cliente pelo email para preencher os campos ainda em branco
                devoto = await repo.Clientes
                    .FirstOrDefaultAsync(x => x.Email == request.Email);
                // um cadastro que já possui senha não é mais um pré-cadastro
                if (devoto != null && !string.IsNullOrEmpty(devoto.HashSenha))
                {
                    return await Response.FailAsync("Já existe um usuário cadastrado com esse Email");
                }
                // With no row for this email the pre-registration creates one; otherwise the
                // mapper writes the request onto the existing tracked entity.
                if (devoto == null)
                {
                    devoto = mapper.Map<Cliente>(request);
                    await repo.Clientes.AddAsync(devoto);
                }
                else
                    mapper.Map(request, devoto);
            }
            else
            {
                // Each duplicate check returns on the first match, so a request that clashes on
                // both name and CPF/CNPJ reports only the name.
                if(repo.Clientes.Any(x => x.Nome.Equals(request.Nome)))
                {
                    return await Response.FailAsync("Já existe um usuário cadastrado com esse Nome");
                }

                if (repo.Clientes.Any(x => x.CpfCnpj.Equals(request.CpfCnpj)))
                {
                    return await Response.FailAsync("Já existe um usuário cadastrado com esse CPF/CNPJ");
                }

                // Phone numbers are optional, so uniqueness is checked only when a value was sent,
                // and an empty phone never blocks a registration.
                if(!string.IsNullOrEmpty(request.TelefoneCelular) )
                {
                    if (repo.Clientes.Any(x => x.TelefoneCelular.Equals(request.TelefoneCelular)))
                    {
                        return await Response.FailAsync("Já existe um usuário cadastrado com esse Número de Celular");
                    }
                }
                if (!string.IsNullOrEmpty(request.TelefoneFixo))
                {
                    if (repo.Clientes.Any(x => x.TelefoneFixo.Equals(request.TelefoneFixo)))
                    {
                        return await Response.FailAsync("Já existe um usuário cadastrado com esse Número de Telefone Fixo");
                    }
                }


                devoto = mapper.Map<Cliente>(request);
                await repo.Clientes.AddAsync(devoto);

            }
 
            // The row count is passed through as the Response data, e.g. 1 for a new customer
            // insert that adds no related rows.
            var affectedRows = await repo.SaveChangesAsync();

            return await Response<int>.SuccessAsync(affectedRows, "Cadastro efetuado com sucesso");
        }
    }
}
