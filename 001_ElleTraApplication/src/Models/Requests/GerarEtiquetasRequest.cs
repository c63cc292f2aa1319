/*
 * Bundles a ConfigEtiqueta, a list of Cliente entities and an optional DevotosIds array that
 * defaults to null.
 */
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Models.Requests;

public record GerarEtiquetasRequest(ConfigEtiqueta ConfigEtiqueta, List<Cliente> Clientes, int[]? DevotosIds = null);
