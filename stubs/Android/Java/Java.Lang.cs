// Stand-in for the Android host (Mono.Android's Java.Lang): the members CymeVel uses; not the real runtime.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Base of every Java-side object; the handle is a plain number given out by JNIEnv.</summary>
	public class Object : IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value) => value == null ? null : new String(value);
	}

	public interface ICharSequence
	{
		int Length();
	}

	public sealed class String : Object, ICharSequence
	{
		private readonly string _value;

		public String(string value)
		{
			_value = value;
		}

		public int Length() => _value.Length;

		public override string ToString() => _value;
	}

	public class Throwable : Exception
	{
		public Throwable(string message) : base(message)
		{
		}
	}

	/// <summary>A thread as Java sees it; only the default uncaught-exception handler is kept.</summary>
	public class Thread : Object
	{
		public Thread(long id)
		{
			Id = id;
		}

		public long Id { get; }

		public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

		public interface IUncaughtExceptionHandler
		{
			void UncaughtException(Thread thread, Throwable ex);
		}
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
