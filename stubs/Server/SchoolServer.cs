// Stand-in for the school's server (not the real one): builds the web app over the data file.
namespace RenriRen.Server;

public static class SchoolServer
{
    /// <summary>
    /// The server, not started: args are ASP.NET Core's (e.g. "--urls", "http://127.0.0.1:0"); after
    /// StartAsync the bound address is in IServerAddressesFeature.
    /// </summary>
    public static WebApplication Create(string dataPath, params string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var school = School.Load(dataPath);
        builder.Services.AddSingleton(school);
        var app = builder.Build();

        // One request at a time, so the in-memory data needs no locks.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                await next(ctx);
            }
            catch (ApiException e)
            {
                await Api.WriteError(ctx, e);
            }
            catch (Exception e) when (!ctx.Response.HasStarted)
            {
                app.Logger.LogError(e, "Request {Path} failed", ctx.Request.Path);
                await Api.WriteError(ctx, new ApiException(500, "An internal error occurred during your request!", e.Message));
            }
            finally
            {
                gate.Release();
            }
        });

        AccountEndpoints.Map(app, school);
        MobileEndpoints.Map(app, school);
        DashboardEndpoints.Map(app, school);
        TeacherEndpoints.Map(app, school);
        StudentEndpoints.Map(app, school);
        app.MapFallback("{*path}", ctx =>
            Api.WriteError(ctx, new ApiException(404, $"There is no endpoint {ctx.Request.Method} {ctx.Request.Path}")));
        return app;
    }
}
