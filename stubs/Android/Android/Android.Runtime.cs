// Stand-in for the Android host (Mono.Android's Android.Runtime): the members CymeVel uses; not the real runtime.
using System;
using System.Threading;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer,
		TransferLocalRef,
		TransferGlobalRef
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name, string signature, string connector)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public struct JValue
	{
		public JValue(int value)
		{
			Value = value;
		}

		public int Value { get; }
	}

	/// <summary>Gives out handles for objects "created on the Java side".</summary>
	public static class JNIEnv
	{
		private static long _lastHandle;

		public static IntPtr CreateInstance(Type type, string signature, params JValue[] args)
			=> new IntPtr(Interlocked.Increment(ref _lastHandle));
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }

		public bool Handled { get; set; }
	}

	/// <summary>The host's hook for managed exceptions that reach the Java side.</summary>
	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Raises the exception to the subscribers; true when one of them handled it.</summary>
		public static bool RaiseThrowable(Exception exception)
		{
			var args = new RaiseThrowableEventArgs(exception);
			UnhandledExceptionRaiser?.Invoke(null, args);
			return args.Handled;
		}
	}
}
