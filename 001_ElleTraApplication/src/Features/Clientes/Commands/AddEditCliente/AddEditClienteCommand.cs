/*
 * Creates or updates a Cliente from a ClienteDto: an Id below 1 means create, otherwise the
 * existing row is loaded and overwritten. Both branches normalise the DTO in place (CEP dashes
 * removed, zero MunicipioId nulled, phones and CPF/CNPJ reduced to digits), then validate it and
 * check CPF/CNPJ and email for uniqueness among non-deleted clients. A blank CPF/CNPJ is allowed
 * only for callers with a role claim containing "Clientes.Cadastrar.SemCpfCnpj". The client's
 * cache entry is removed, changes are saved, and the client's Id is returned. Any exception
 * becomes a failure carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Features.Clientes.Commands.AddEditCliente
{
    public class AddEditClienteCommand : IRequest<IResponse<int>>
    {
        public ClienteDto Model { get; set; }
    }

    /// <summary>
    /// Besides the base dependencies it needs ICurrentUserService, whose principal supplies the
    /// role claims for the blank CPF/CNPJ rule.
    /// </summary>
    internal class AddEditDevotoHandler : RepoMapperCacheHandler, IRequestHandler<AddEditClienteCommand, IResponse<int>>
    {
        private readonly ICurrentUserService currentUserService;
        public AddEditDevotoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ICurrentUserService currentUserService, ILogger<AddEditDevotoHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
            this.currentUserService = currentUserService;
        }

        public async Task<IResponse<int>> Handle(AddEditClienteCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The principal is fetched before branching because either branch may need its
                // role claims.
                var user = await currentUserService.GetUserPricipal();

                if (request is null)
                    return await Response<int>.FailAsync("Requisição inválida");

                Cliente cliente;

                // An Id of 0 or below selects creation. Any positive Id must match an existing
                // row, or the update branch fails.
                if (request.Model.Id < 1)
                {
                    if (string.IsNullOrEmpty(request.Model.Nome))
                        return await Response<int>.FailAsync("O nome do cliente deve ser preenchido.");

                    if (!string.IsNullOrEmpty(request.Model.EndCep))
                    {
                        // Only dashes are stripped: "12345-678" becomes "12345678" (8 characters,
                        // accepted), while "12.345-678" stays at 9 characters and is rejected. An
                        // empty CEP instead clears CepId.
                        request.Model.EndCep = request.Model.EndCep.Replace("-", "");

                        if (request.Model.EndCep.Length != 8)
                            return await Response<int>.FailAsync("O CEP infomado é inválido. O CEP deve ter 8 dígitos. Caso não saiba o CEP, deixe em branco.");
                    }
                    else
                        request.Model.CepId = null;

                    // A MunicipioId of 0 is stored as null instead of as an Id.
                    if (request.Model.MunicipioId == 0)
                        request.Model.MunicipioId = null;

                    if (!string.IsNullOrEmpty(request.Model.TelefoneCelular))
                        request.Model.TelefoneCelular = Utilidades.SoNumeros(request.Model.TelefoneCelular);

                    if (!string.IsNullOrEmpty(request.Model.TelefoneFixo))
                        request.Model.TelefoneFixo = Utilidades.SoNumeros(request.Model.TelefoneFixo);

                    // Reducing to digits makes the length test below work on masked input:
                    // "123.456.789-09" becomes 11 digits and is checked as a CPF.
                    if (!string.IsNullOrEmpty(request.Model.CpfCnpj))
                        request.Model.CpfCnpj = Utilidades.SoNumeros(request.Model.CpfCnpj);

                    if (!string.IsNullOrEmpty(request.Model.CpfCnpj))
                    {
                        // Length alone picks the document type: 11 digits are checked as a CPF, 14
                        // as a CNPJ, and any other length is rejected.
                        if (request.Model.CpfCnpj.Length == 11)
                        {
                            if (!Utilidades.ValidaCPF(request.Model.CpfCnpj))
                                return await Response<int>.FailAsync("O CPF do cliente é inválido.");
                        }
                        else if (request.Model.CpfCnpj.Length == 14)
                        {
                            if (!Utilidades.ValidaCNPJ(request.Model.CpfCnpj))
                                return await Response<int>.FailAsync("O CNPJ do cliente é inválido.");
                        }
                        else
                            return await Response<int>.FailAsync("O CPF/CNPJ do cliente é inválido. Caso não queira informar agora deixe em branco.");

                        // Uniqueness ignores soft-deleted clients (Excluido), so a deleted
                        // client's CPF/CNPJ can be registered again. Any runs the query against
                        // the database synchronously.
                        if (repo.Clientes.Any(x => !x.Excluido && x.CpfCnpj == request.Model.CpfCnpj))
                            return await Response<int>.FailAsync("Já existe um cliente cadastrado com esse CPF/CNPJ. Busque por ele, altere ou exclua o mesmo;");
                    }
                    else if (!user.FindAll("http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Any(c => c.Value.Contains("Clientes.Cadastrar.SemCpfCnpj")))
                    {
                        // Reached only when CPF/CNPJ is blank. The request fails unless one of the
                        // user's role claim values contains "Clientes.Cadastrar.SemCpfCnpj" as a
                        // substring.
                        return await Response<int>.FailAsync("O CPF do cliente deve ser informado.");
                    }

                    if (!string.IsNullOrEmpty(request.Model.Email))
                    {
                        if (!Utilidades.ValidaEmail(request.Model.Email))
                            return await Response<int>.FailAsync("O Email do cliente é inválido.");

                        // The email is compared as entered, with no trimming or case change
                        // applied first.
                        if (repo.Clientes.Any(x => !x.Excluido && x.Email == request.Model.Email))
                            return await Response<int>.FailAsync("Já existe um cliente cadastrado com esse email.");
                    }

                    // Mapping happens only after every check has passed, so a rejected request
                    // leaves nothing staged in the context. CriadoEm is set on creation only.
                    cliente = mapper.Map<Cliente>(request.Model);
                    cliente.CriadoEm = DateTime.Now;

                    // AddAsync only stages the entity; the row is written by SaveChangesAsync
                    // below.
                    await repo.Clientes.AddAsync(cliente);
                }
                else
                {
                    // Loaded with tracking, so the values mapped onto this instance are what
                    // SaveChangesAsync persists.
                    cliente = await repo.Clientes.FirstOrDefaultAsync(x => x.Id == request.Model.Id);

                    if (cliente is null)
                        return await Response<int>.FailAsync($"Cliente com ID: {request.Model.Id} não encontrado.");

                    // The update branch repeats the create branch's normalisation and checks, so a
                    // rule changed in one branch must be mirrored in the other.
                    if (string.IsNullOrEmpty(request.Model.Nome))
                        return await Response<int>.FailAsync("O nome do cliente deve ser preenchido.");

                    if (!string.IsNullOrEmpty(request.Model.EndCep))
                    {
                        request.Model.EndCep = request.Model.EndCep.Replace("-", "");

                        if (request.Model.EndCep.Length != 8)
                            return await Response<int>.FailAsync("O CEP infomado é inválido. O CEP deve ter 8 dígitos. Caso não saiba o CEP, deixe em branco.");
                    }
                    else
                        request.Model.CepId = null;

                    if (request.Model.MunicipioId == 0)
                        request.Model.MunicipioId = null;

                    if (!string.IsNullOrEmpty(request.Model.TelefoneCelular))
                        request.Model.TelefoneCelular = Utilidades.SoNumeros(request.Model.TelefoneCelular);

                    if (!string.IsNullOrEmpty(request.Model.TelefoneFixo))
                        request.Model.TelefoneFixo = Utilidades.SoNumeros(request.Model.TelefoneFixo);

                    if (!string.IsNullOrEmpty(request.Model.CpfCnpj))
                        request.Model.CpfCnpj = Utilidades.SoNumeros(request.Model.CpfCnpj);

                    if (!string.IsNullOrEmpty(request.Model.CpfCnpj))
                    {
                        if (request.Model.CpfCnpj.Length == 11)
                        {
                            if (!Utilidades.ValidaCPF(request.Model.CpfCnpj))
                                return await Response<int>.FailAsync("O CPF do cliente é inválido.");
                        }
                        else if (request.Model.CpfCnpj.Length == 14)
                        {
                            if (!Utilidades.ValidaCNPJ(request.Model.CpfCnpj))
                                return await Response<int>.FailAsync("O CNPJ do cliente é inválido.");
                        }
                        else
                            return await Response<int>.FailAsync("O CPF/CNPJ do cliente é inválido. Caso não queira informar agora deixe em branco.");


                        // This is the same rule as on create, but it excludes the client being
                        // edited, so a client can keep its own CPF/CNPJ.
                        if (repo.Clientes.Any(x => !x.Excluido && x.CpfCnpj == request.Model.CpfCnpj && x.Id != request.Model.Id))
                            return await Response<int>.FailAsync("Já existe um cliente cadastrado com esse CPF/CNPJ. Busque por ele, altere ou exclua o mesmo;");
                    }
                    else if (!user.FindAll("http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Any(c => c.Value.Contains("Clientes.Cadastrar.SemCpfCnpj")))
                    {
                        return await Response<int>.FailAsync("O CPF do cliente deve ser informado.");
                    }

                    if (!string.IsNullOrEmpty(request.Model.Email))
                    {
                        if (!Utilidades.ValidaEmail(request.Model.Email))
                            return await Response<int>.FailAsync("O Email do cliente é inválido.");

                        // The client being edited is excluded, so an unchanged email does not
                        // count as a duplicate.
                        if (repo.Clientes.Any(x => !x.Excluido && x.Email == request.Model.Email && x.Id != request.Model.Id))
                            return await Response<int>.FailAsync("Já existe um cliente cadastrado com esse email.");
                    }

                    // Maps onto the tracked instance rather than creating a new one, so the DTO's
                    // values overwrite the loaded row's fields.
                    mapper.Map(request.Model, cliente);
                }

                // Removes the entry keyed by this client's Id, for example "get-cliente_7" for Id
                // 7. The removal happens before SaveChangesAsync runs.
                cacheService.Remove($"get-cliente_{cliente.Id}");

                await repo.SaveChangesAsync();
                // cliente.Id is read after the save, so the value returned is the Id as it stands
                // once the changes are persisted.
                return await Response<int>.SuccessAsync(cliente.Id);
            }
            catch (Exception ex)
            {
                // Failures from the lookups, mapping or save end up here as a failure response
                // carrying the exception message.
                return await Response<int>.FailAsync(ex.Message);
            }
        }
    }
}
