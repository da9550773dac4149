// Does the till host's part: loads the plug-in when the licence holds its module, unloads it on Enter.
using System;
using System.Reflection;
using Plugin;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Stubs;

var moduleId = typeof(EntryPoint).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
// Checked before any context is set, so a refused module exits with 1 and nothing is loaded.
if (!LicenseServer.HoldsModule(moduleId))
{
    Console.Error.WriteLine($"The licence lacks module {moduleId}: the plug-in was not loaded.");
    return 1;
}

// Both must be in place before EntryPoint is built, since building it logs and reads the host
// terminal.
PluginContext.Log = new ConsoleLog();
// Terminal name, restaurant name and department code, in that order; fewer than three arguments
// throws IndexOutOfRangeException.
PluginContext.Operations = new Till(args[0], args[1], args[2]);
// Leaving the block disposes the plug-in, which is the unload.
using (new EntryPoint())
{
    Console.WriteLine("Plug-in loaded; press Enter to unload it.");
    Console.ReadLine();
}

return 0;

internal sealed class ConsoleLog : ILog
{
    public void Error(string message, Exception exception) => Console.WriteLine($"Error: {message}\n{exception}");
    public void Error(string message) => Console.WriteLine($"Error: {message}");
    public void Info(string message) => Console.WriteLine($"Info: {message}");
    public void Warn(string message) => Console.WriteLine($"Warn: {message}");
}

/// <summary>
/// Serves as terminal and restaurant at once, so both getters return itself; the explicit Names
/// keep the two apart.
/// </summary>
internal sealed class Till(string terminalName, string restaurantName, string departmentCode) : IOperationService, ITerminal, IRestaurant
{
    public Guid Id { get; } = Guid.NewGuid();
    string ITerminal.Name => terminalName;
    string IRestaurant.Name => restaurantName;
    public string DepartmentCode => departmentCode;
    public ITerminal GetHostTerminal() => this;
    public IRestaurant GetHostRestaurant() => this;
}
