/*
 * Tags each log event with the managed id of the thread that wrote it; AddPropertyIfAbsent leaves
 * an existing ThreadId property untouched.
 */
using System.Threading;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Enrichers
{
    public class ThreadIdEnricher : ILogEventEnricher
    {
        private const string ThreadIdPropertyName = "ThreadId";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            LogEventProperty property = propertyFactory.CreateProperty(ThreadIdPropertyName, Thread.CurrentThread.ManagedThreadId);
            logEvent.AddPropertyIfAbsent(property);
        }
    }
}
