/*
 * A Serilog sink that renders each event with the given formatter into a fresh StringWriter and
 * writes the text to standard output.
 */
using System;
using System.IO;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace Serilog.Sinks
{
    public class XamarinStudioConsoleSink : ILogEventSink
    {
        private readonly ITextFormatter _textFormatter;

        public XamarinStudioConsoleSink(ITextFormatter textFormatter)
        {
            if (textFormatter == null)
            {
                throw new ArgumentNullException(nameof(textFormatter));
            }

            _textFormatter = textFormatter;
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null)
            {
                throw new ArgumentNullException(nameof(logEvent));
            }

            var renderSpace = new StringWriter();
            _textFormatter.Format(logEvent, renderSpace);
            // WriteLine prints the writer's text and ends the line, so the console template, which
            // has no {NewLine}, still gives one line per event.
            Console.WriteLine(renderSpace);
        }
    }
}
