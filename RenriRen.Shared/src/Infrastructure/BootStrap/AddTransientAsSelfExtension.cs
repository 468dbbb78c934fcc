using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using RDC.Maui.Common.BootStrap;
using Scrutor;

namespace RenriRen.Shared.Infrastructure.BootStrap
{
    public static class AddTransientAsSelfExtension
    {
        /// <summary>
        /// Registers each class in the shared assembly that implements ITransientAsSelf under its
        /// own type, so every resolve returns a new instance.
        /// </summary>
        public static void AddTransientAsSelf(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.Scan(i =>
                i.FromAssembliesOf(typeof(MauiProgramShared))
                .AddClasses(c => c.AssignableTo<ITransientAsSelf>())
                    .AsSelf()
                    .WithTransientLifetime());
        }
    }
}
