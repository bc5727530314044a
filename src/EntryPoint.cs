/*
 * Startup and shutdown for the iiko Front plugin. The constructor configures Serilog to write to
 * Sentry and to the iiko log, initializes PluginContext and ViewSession, then starts
 * SailPlay.Plugin and hands it a shared stack that collects the disposables it creates. Dispose
 * undoes this in reverse: it stops SailPlay, pops and disposes each subscription, shuts down
 * ViewSession, and flushes Serilog. Failures at any step are logged through the host log and do
 * not stop later steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Plugin.LogEventSinks;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Organization;
using Sentry.Serilog;
using Serilog;
using static Plugin.Consts;

namespace Plugin
{
    [PluginLicenseModuleId(PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Filled by SailPlay.Plugin.Run; as a stack, Dispose releases the most recently added
        /// subscription first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // A startup failure is only logged, so the host still gets a constructed plugin with
            // whatever was set up before the throw.
            try
            {
                // The logger is configured first so that the Warning below, and any Serilog calls
                // made by Run, reach the sinks.
                InitializeComponents();
                ViewSession.Initialize();
                SailPlay.Plugin.Run(subscriptions, ProjectName, ReleaseType, ReleaseVersion);
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", ProjectName, ReleaseVersion, ReleaseType);
            }
            catch (Exception e)
            {
                // The host log is used here because the failure may have come from
                // InitializeLogger itself, leaving Serilog unconfigured.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        /// <summary>
        /// The same four properties are added both as event properties and as Sentry default tags,
        /// so they appear on every event in both places.
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                         .Enrich.WithProperty(nameof(ProjectName), ProjectName)
                         .Enrich.WithProperty(nameof(SourceName), SourceName)
                         .Enrich.WithProperty(nameof(ReleaseVersion), ReleaseVersion)
                         .Enrich.WithProperty(nameof(ReleaseType), ReleaseType)
                         .WriteTo.Sentry(
                                         options =>
                                         {
                                             options.Dsn = SentryDsn;
                                             options.SendDefaultPii = true;
                                             options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                                             options.MaxBreadcrumbs = 100;
                                             options.Environment = ReleaseType;
                                             options.Release = ReleaseVersion;
                                             options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                                             // Warning and above become Sentry events, while
                                             // Information and above are kept as breadcrumbs, up
                                             // to 100, attached to those events.
                                             options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                                             options.DefaultTags.Add(nameof(ProjectName), ProjectName);
                                             options.DefaultTags.Add(nameof(SourceName), SourceName);
                                             options.DefaultTags.Add(nameof(ReleaseVersion), ReleaseVersion);
                                             options.DefaultTags.Add(nameof(ReleaseType), ReleaseType);
                                             AddIikoTags(options);
                                         })
                         .WriteTo.IikoSink()
                         .CreateLogger();
        }

        /// <summary>
        /// Tags Sentry events with the terminal and restaurant the plugin runs on, read from the
        /// host API while the logger is being built.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions options)
        {
            var hostTerminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", hostTerminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", hostTerminal.Name);

            var hostRestaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", hostRestaurant.Name);
            options.DefaultTags.Add("DepartmentCode", hostRestaurant.DepartmentCode);
        }

        public void Dispose()
        {
            // SailPlay is stopped before its subscriptions are disposed; a COM object that is
            // already invalid is ignored without logging.
            try
            {
                SailPlay.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            while (subscriptions.Any())
            {
                // Each Dispose has its own try, so one failing subscription does not leave the
                // remaining ones undisposed.
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // Serilog is flushed last so that pending events are sent to Sentry; the final message
            // then goes straight to the host log.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
