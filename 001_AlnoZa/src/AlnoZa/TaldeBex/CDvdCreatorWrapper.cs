/*
 * Wraps the exports of a native DVD-video creator library for managed callers. Each private extern
 * binds one export of dvsdvdvideocreator.dll, and each public wr_ method calls its extern, shows a
 * message box when the call returns a nonzero code or throws, and then returns the code to its
 * caller. None of the exports take a handle, so the settings, movies and callbacks passed in are
 * kept inside the library between calls. String arguments cross as zero-terminated UTF-8 byte
 * arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;

namespace AlnoZa.TaldeBex
{
    public static class CDvdCreatorWrapper
    {
	    /// <summary> 
	    ///   DVD creator wrapper class
	    /// </summary>
	    
	    #region Prototypes

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int getEstimationSizeKB([In, Out]TEstimationItem[] itemArray, int size, bool bIsPal, ref int pVal);
		
		[DllImport("dvsdvdvideocreator.dll")]
		static extern int create();

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int destroy();

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setOutputDirectory(byte[] sDir);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setTmpDirectory(byte[] sDir);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setDvdAuthorDirectory(byte[] sDir);

		/// <summary>
		/// A C# bool is marshaled here with the default P/Invoke rule, as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setPal(bool bIsPal);

		/// <summary>
		/// The id is passed by reference, so the library can write into the caller's int.
		/// </summary>
		[DllImport("dvsdvdvideocreator.dll")]
		static extern int movieAdd(byte[] sFile, ref int pId);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int movieCount(ref int pId);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int movieClear();

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int addOutputVideoFormat(int nId, int nInStreamId, TDVSVideoStreamOptions streamOptions);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int addOutputAudioFormat(int nId, int nInStreamId, TDVSAudioStreamOptions streamOptions);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int start();

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int cancel();

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setProgressDelegate(OnProgressCallback pFn);

		[DllImport("dvsdvdvideocreator.dll")]
		static extern int setStatusDelegate(OnStatusCallback pFn);
		
		#endregion
		
		#region  Wrappers
		
		const string taldeBexDll = "dvsdvdvideocreator.dll";
		
		/// <summary>
		/// The JIT never inlines this wrapper into its caller, so it keeps its own frame in stack
		/// traces. Zero is treated as success and any other value is reported.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_create()
		{
			int retVal = 0;

			try
			{
				retVal = create();
				
				if( 0 != retVal)
				{
					// Unlike the other wrappers, no ": " separates the name from the code, so a
					// return of 5 is shown as "create5".
					MessageBox.Show("create" + retVal);
				}
				
			}
			catch(Exception ex)
			{
				// Exceptions from the call, such as a DllNotFoundException when the library can't
				// be loaded, are caught and shown here, and the method then returns whatever
				// retVal holds.
				MessageBox.Show("wr_create" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_destroy()
		{
			int retVal = 0;

			try
			{
				retVal = destroy();
				
				if( 0 != retVal)
				{
					MessageBox.Show("destroy: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_destroy" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setOutputDirectory(string sDir)
		{
			int retVal = 0;

			try
			{
				// The path is passed as UTF-8 bytes rather than through the default ANSI string
				// marshaling, so characters outside the current code page are kept; the closing 0 ends
				// the C string the library reads.
				byte[] bytesSDir = Encoding.UTF8.GetBytes(sDir + "\0");

				// For "C:\dvd" the array holds 7 bytes: six characters plus the terminator. A
				// character such as "é" takes two bytes in UTF-8 instead of one.
				retVal = setOutputDirectory(bytesSDir);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setOutputDirectory: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setOutputDirectory" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setTmpDirectory(string sDir)
		{
			int retVal = 0;

			try
			{
				// String concatenation treats a null sDir as empty, so null becomes the single
				// byte 0 and the library gets an empty C string.
				byte[] bytesSDir = Encoding.UTF8.GetBytes(sDir + "\0");

				retVal = setTmpDirectory(bytesSDir);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setTmpDirectory: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setTmpDirectory" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setDvdAuthorDirectory(string sDir)
		{
			int retVal = 0;

			try
			{
				byte[] bytesSDir = Encoding.UTF8.GetBytes(sDir + "\0");

				retVal = setDvdAuthorDirectory(bytesSDir);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setDvdAuthorDirectory: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setDvdAuthorDirectory" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setPal(bool bIsPal)
		{
			int retVal = 0;

			try
			{
				retVal = setPal(bIsPal);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setPal: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setPal" + ex.Message);
			}

			return retVal;
		}
		
		/// <summary>
		/// Only the return code says whether pId was set: a nonzero code or an exception is shown,
		/// and pId is left as the library or the caller left it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_movieAdd(string sFile, ref int pId)
		{
			int retVal = 0;

			try
			{
				byte[] bytesSFile = Encoding.UTF8.GetBytes(sFile + "\0");

				// pId is passed through by reference, so the value the library writes lands
				// directly in the caller's variable.
				retVal = movieAdd(bytesSFile, ref pId);
				
				if( 0 != retVal)
				{
					MessageBox.Show("movieAdd: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_movieAdd" + ex.Message);
			}

			return retVal;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_movieClear()
		{
			int retVal = 0;

			try
			{
				retVal = movieClear();
				
				if( 0 != retVal)
				{
					MessageBox.Show("movieClear: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_movieClear" + ex.Message);
			}

			return retVal;
		}

		/// <summary>
		/// The marshaler turns pFn into a native function pointer that stays valid only while the
		/// delegate object is reachable. This wrapper keeps no reference to it, so if the library
		/// calls it after registration, the caller must hold pFn alive.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setProgressDelegate(OnProgressCallback pFn)
		{
			int retVal = 0;

			try
			{
				retVal = setProgressDelegate(pFn);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setProgressDelegate: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setProgressDelegated" + ex.Message);
			}

			return retVal;
		}

		/// <summary>
		/// Same lifetime rule as the progress callback: the caller must keep pFn reachable for as
		/// long as the library may call it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_setStatusDelegate(OnStatusCallback pFn)
		{
			int retVal = 0;

			try
			{
				retVal = setStatusDelegate(pFn);
				
				if( 0 != retVal)
				{
					MessageBox.Show("setStatusDelegate: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_setStatusDelegated" + ex.Message);
			}

			return retVal;
		}
		
		/// <summary>
		/// The two ids and the options are forwarded unchanged; this wrapper checks none of them
		/// before the call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_addOutputVideoFormat(int nId, int nInStreamId, TDVSVideoStreamOptions streamOptions)
		{
			int retVal = 0;

			try
			{
				retVal = addOutputVideoFormat(nId, nInStreamId, streamOptions);
				
				if( 0 != retVal)
				{
					MessageBox.Show("addOutputVideoFormat: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_addOutputVideoFormat" + ex.Message);
			}

			return retVal;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_addOutputAudioFormat(int nId, int nInStreamId, TDVSAudioStreamOptions streamOptions)
		{
			int retVal = 0;

			try
			{
				retVal = addOutputAudioFormat(nId, nInStreamId, streamOptions);
				
				if( 0 != retVal)
				{
					MessageBox.Show("addOutputAudioFormat: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_addOutputAudioFormat" + ex.Message);
			}

			return retVal;
		}

		/// <summary>
		/// Only the return code of the start export is checked here; progress and status arrive
		/// through any callbacks registered earlier.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_start()
		{
			int retVal = 0;

			try
			{
				retVal = start();
				
				if( 0 != retVal)
				{
					MessageBox.Show("start: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_start" + ex.Message);
			}

			return retVal;
		}

		/// <summary>
		/// cancel is another plain export call with no arguments, reported the same way as the
		/// others.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_cancel()
		{
			int retVal = 0;

			try
			{
				retVal = cancel();
				
				if( 0 != retVal)
				{
					MessageBox.Show("cancel: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_cancel" + ex.Message);
			}

			return retVal;
		}

		/// <summary>
		/// With [In, Out], the marshaler copies the array to native memory and copies any changes
		/// to its elements back into the managed array after the call. size is passed separately
		/// from itemArray.Length, so the library sees the count the caller gives.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static int wr_getEstimationSizeKB([In, Out]TEstimationItem[] itemArray, int size, bool bIsPal, ref int pVal)
		{
			int retVal = 0;

			try
			{
				// The PAL flag is an argument of this call itself rather than something this
				// wrapper stores from wr_setPal, and the estimate is written into pVal by
				// reference.
				retVal = getEstimationSizeKB(itemArray, size,  bIsPal, ref pVal);
				
				if( 0 != retVal)
				{
					MessageBox.Show("getEstimationSizeKB: " + retVal);
				}
				
			}
			catch(Exception ex)
			{
				MessageBox.Show("wr_getEstimationSizeKB" + ex.Message);
			}

			// On a nonzero code, pVal keeps whatever the library left in it, so callers should
			// check the return value before using pVal.
			return retVal;
		}

		#endregion
    }
}
