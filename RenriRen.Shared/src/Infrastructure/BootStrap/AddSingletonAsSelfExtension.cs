using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using RDC.Maui.Common.BootStrap;
using Scrutor;

namespace RenriRen.Shared.Infrastructure.BootStrap
{
    public static class AddSingletonAsSelfExtension
    {
        /// <summary>
        /// Registers each class in the shared assembly that implements ISingletonAsSelf as a
        /// singleton under its own type.
        /// </summary>
        public static void AddSingletonAsSelf(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.Scan(i =>
                i.FromAssembliesOf(typeof(MauiProgramShared))
                .AddClasses(c => c.AssignableTo<ISingletonAsSelf>())
                    .AsSelf()
                    .WithSingletonLifetime());
        }
    }
}
