/*
 * Configures and starts the API server. It registers MediatR handlers, AutoMapper profiles and
 * FluentValidation validators from the Application assembly. It adds the Npgsql context, caching,
 * current-user, report and confirmation services, the banks and JWT bearer authentication. At
 * startup it creates the database schema when it is missing, runs the seed command, maps the
 * controllers and serves the WebAssembly app's files with index.html as the fallback.
 */
using ElleTra.Application.Features.Seeder;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Server.Context;
using ElleTra.Server.Controllers;
using ElleTra.Server.Services;
using ElleTra.Server.Services.Bancos;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Globalization;

// The code writes DateTime.Now (Kind Local) everywhere.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
// The code formats and parses dates and money as pt-BR.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");

var builder = WebApplication.CreateBuilder(args);
// The Application assembly, found through Utilidades, is scanned by the three registrations below.
var application = typeof(Utilidades).Assembly;

builder.Services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(application));
builder.Services.AddAutoMapper(cfg => { }, application);
builder.Services.AddValidatorsFromAssembly(application);

builder.Services.AddDbContext<ElleTraContext>((sp, options) => options.UseNpgsql(sp.GetRequiredService<IConfiguration>().GetConnectionString("ElleTra")));
// The interface resolves to the same scoped context, so one request shares a single change
// tracker.
builder.Services.AddScoped<IElleTraContext>(sp => sp.GetRequiredService<ElleTraContext>());

builder.Services.AddMemoryCache();
builder.Services.AddHttpContextAccessor();
// CacheService is registered as a singleton, so one instance serves every request.
builder.Services.AddSingleton<ICacheService, CacheService>();
builder.Services.AddScoped<ICurrentUserService, CurrentUserService>();
builder.Services.AddScoped<IServicoRelatorio, ServicoRelatorio>();
builder.Services.AddScoped<IConfirmationService, ConfirmationService>();
builder.Services.AddBancos(builder.Configuration);

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = TokenController.Parametros(builder.Configuration));
builder.Services.AddAuthorization();

// Every business answer is HTTP 200 with the Response JSON, so a model that does not bind is left
// to the handler instead of becoming a 400.
builder.Services.AddControllers(options => options.Filters.Add<ExcecaoFilter>());
builder.Services.Configure<ApiBehaviorOptions>(options => options.SuppressModelStateInvalidFilter = true);

var app = builder.Build();

// The context is scoped, so it has to be resolved from a created scope rather than from the root
// provider.
using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when the database has none; it applies no migrations.
    scope.ServiceProvider.GetRequiredService<ElleTraContext>().Database.EnsureCreated();
    // The seed runs at every start, with its e-mail and password taken from configuration.
    await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new SeedCommand
    {
        Email = app.Configuration["Seed:Email"],
        Senha = app.Configuration["Seed:Senha"]
    });
}

// Authentication runs first so that authorization sees the user from the JWT.
app.UseAuthentication();
app.UseAuthorization();

app.MapStaticAssets();
app.MapControllers();
// Paths that match no file or controller return index.html, so the WebAssembly router handles
// them.
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program { }
