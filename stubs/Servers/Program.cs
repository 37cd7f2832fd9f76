// Stand-in servers, for tests and trials: starts the named stand-in servers, or all of them, each
// on its own port of 127.0.0.1, and runs until Ctrl+C or SIGTERM.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Stubs.Servers
{
    /// <summary>
    /// dotnet run --project stubs/Servers -- [all|apriva ...]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The servers by name; each builds its application on its own port.
        /// </summary>
        private static readonly Dictionary<string, Func<WebApplication>> Servers = new Dictionary<string, Func<WebApplication>>(StringComparer.OrdinalIgnoreCase)
        {
            { "apriva", () => AprivaServer.Create() },
            { "usat", () => UsatServer.Create() },
            { "heartland", () => HeartlandServer.Create() },
            { "backoffice", () => BackOfficeServer.Create() },
            { "volante", () => VolanteServer.Create() },
            { "talveno", () => TalveNoServer.Create() },
            { "cashcard", () => CashCardServer.Create() }
        };

        public static async Task<int> Main(string[] args)
        {
            var names = args.Length == 0 || args.Contains("all", StringComparer.OrdinalIgnoreCase) ? Servers.Keys.ToList() : args.ToList();
            var unknown = names.Where(x => !Servers.ContainsKey(x)).ToList();
            if (unknown.Any())
            {
                Console.Error.WriteLine("unknown server: " + string.Join(", ", unknown) + "; known: all, " + string.Join(", ", Servers.Keys));
                return 2;
            }

            var apps = new List<WebApplication>();
            foreach (var name in names)
            {
                var app = Servers[name]();
                await app.StartAsync();
                Console.WriteLine(name + " listening on " + string.Join(", ", app.Urls));
                apps.Add(app);
            }

            await Task.WhenAny(apps.Select(x => x.WaitForShutdownAsync()));
            foreach (var app in apps)
            {
                await app.StopAsync();
            }

            return 0;
        }
    }
}
