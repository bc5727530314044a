// Stand-in for the POS terminal: it sets the plugin context from its arguments (terminal name, restaurant
// name, department code), creates the plugin, and disposes it at a line or the end of standard input.
using System;

using Plugin;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;

namespace FrontHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new Operations(new Terminal(Guid.NewGuid(), args[0]),
                                                      args.Length > 2 ? new Restaurant(args[1], args[2]) : null);
            var plugin = new EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
            return 0;
        }
    }

    public sealed record Terminal(Guid Id, string Name) : ITerminal;

    public sealed record Restaurant(string Name, string DepartmentCode) : IRestaurant;

    public sealed class Operations(ITerminal terminal, IRestaurant restaurant) : IOperationService
    {
        public ITerminal GetHostTerminal() => terminal;

        public IRestaurant GetHostRestaurant() => restaurant;
    }

    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine($"INFO {message}");

        public void Warn(string message) => Console.WriteLine($"WARN {message}");

        public void Error(string message) => Console.WriteLine($"ERROR {message}");

        public void Error(string message, Exception exception) => Console.WriteLine($"ERROR {message} {exception}");
    }
}
