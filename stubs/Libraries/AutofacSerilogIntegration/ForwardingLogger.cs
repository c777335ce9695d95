// Replacement of the AutofacSerilogIntegration library (not served here): the logger it hands out.
using System;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace AutofacSerilogIntegration
{
	/// <summary>Writes through the static Log.Logger as it is at write time, so it follows a logger set later.</summary>
	internal class ForwardingLogger : ILogger
	{
		private readonly Type _sourceType;
		private readonly Func<ILogger, ILogger> _context;

		public ForwardingLogger(Type sourceType, Func<ILogger, ILogger> context = null)
		{
			_sourceType = sourceType;
			_context = context ?? (l => l);
		}

		private ILogger Target
		{
			get
			{
				var logger = _sourceType == null ? Log.Logger : Log.Logger.ForContext(_sourceType);
				return _context(logger);
			}
		}

		public ILogger ForContext(ILogEventEnricher enricher) => With(l => l.ForContext(enricher));

		public ILogger ForContext(string propertyName, object value, bool destructureObjects = false) => With(l => l.ForContext(propertyName, value, destructureObjects));

		public bool IsEnabled(LogEventLevel level) => Log.Logger.IsEnabled(level);

		public void Write(LogEvent logEvent) => Target.Write(logEvent);

		public void Write(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
			=> Target.Write(level, exception, messageTemplate, propertyValues);

		private ILogger With(Func<ILogger, ILogger> context) => new ForwardingLogger(_sourceType, l => context(_context(l)));
	}
}
