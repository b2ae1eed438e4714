/*
 * Receives an Android permission result from the Java side and wakes a thread waiting on the
 * shared lock. Result stays -1 until OnPermissionResult stores the value, then Monitor.Pulse
 * releases one waiter.
 */
using System.Threading;
using UnityEngine;

namespace NativeGalleryNamespace
{
	public class NGPermissionCallbackAndroid : AndroidJavaProxy
	{
		public int Result { get; private set; }

		private object threadLock;

		public NGPermissionCallbackAndroid( object threadLock ) : base( "com.yasirkula.unity.NativeGalleryPermissionReceiver" )
		{
			Result = -1;
			this.threadLock = threadLock;
		}

		public void OnPermissionResult( int result )
		{
			Result = result;

			lock( threadLock )
			{
				Monitor.Pulse( threadLock );
			}
		}
	}
}
