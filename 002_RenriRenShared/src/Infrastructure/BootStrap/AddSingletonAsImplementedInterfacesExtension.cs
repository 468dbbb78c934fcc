using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using RDC.Maui.Common.BootStrap;
using Scrutor;

namespace RenriRen.Shared.Infrastructure.BootStrap
{
    public static class AddSingletonAsImplementedInterfacesExtension
    {
        /// <summary>
        /// Registers each class in the calling assembly that implements
        /// ISingletonAsImplementedInterfaces as a singleton under all of its interfaces. It must be
        /// called from the assembly that holds those classes.
        /// </summary>
        public static void AddSingletonAsImplementedInterfaces(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.Scan(i =>
                    i.FromCallingAssembly()
                    .AddClasses(c => c.AssignableTo<ISingletonAsImplementedInterfaces>())
                    .AsImplementedInterfaces()
                    .WithSingletonLifetime());
        }
    }
}
