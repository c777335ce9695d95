// Replacement of the AutofacSerilogIntegration library (not served here): the members CymeVel calls.
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving.Pipeline;
using Serilog;

namespace AutofacSerilogIntegration
{
	public static class ContainerBuilderExtensions
	{
		/// <summary>
		/// Lets components take a Serilog ILogger: each gets one that writes to the Log.Logger current
		/// at write time, with the component's type as SourceContext.
		/// </summary>
		public static void RegisterLogger(this ContainerBuilder builder)
		{
			builder.Register(c => new ForwardingLogger(null)).As<ILogger>();
			builder.ComponentRegistryBuilder.Registered += (sender, e) =>
			{
				var limitType = e.ComponentRegistration.Activator.LimitType;
				e.ComponentRegistration.PipelineBuilding += (s, pipeline) =>
					pipeline.Use(PipelinePhase.ParameterSelection, (context, next) =>
					{
						context.ChangeParameters(context.Parameters.Append(new ResolvedParameter(
							(p, c) => p.ParameterType == typeof(ILogger),
							(p, c) => new ForwardingLogger(limitType))));
						next(context);
					});
			};
		}
	}
}
