using Jalrinix.EquipmentManagement;
using Jalrinix.EquipmentManagement.Host;
using Volo.Abp;

// The host's part of an ABP HTTP host: it builds the ABP application and serves every
// application service of the module as POST /api/{service}/{method}; see ApiDispatcher.
var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<EquipmentManagementHostModule>();

var app = builder.Build();
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);

var dispatcher = new ApiDispatcher(typeof(EquipmentManagementApplicationModule).Assembly);
app.MapPost("/api/{service}/{method}", dispatcher.HandleAsync);

await app.RunAsync();
