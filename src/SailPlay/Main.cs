using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.SailPlay
{
    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            // Reading the terminal name calls the host, so a till without a terminal makes Run
            // throw.
            Log.Information("SailPlay started: project {ProjectName}, version {ReleaseVersion}, env {ReleaseType}, terminal {TerminalName}",
                projectName, releaseVersion, releaseType, PluginContext.Operations.GetHostTerminal().Name);
        }

        public static void Stop()
        {
            Log.Information("SailPlay stopped.");
        }
    }
}
