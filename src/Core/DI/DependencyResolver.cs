/*
 * Wraps one service provider built from the app's registrations. Initialize must run before any
 * Resolve, and Resolve throws for a type that was not registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace BrideLor.Mobile.Core.DI
{
    public static class DependencyResolver
    {
        private static IServiceProvider _provider;

        public static void Initialize(IServiceCollection services)
        {
            _provider = services.BuildServiceProvider();
        }

        public static T Resolve<T>()
        {
            return _provider.GetRequiredService<T>();
        }
    }
}
