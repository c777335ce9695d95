/*
 * Volume provider that raises its adjust and set-volume callbacks as C# events, which
 * AudioControlsService forwards to the server.
 */
using Android.Media;
using Android.Runtime;
using System;

namespace CymeVel.Droid.SystemAudioControls
{
	public class RemoteVolumeProvider : VolumeProvider
	{
		/// <summary>
		/// JNI signature of a Java constructor taking three ints and returning void.
		/// </summary>
		private const string ConstructorSignature = "(III)V";

		public event EventHandler<Adjust> AdjustVolume;

		public event EventHandler<int> SetVolume;

		[Register(".ctor", ConstructorSignature, "")]
		public RemoteVolumeProvider(VolumeControl controlType, int maxVolume, int currentVolume) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the base constructor already bound a Java peer, nothing more is created.
			if (Handle != IntPtr.Zero)
			{
				return;
			}

			// Creates the Java peer with the control type, maximum and current volume, then takes
			// ownership of the returned local reference.
			var handle = JNIEnv.CreateInstance(typeof(RemoteVolumeProvider), ConstructorSignature, new JValue[] { new JValue((int)controlType), new JValue(maxVolume), new JValue(currentVolume) });
			SetHandle(handle, JniHandleOwnership.TransferLocalRef);
		}

		public override void OnAdjustVolume(Adjust direction)
		{
			AdjustVolume?.Invoke(this, direction);
		}

		public override void OnSetVolumeTo(int volume)
		{
			SetVolume?.Invoke(this, volume);
		}
	}
}
