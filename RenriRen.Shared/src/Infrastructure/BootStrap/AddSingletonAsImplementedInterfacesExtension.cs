using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using RDC.Maui.Common.BootStrap;
using Scrutor;

namespace RenriRen.Shared.Infrastructure.BootStrap
{
    public static class AddSingletonAsImplementedInterfacesExtension
    {
        /// <summary>
        /// Registers each class in the shared assembly that implements
        /// ISingletonAsImplementedInterfaces as a singleton under all of its interfaces.
        /// </summary>
        public static void AddSingletonAsImplementedInterfaces(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.Scan(i =>
                    i.FromAssembliesOf(typeof(MauiProgramShared))
                    .AddClasses(c => c.AssignableTo<ISingletonAsImplementedInterfaces>())
                    .AsImplementedInterfaces()
                    .WithSingletonLifetime());
        }
    }
}
