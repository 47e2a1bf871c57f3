using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrideLor.Mobile.Core;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Database;
using BrideLor.Mobile.Database.Repos;
using BrideLor.Mobile.Database.Repos.Abstracts;
using BrideLor.Mobile.Features.JobDetails;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Features.JobSearch;
using BrideLor.Mobile.Features.Login;
using BrideLor.Mobile.Features.Main;
using BrideLor.Mobile.Features.Settings;
using BrideLor.Mobile.Helpers;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.Proxies;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using Microsoft.Extensions.DependencyInjection;
using PubSub.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace BrideLor.Mobile
{
    public class App : Application
    {
        public App()
        {
            RegisterDependencies();
            InitializeRollbar();

            this.Subscribe<UserUnauthorized>(m => Device.BeginInvokeOnMainThread(async () => await OnUserUnauthorized()));
            this.Subscribe<StartLocatoinBackgroundService>(async m => await StartLocationListening());
            this.Subscribe<StopLocatoinBackgroundService>(async m => await DependencyResolver.Resolve<ILocationService>().StopListeningAsync());

            if (Settings.Credential.Valid)
            {
                DependencyResolver.Resolve<NavigationService>().ShowMainPage();
            }
            else
            {
                DependencyResolver.Resolve<NavigationService>().ShowLoginPage();
            }
        }

        protected override async void OnStart()
        {
            if (Settings.EnableBackgroundLocation)
            {
                await StartLocationListening();
                try
                {
                    await DependencyResolver.Resolve<ILocationService>().SendCurrentLocationIfUpdated();
                }
                catch (Exception exception)
                {
                    Logger.Instance.WriteWarning("Exception while sending the current location", exception: exception);
                }
            }
        }

        private static async Task StartLocationListening()
        {
            await DependencyResolver.Resolve<ILocationService>().StartListeningAsync(TimeSpan.FromMinutes(1), 100);
        }

        /// <summary>
        /// The session has ended: the credential and profile are forgotten and sign-in is shown.
        /// </summary>
        private async Task OnUserUnauthorized()
        {
            if (MainPage is LoginPage)
            {
                return;
            }

            Settings.Credential = null;
            await DependencyResolver.Resolve<IUserRepo>().DeleteUserProfile();
            DependencyResolver.Resolve<NavigationService>().ShowLoginPage();
        }

        private static void InitializeRollbar()
        {
            if (Rollbar.RollbarInfrastructure.Instance.IsInitialized)
            {
                return;
            }

            var config = new Rollbar.RollbarInfrastructureConfig(Settings.RollbarAccessToken, "production");
            config.RollbarLoggerConfig.RollbarDestinationOptions.Reconfigure(
                new Rollbar.RollbarDestinationOptions(Settings.RollbarAccessToken, "production", Settings.RollbarEndpoint));
            Rollbar.RollbarInfrastructure.Instance.Init(config);
        }

        private static void RegisterDependencies()
        {
            var services = new ServiceCollection();
            services.AddSingleton(UserDialogs.Instance);
#if DEBUG
            services.AddSingleton<ILogger, DebugLogger>();
#else
            services.AddSingleton<ILogger, RollbarLogger>();
#endif
            services.AddSingleton<NavigationService>();
            services.AddSingleton(typeof(IDbSet<>), typeof(DbSet<>));
            services.AddSingleton<IUserRepo, UserRepo>();
            services.AddSingleton<IUserService, UserService>();
            services.AddSingleton<IAnalyticsService, AnalyticsService>();
            services.AddSingleton<ILoginProxy, LoginProxy>();
            services.AddSingleton<ILocationProxy, LocationProxy>();
            services.AddSingleton<IAppointmentProxy, AppointmentProxy>();
            services.AddSingleton<ILoginService, LoginService>();
            services.AddSingleton<ILocationService, LocationService>();
            services.AddSingleton<IAppointmentService, AppointmentService>();
            services.AddTransient<LoginViewModel>();
            services.AddTransient<MainViewModel>();
            services.AddTransient<JobsViewModel>();
            services.AddTransient<JobFiltersViewModel>();
            services.AddTransient<JobSearchViewModel>();
            services.AddTransient<JobDetailsViewModel>();
            services.AddTransient<JobNoteViewModel>();
            services.AddTransient<SignJobViewModel>();
            services.AddTransient<SettingsViewModel>();
            DependencyResolver.Initialize(services);
        }
    }
}
