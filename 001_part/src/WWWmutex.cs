/*
 * Shared busy flag with an owner name, guarded by a writer lock, for claiming and releasing one
 * resource by name.
 */
using UnityEngine;

using System.Threading;

public class WWWmutex
{
	static bool use = false;
	static string use_name;
	ReaderWriterLock rw = new ReaderWriterLock();

	/// <summary>
	/// Returns the previous flag; false means this call has just claimed the flag under name.
	/// </summary>
	public bool IsUse( string name )
	{
		rw.AcquireWriterLock(-1);
		bool ret = use;
		if( ! use)
		{
			use = true;
			use_name = name;
		}
		rw.ReleaseWriterLock();
		return ret;
	}

	public void Use( string name)
	{
		Debug.Log( "WWWMutex use: " + name);
	}

	public void Release( string name)
	{
		// Only the recorded owner name clears the flag; any other name logs an error while the
		// flag is held.
		if(  use_name == name)
		{
			Debug.Log( "WWWMutex release: " + name);
			rw.AcquireWriterLock(-1);
			use = false;
			rw.ReleaseWriterLock();
		}
		else if( use)
		{
			Debug.LogError( "WWWMutex can't release: " + name);
		}
	}

	public static bool GetUse()
	{
		return use;
	}
}
