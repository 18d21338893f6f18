/*
 * Resolves storage directories. On Android they are queried through JNI from the current activity
 * and the Environment class; on other platforms Unity's persistentDataPath is used. The Android
 * lookup runs lazily on the first read of any Android-dependent property and caches both paths and
 * whether they are equal. Each path falls back step by step, ending at persistentDataPath, so a
 * failed query still yields a directory.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GarraVel
{
	public static class PathsHelper
	{
		public static string InternalStoragePersistentPath
		{
			get
			{
				if( Application.isMobilePlatform == true && Application.platform == RuntimePlatform.Android )
				{
					Initialize();
					return internalStoragePersistentPath;
				}
				return Application.persistentDataPath;
			}
		}
		
		public static string ExternalStoragePersistentPath
		{
			get
			{
				if( Application.isMobilePlatform == true && Application.platform == RuntimePlatform.Android )
				{
					Initialize();
					return externalStoragePersistentPath;
				}
				return Application.persistentDataPath;
			}
		}

		/// <summary>
		/// Same cache directory on every platform; it needs no lookup.
		/// </summary>
		public static string InternalStorageCachePath
		{
			get { return Application.temporaryCachePath; }
		}
		
		/// <summary>
		/// Off Android both paths are persistentDataPath, hence true.
		/// </summary>
		public static bool InternalAndExternalAreTheSame
		{
			get
			{
				if( Application.isMobilePlatform == true && Application.platform == RuntimePlatform.Android )
				{
					Initialize();
					return internalAndExternalAreTheSame;
				}
				return true;
			}
		}

		/// <summary>
		/// Set before any lookup starts, so Initialize attempts its work at most once even if a
		/// step throws.
		/// </summary>
		private static bool initialized;
		private static bool internalAndExternalAreTheSame;
		private static string internalStoragePersistentPath;
		private static string externalStoragePersistentPath;

		private static void Initialize()
		{
			if( initialized == true )
			{
				return;
			}
			initialized = true;
			// The bundle identifier names the app folders used by both fallback directories.
			var packageName = VersionInfo.GetDefaultVersionInfo().bundleIdentifier;
			string internalFilesDir = null;
			try
			{
				// Calls getFilesDir on the current activity and then getAbsolutePath, both via raw
				// JNI. Any exception is logged and leaves internalFilesDir null.
				var contextWrapper = AndroidJNI.FindClass( "android/content/ContextWrapper" );
				var getFilesDir = AndroidJNIHelper.GetMethodID( contextWrapper, "getFilesDir", "()Ljava/io/File;" );
				using( var jcUnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
				{
					using( var activity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity") )
					{
						var fileObject = AndroidJNI.CallObjectMethod( activity.GetRawObject(), getFilesDir, new jvalue[0] );

						var fileClass = AndroidJNI.FindClass( "java/io/File" );
						var getAbsolutePath = AndroidJNIHelper.GetMethodID( fileClass, "getAbsolutePath", "()Ljava/lang/String;" );
						internalFilesDir = AndroidJNI.CallStringMethod( fileObject, getAbsolutePath, new jvalue[0] );
					}
				}
			}
			catch( Exception ex )
			{
				Debug.Log( ex.ToString() );
			}
			// The conventional package directory is accepted only if it already exists; it is
			// never created here.
			if( string.IsNullOrEmpty(internalFilesDir) == true )
			{
				internalFilesDir = string.Format( "/data/data/{0}/files", packageName );
				if( Directory.Exists(internalFilesDir) == false )
				{
					Debug.Log( string.Format("Can't obtain internal storage directory, fallback directory '{0}' doesn't exists.", internalFilesDir) );
					internalFilesDir = null;
				}
			}
			if( string.IsNullOrEmpty(internalFilesDir) == true )
			{
				internalFilesDir = Application.persistentDataPath;
			}
			internalStoragePersistentPath = internalFilesDir;
			
			string external = null;
			try
			{
				// Takes the external storage root from Environment, then appends and creates the
				// app-specific files folder below it, keeping it only if it exists afterwards.
				var environment = AndroidJNI.FindClass( "android/os/Environment" );
				var file = AndroidJNI.FindClass( "java/io/File" );
				var getExternalStorageDirectory = AndroidJNI.GetStaticMethodID( environment, "getExternalStorageDirectory", "()Ljava/io/File;" );
				var fileObject = AndroidJNI.CallStaticObjectMethod( environment, getExternalStorageDirectory, new jvalue[0] );
				var getAbsolutePath = AndroidJNIHelper.GetMethodID( file, "getAbsolutePath", "()Ljava/lang/String;" );
				external = AndroidJNI.CallStringMethod( fileObject, getAbsolutePath, new jvalue[0] );
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );
			}
			if( string.IsNullOrEmpty(external) == false )
			{
				external = Path.Combine( external, string.Format("Android/data/{0}/files", packageName) );
				IOUtils.CreateDirectory( external );
				if( Directory.Exists(external) == false )
				{
					external = null;
				}
			}
			// Tries a fixed list of common storage roots in order and keeps the first where the
			// app folder exists after creation. An exception on one root is logged, and the next
			// root is tried.
			if( string.IsNullOrEmpty(external) == true )
			{
				var bases = new string[]{
					"/sdcard", "/mnt/sdcard", "/storage/sdcard0", "/storage/emulated/0", "/storage/emulated/legacy",
				};
				foreach( var b in bases )
				{
					var ext = string.Format( "{0}/Android/data/{1}/files", b, packageName );
					try
					{
						IOUtils.CreateDirectory( ext );
						if( Directory.Exists(ext) == true )
						{
							external = ext;
							break;
						}
					}
					catch( Exception ex )
					{
						Debug.LogException( ex );
					}
				}
			}
			if( string.IsNullOrEmpty(external) == true )
			{
				external = Application.persistentDataPath;
			}
			externalStoragePersistentPath = external;
			// Ordinal comparison of the exact strings: two spellings of the same directory count
			// as different.
			internalAndExternalAreTheSame = string.Equals( internalStoragePersistentPath, externalStoragePersistentPath, StringComparison.Ordinal );
		}

		/// <summary>
		/// Conditional on DEBUG, so calls to it are compiled out in other builds.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void Initialize_Debug()
		{
			Debug.Log( string.Format("Internal storage path: '{0}'", internalStoragePersistentPath) );
			Debug.Log( string.Format("External storage path: '{0}'", externalStoragePersistentPath) );
		}
	}
}
