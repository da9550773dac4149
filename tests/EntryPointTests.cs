/*
 * Checks EntryPoint against a fake host: each test class instance wires a fresh TillLog and Till
 * into the host's static PluginContext, then reads back what the plug-in logged from TillLog.Lines
 * and what it sent to Sentry through a scope event processor.
 */
using System;
using System.Collections.Generic;
using Plugin;
using Resto.Front.Api;
using Sentry;
using Xunit;

public class EntryPointTests
{
    private readonly TillLog _log = new TillLog();
    private readonly Till _till = new Till();

    public EntryPointTests()
    {
        // Static and shared, so each test replaces the last one's log and till; xUnit runs the
        // tests of one class one at a time.
        PluginContext.Log = _log;
        PluginContext.Operations = _till;
    }

    [Fact]
    public void StartLogsSailPlayAndTheStartLine()
    {
        using (new EntryPoint())
        {
            // The Serilog start line reaches the till log as Info, with the terminal name rendered
            // in.
            Assert.Contains(_log.Lines, line => line.Level == "Info" && line.Message.StartsWith("SailPlay started") && line.Message.Contains("Till 1"));
            // Line is a record, so a freshly built Line matches by level, message and exception.
            Assert.Contains(new Line("Warn", "Start project:\"iiko-sailplay\", version:\"10.11.21\", env:\"dev\"", null), _log.Lines);
        }
    }

    [Fact]
    public void StartOnATillWithoutTerminalLogsTheErrorAndSkipsSailPlay()
    {
        _till.Failure = new InvalidOperationException("no terminal");
        // Construction must not throw here; the failure from GetHostTerminal is expected as an
        // Error line carrying that same exception.
        new EntryPoint();
        Assert.Contains(new Line("Error", "no terminal", _till.Failure), _log.Lines);
        Assert.DoesNotContain(_log.Lines, line => line.Message.StartsWith("SailPlay started"));
    }

    [Fact]
    public void TheLoggerMapsLevelsOntoTheTillLog()
    {
        var error = new Exception("broken");
        using (new EntryPoint())
        {
            // Drops the start lines, so the list holds only the five calls below, in order.
            _log.Lines.Clear();
            Serilog.Log.Error(error, "error");
            Serilog.Log.Error("error alone");
            Serilog.Log.Information("info");
            Serilog.Log.Warning("warning");
            Serilog.Log.Fatal(error, "fatal");
            // Fatal arrives as Error with its exception, since ILog has no higher level.
            Assert.Equal(new[]
            {
                new Line("Error", "error", error), new Line("Error", "error alone", null), new Line("Info", "info", null),
                new Line("Warn", "warning", null), new Line("Error", "fatal", error),
            }, _log.Lines);
        }
    }

    [Fact]
    public void AWarningBecomesASentryEventTaggedWithTheTill()
    {
        var events = new List<SentryEvent>();
        using (new EntryPoint())
        {
            // Returning null drops the event after recording it, so nothing leaves the process.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(sentryEvent => { events.Add(sentryEvent); return null; }));
            Serilog.Log.Information("info");
            Serilog.Log.Warning("warning");
        }

        // Single shows that Information became only a breadcrumb, while Warning became the one
        // event.
        var sent = Assert.Single(events);
        Assert.Equal(("warning", SentryLevel.Warning), (sent.Message.Message, sent.Level));
        Assert.Contains(sent.Breadcrumbs, breadcrumb => breadcrumb.Message == "info");
        Assert.Equal(_till.Id.ToString(), sent.Tags["TerminalId"]);
        Assert.Equal("Till 1", sent.Tags["TerminalName"]);
        Assert.Equal("Harbour Cafe", sent.Tags["RestaurantName"]);
        Assert.Equal("D-017", sent.Tags["DepartmentCode"]);
    }

    [Fact]
    public void DisposeStopsSailPlayThenThePluginAndDetachesSerilog()
    {
        new EntryPoint().Dispose();
        // Counted from the end: SailPlay's stop line comes just before the plug-in's own.
        Assert.Equal(new Line("Info", "SailPlay stopped.", null), _log.Lines[^2]);
        Assert.Equal(new Line("Info", "Plugin stopped.", null), _log.Lines[^1]);
        Serilog.Log.Warning("after");
        Assert.DoesNotContain(_log.Lines, line => line.Message == "after");
    }
}

internal sealed record Line(string Level, string Message, Exception Exception);

internal sealed class TillLog : ILog
{
    public readonly List<Line> Lines = new List<Line>();
    public void Error(string message, Exception exception) => Lines.Add(new Line("Error", message, exception));
    public void Error(string message) => Lines.Add(new Line("Error", message, null));
    public void Info(string message) => Lines.Add(new Line("Info", message, null));
    public void Warn(string message) => Lines.Add(new Line("Warn", message, null));
}

internal sealed class Till : IOperationService, ITerminal, IRestaurant
{
    /// <summary>
    /// When set, GetHostTerminal throws it instead of returning the till.
    /// </summary>
    public Exception Failure;
    public Guid Id { get; } = Guid.NewGuid();
    string ITerminal.Name => "Till 1";
    string IRestaurant.Name => "Harbour Cafe";
    public string DepartmentCode => "D-017";
    public ITerminal GetHostTerminal() => Failure == null ? this : throw Failure;
    public IRestaurant GetHostRestaurant() => this;
}
