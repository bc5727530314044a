using System;
using System.Collections.Generic;

using Serilog;

namespace Plugin.SailPlay
{
    public static class Plugin
    {
        private static bool running;

        /// <summary>
        /// Pushes the part's hold on the host onto subscriptions, so it is released after Stop.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information("SailPlay runs: project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}, terminal:{TerminalName}",
                            projectName, releaseVersion, releaseType, PluginContext.Operations.GetHostTerminal().Name);
            subscriptions.Push(new HostHold());
            running = true;
        }

        /// <summary>
        /// Does nothing when the start failed before Run.
        /// </summary>
        public static void Stop()
        {
            if (!running)
            {
                return;
            }

            running = false;
            Log.Information("SailPlay stopped, terminal:{TerminalName}", PluginContext.Operations.GetHostTerminal().Name);
        }

        private sealed class HostHold : IDisposable
        {
            public void Dispose()
            {
                PluginContext.Operations = null;
            }
        }
    }
}
