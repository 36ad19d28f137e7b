/*
 * Starts the ASP.NET Core host with Castle Windsor as ABP's container, registers the
 * SaasWebHostModule module graph, and runs ABP's middleware before routing maps the controllers.
 */
using Abp.AspNetCore;
using Abp.Dependency;
using Abp.AspNetCore.Dependency;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Saas.Web.Host;

var builder = WebApplication.CreateBuilder(args);
builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
builder.Services.AddControllers();
builder.Services.AddAbpWithoutCreatingServiceProvider<SaasWebHostModule>();

var app = builder.Build();
app.UseAbp();
app.UseRouting();
app.MapControllers();
app.Run();
