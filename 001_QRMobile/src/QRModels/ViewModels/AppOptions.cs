/*
 * Registers the mobile implementations of the view-model service interfaces with the dependency
 * injection container. The registrations run inside the callback that QR.ConfigureServices
 * receives together with the plugin type and environment options. Each one is a singleton, so
 * every consumer of an interface shares one instance for the app's lifetime.
 */
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.ViewModels;
using ObvoRio.Services;
using Microsoft.Extensions.DependencyInjection;
 

namespace ObvoRio.VMImplememtation
{
   public static class ServiceConfigurator
    {
        public static void Configure(IServiceCollection serviceColl, IQREnvironment options)
        { 
            ObvoRio.ViewModels.QR.ConfigureServices(serviceColl, (services)=> 
            {
                services.AddSingleton<QRModels.Interfaces.ICrypto, QRModels.Helpers.Crypto>();
                services.AddSingleton<IDocumentHelper, VMImplememtation.DocExporter>();
                services.AddSingleton<IPathProvider, FilePathProvider>();
                services.AddSingleton<IStorageService, MobStorage>();
                services.AddSingleton<ILoggingService, QRModels.Infrastructure.LoggingService>();
                services.AddSingleton<IDataServices, Service>();
                // QRDevice takes an IQREnvironment in its constructor, so the container must be
                // able to resolve one.
                services.AddSingleton<IDevice, VMImplememtation.QRDevice>();
                services.AddSingleton<IAlert, VMImplememtation.AlertImpl>();
                services.AddSingleton<IDispatcher, VMImplememtation.DispatcherProxy>();
                services.AddSingleton<IContentCacheService, ContentCacheSqliteDBService>();
                services.AddSingleton<IShoppingCartManager, ShoppingCartManager>();
            }, typeof(QRPluginImpl), options);
        }
    }
}
