/*
 * Sets a recording Java default handler before the app starts, then starts the app. The test then
 * drives each path an unhandled exception can take: the app's runtime handlers, the Java default
 * handler and AndroidEnvironment.RaiseThrowable. Finally it checks the lines each path wrote to
 * today's log file.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using CymeVel.Tests.Network;
using Xunit;

namespace CymeVel.Tests.App
{
	public class CrashLoggingTests
	{
		[Fact]
		public void UnhandledExceptionsAreLogged()
		{
			StandIn.CloseApp();
			var runtimeHandler = new EndingHandler();
			// This must be set before the app is created, so the app's handler can pass the Java
			// exception on to this one, as checked below.
			Java.Lang.Thread.DefaultUncaughtExceptionHandler = runtimeHandler;
			StandIn.App<CymeVel.Common.App>();
			var mark = Guid.NewGuid().ToString();

			var handlers = AppHandlers();
			// A non-terminating exception leaves the app's handler registered, so the count stays
			// the same.
			handlers.Last()(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(new InvalidOperationException("first " + mark), false));
			Assert.Equal(handlers.Length, AppHandlers().Length);
			// A terminating report whose object is not an Exception is logged as an unknown type,
			// and the app's handler removes itself.
			handlers.Last()(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs("second " + mark, true));
			Assert.Equal(handlers.Length - 1, AppHandlers().Length);

			var javaException = new Java.Lang.Throwable("java " + mark);
			// The thread id 7 given here is the one expected in the logged line.
			Java.Lang.Thread.DefaultUncaughtExceptionHandler.UncaughtException(new Java.Lang.Thread(7), javaException);
			Assert.Same(javaException, runtimeHandler.Ended);

			// Only the first raised throwable returns true and is logged; the second returns false
			// and never reaches the log.
			Assert.True(AndroidEnvironment.RaiseThrowable(new InvalidOperationException("raised " + mark)));
			Assert.False(AndroidEnvironment.RaiseThrowable(new InvalidOperationException("again " + mark)));

			var log = LoggingTests.Read();
			Assert.Contains("Unhandled exception occured", log);
			Assert.Contains("first " + mark, log);
			Assert.Contains("Exception is not critical - App is still running.", log);
			Assert.Contains("Unhandled exception of unknown type occured: \"second " + mark, log);
			Assert.Contains("Exception is critical - App is terminating.", log);
			Assert.Contains("Java unhandled exception occured: Thread id: 7 Message: \"java " + mark, log);
			Assert.Contains("raised " + mark, log);
			Assert.DoesNotContain("again " + mark, log);
		}

		/// <summary>The runtime's default handler, which ends the app.</summary>
		private class EndingHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
		{
			/// <summary>
			/// This holds the throwable passed on by the app's handler, or null if none came.
			/// </summary>
			public Java.Lang.Throwable Ended { get; private set; }

			/// <summary>
			/// This records the throwable instead of ending the process, so the test keeps running.
			/// </summary>
			public void UncaughtException(Java.Lang.Thread thread, Java.Lang.Throwable ex) => Ended = ex;
		}

		/// <summary>The app's handlers of the runtime's unhandled-exception event.</summary>
		private static UnhandledExceptionEventHandler[] AppHandlers()
		{
			// The runtime's unhandled-exception event is backed by a private static delegate on
			// AppContext. Reading it by reflection is the only way to list its subscribers from
			// outside.
			var all = (UnhandledExceptionEventHandler)typeof(AppContext).GetField("UnhandledException", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Only the handlers declared by PlatformApplication are kept, so handlers added by the
			// runtime or the test host do not change the counts.
			return all.GetInvocationList().Cast<UnhandledExceptionEventHandler>().Where(h => h.Method.DeclaringType == typeof(PlatformApplication)).ToArray();
		}
	}
}
