/*
 * Tests drive the plugin's EntryPoint against the FrontHost records, with a RecordingLog as the
 * terminal log, and check what start and stop write, in which order, and what reaches Sentry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using FrontHost;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    // One class, so these tests of static contexts never run in parallel.
    public class EntryPointTests
    {
        private readonly RecordingLog log = new RecordingLog();
        private readonly Terminal terminal = new Terminal(Guid.NewGuid(), "Front 1");

        /// <summary>
        /// xUnit builds a new instance for each test, so this resets the static contexts every
        /// time; otherwise the Operations without a restaurant set by
        /// FailedStartIsLoggedAndStillStops would stay for later tests.
        /// </summary>
        public EntryPointTests()
        {
            PluginContext.Log = log;
            PluginContext.Operations = new Operations(terminal, new Restaurant("Sail Cafe", "SC-01"));
        }

        [Fact]
        public void StartRunsSailPlayAndWarnsOfTheStart()
        {
            using (new EntryPoint())
            {
                // Serilog renders string property values in quotes, hence "Front 1"; the Info from
                // Run is expected before the Warn of the start.
                Assert.Equal(new[]
                             {
                                 ("INFO", "SailPlay runs: project:\"iiko-sailplay\", version:\"10.8.10\", env:\"dev\", terminal:\"Front 1\"", (Exception)null),
                                 ("WARN", "Start project:\"iiko-sailplay\", version:\"10.8.10\", env:\"dev\"", null)
                             },
                             log.Entries);
            }
        }

        [Fact]
        public void FailedStartIsLoggedAndStillStops()
        {
            // With no restaurant the start throws a NullReferenceException; since no SailPlay
            // message is expected, it fails before Plugin.Run logs, and the running check in Stop
            // keeps the stop silent.
            PluginContext.Operations = new Operations(terminal, null);

            new EntryPoint().Dispose();

            var error = Assert.Single(log.Entries, e => e.Level == "ERROR");
            Assert.IsType<NullReferenceException>(error.Exception);
            Assert.DoesNotContain(log.Entries, e => e.Message.Contains("SailPlay"));
            Assert.Equal("Plugin stopped.", log.Entries.Last().Message);
        }

        [Fact]
        public void StopStopsSailPlayAndReleasesItsHold()
        {
            var plugin = new EntryPoint();
            // Drops the start entries so that only those of the stop are compared.
            log.Entries.Clear();

            plugin.Dispose();

            // Stop must log before the hold is released, because it reads Operations for the
            // terminal name and the released hold sets Operations to null.
            Assert.Equal(new[] { ("INFO", "SailPlay stopped, terminal:\"Front 1\"", (Exception)null), ("INFO", "Plugin stopped.", null) },
                         log.Entries);
            // Null here shows that the HostHold pushed in Run was disposed along with the
            // subscriptions.
            Assert.Null(SailPlay.PluginContext.Operations);
        }

        [Fact]
        public void IikoSinkRoutesEventsByLevel()
        {
            // Verbose lets Debug and Verbose events reach the sink, and the comma separator shows
            // that the sink renders with the provider it is given.
            var logger = new LoggerConfiguration().MinimumLevel.Verbose()
                                                  .WriteTo.IikoSink(new NumberFormatInfo { NumberDecimalSeparator = "," })
                                                  .CreateLogger();
            var exception = new InvalidOperationException();

            logger.Error(exception, "{Value}", 1.5);
            logger.Error("{Value}", 1.5);
            logger.Information("{Value}", 1.5);
            logger.Fatal(exception, "{Value}", 1.5);
            logger.Warning("{Value}", 1.5);
            logger.Debug("{Value}", 1.5);
            logger.Verbose("{Value}", 1.5);

            Assert.Equal(new[] { ("ERROR", exception), ("ERROR", null), ("INFO", null), ("WARN", null), ("WARN", null), ("WARN", null), ("WARN", (Exception)null) },
                         log.Entries.Select(e => (e.Level, e.Exception)));
            // 1.5 is a number, so it is written unquoted, as "1,5" under that provider.
            Assert.All(log.Entries, e => Assert.Equal("1,5", e.Message));
        }

        [Fact]
        public void WarningsAndErrorsReachSentryWithThePluginTags()
        {
            var events = new List<SentryEvent>();
            using (new EntryPoint())
            {
                // Registered inside the using, while the SDK that the start set up is active; the
                // processor records each event and returns null, which makes Sentry drop it, so
                // nothing is sent.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
                {
                    events.Add(e);
                    return null;
                }));

                Log.Information("breadcrumb only");
                Log.Warning("a warning");
                Log.Error("an error");
            }

            // Information becomes only a breadcrumb, so just the warning and the error arrive as
            // events.
            Assert.Equal(new[] { "a warning", "an error" }, events.Select(e => e.Message.Message));
            Assert.All(events, e =>
            {
                // The tags come from the terminal and restaurant set in the constructor.
                Assert.Equal(terminal.Id.ToString(), e.Tags["TerminalId"]);
                Assert.Equal("Front 1", e.Tags["TerminalName"]);
                Assert.Equal("Sail Cafe", e.Tags["RestaurantName"]);
                Assert.Equal("SC-01", e.Tags["DepartmentCode"]);
                Assert.Equal("iiko-sailplay", e.Tags["ProjectName"]);
            });
        }

        /// <summary>
        /// Stands in for the terminal log, keeping each call as a level, a message and an
        /// exception.
        /// </summary>
        private sealed class RecordingLog : ILog
        {
            public List<(string Level, string Message, Exception Exception)> Entries { get; } = new List<(string, string, Exception)>();

            public void Info(string message) => Entries.Add(("INFO", message, null));

            public void Warn(string message) => Entries.Add(("WARN", message, null));

            public void Error(string message) => Entries.Add(("ERROR", message, null));

            public void Error(string message, Exception exception) => Entries.Add(("ERROR", message, exception));
        }
    }
}
