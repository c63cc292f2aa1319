/*
 * Issues and renews signed JWTs, each paired with a rotating refresh token. Get authenticates
 * through a MediatR command. Refresh checks an old token's signature and the stored refresh token.
 * Both then reload the Usuario with its GrupoUsuario, refuse a user who is missing, inactive or
 * deleted, and call Emitir, which signs the claims and saves a new refresh token on that tracked
 * Usuario.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using ElleTra.Application.Features.Usuarios.Commands;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Models.Requests.Identity;
using ElleTra.Application.Models.Responses;
using ElleTra.Domain.Entities;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;

namespace ElleTra.Server.Controllers;

/// <summary>
/// Issues the JWT and its refresh token. Both actions answer a Response JSON with HTTP 200, also
/// when they refuse.
/// </summary>
[AllowAnonymous]
public class TokenController(IMediator mediator, IElleTraContext repo, IConfiguration configuration) : ControllerBase
{
    [HttpPost(TokenRoutes.Get)]
    public async Task<IActionResult> Get([FromBody] TokenRequest request)
    {
        var result = await mediator.Send(new AutententicarUsuario { Email = request.Email, SenhaHash = request.PasswordHash });
        if (!result.Succeeded)
            return Ok(Response<TokenResponse>.Fail(result.Messages));

        // The user is loaded from the same context that Emitir saves through. GrupoUsuario is
        // included so that its Permissoes can feed the role claims.
        var usuario = await repo.Usuarios
            .Include(x => x.GrupoUsuario)
            .FirstOrDefaultAsync(x => x.Id == result.Data.Id);
        if (usuario is null || !usuario.Ativo || usuario.Excluido)
            return Ok(Response<TokenResponse>.Fail("Usuário inativo ou excluído."));

        return Ok(Response<TokenResponse>.Success(await Emitir(usuario)));
    }

    [HttpPost(TokenRoutes.Refresh)]
    public async Task<IActionResult> Refresh([FromBody] RefreshTokenRequest request)
    {
        ClaimsPrincipal principal;
        try
        {
            // The token may have expired; only its signature must hold.
            principal = new JwtSecurityTokenHandler().ValidateToken(request?.Token, Parametros(configuration, false), out _);
        }
        catch (Exception)
        {
            // A wrong signature, a malformed token or a null token string makes ValidateToken
            // throw and ends here.
            return Ok(Response<TokenResponse>.Fail("Token inválido."));
        }

        // Emitir writes Usuario.Id as the NameIdentifier, so its tokens parse back to the same id.
        var id = int.Parse(principal.FindFirstValue(ClaimTypes.NameIdentifier));
        var usuario = await repo.Usuarios
            .Include(x => x.GrupoUsuario)
            .FirstOrDefaultAsync(x => x.Id == id);
        // The refresh token must equal the one stored by the latest Emitir. Each issue overwrites
        // it, so a refresh token works once and an older one fails after any later login or
        // refresh. Expiration is compared against DateTime.Now, the same clock Emitir uses to set
        // it.
        if (usuario is null || !usuario.Ativo || usuario.Excluido
            || string.IsNullOrEmpty(request.RefreshToken)
            || usuario.RefreshToken != request.RefreshToken
            || usuario.RefreshTokenExpiration < DateTime.Now)
            return Ok(Response<TokenResponse>.Fail("Token de atualização inválido."));

        return Ok(Response<TokenResponse>.Success(await Emitir(usuario)));
    }

    /// <summary>The validation the bearer scheme and the refresh both use.</summary>
    public static TokenValidationParameters Parametros(IConfiguration configuration, bool validarValidade = true) => new()
    {
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"])),
        ValidateIssuer = false,
        ValidateAudience = false,
        ValidateLifetime = validarValidade,
        ClockSkew = TimeSpan.Zero
    };

    private async Task<TokenResponse> Emitir(Usuario usuario)
    {
        // A user without a group gets no permissions. The joined role claim is then an empty
        // string, and no per-permission claims follow.
        var permissoes = usuario.GrupoUsuario?.Permissoes ?? [];

        // The pages read the first role claim as one comma-joined list; IsInRole needs one claim
        // per permission.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, usuario.Id.ToString()),
            new(ClaimTypes.Name, usuario.Email ?? ""),
            new(ClaimTypes.Email, usuario.Email ?? ""),
            new(ClaimTypes.Role, string.Join(",", permissoes))
        };
        // Example: permissions ["A", "B"] give the role claims "A,B", "A" and "B".
        claims.AddRange(permissoes.Select(p => new Claim(ClaimTypes.Role, p)));

        var credenciais = new SigningCredentials(Parametros(configuration).IssuerSigningKey, SecurityAlgorithms.HmacSha256);
        // No issuer or audience is set, which matches validation that skips both. With ClockSkew
        // at zero, the token is refused the moment its 8 hours run out.
        var token = new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddHours(8), signingCredentials: credenciais);

        usuario.RefreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        usuario.RefreshTokenExpiration = DateTime.Now.AddDays(7);
        // The new refresh token is saved before the response, so a client never holds one the
        // database does not know.
        await repo.SaveChangesAsync();

        // UserImageURL is the anonymous image route with {id} replaced. FotoUsuarioId 15 gives
        // that template with 15 in place of {id}, and no photo gives null.
        return new TokenResponse
        {
            Token = new JwtSecurityTokenHandler().WriteToken(token),
            RefreshToken = usuario.RefreshToken,
            UserImageURL = usuario.FotoUsuarioId.HasValue ? ArquivosRoutes.GetBytesById.Replace("{id}", usuario.FotoUsuarioId.ToString()) : null
        };
    }
}
