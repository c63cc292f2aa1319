/*
 * Declares a generic holder whose only member is a private delegate field that turns a paged query
 * into a paged list of T.
 */
using AutoMapper;

using Microsoft.Extensions.Logging;

using ElleTra.Application.Features;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;

using System.Linq.Expressions;

namespace ElleTra.Application.Features;

internal class BasePagedHandler<T>
{
    private Func<BasePagedQuery, ListaPaginada<T>> List;
}
