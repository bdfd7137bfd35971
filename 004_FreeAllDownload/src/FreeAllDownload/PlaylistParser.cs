/*
 * Queues playlist-parsing jobs and runs them one at a time on a background thread that calls
 * NativeDownloader, reporting each outcome through completedEventHandler. AddTask and RemoveTask
 * change the list under m_objVars and call Start, which launches a worker only when none is alive.
 * The worker takes jobs from the head of the list and clears two shared StringBuilder buffers. It
 * passes them to the native parser with their capacities, then converts the UTF-8 results and
 * invokes the callback. Stop sets a flag the loop checks before each job and asks the native side
 * to stop the current URL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using AlnoZa.Utils;
using System.Runtime.CompilerServices;


namespace FreeAllDownload
{
	public class PlaylistParser
	{
		private ILogWriter m_log;

		private Thread m_threadParse;
		private static uint m_nParseURLBufferSize;
		private StringBuilder m_sbNewURLStr;
		private static uint m_nParseInfoBufferSize;
		private StringBuilder m_sbParseInfo;
		private List<PlaylistTask> m_parsePlaylistTasks;
		private Object m_objVars;
		private PlaylistTask m_parcePlaylistCurTask;
		private Boolean bStopParsing;

		public delegate void OnCompletedEventHandler(UInt32 taskID, int nErrCode, String sInfo, String sPlaylistUrls);
		public OnCompletedEventHandler completedEventHandler;

		private class PlaylistTask
		{
			public PlaylistTask(UInt32 taskID, string url, int originalUrlType, int nSubType)
			{
				TaskId = taskID;
				Url = url;
				OriginalUrlType = originalUrlType;
				SubType = nSubType;
			}
			public UInt32 TaskId;
			public Object Url;
			public int OriginalUrlType;
			public int SubType;
		}

		public PlaylistParser(ILogWriter log = null)
		{
			m_parsePlaylistTasks = new List<PlaylistTask>();
			m_objVars = new Object();
			// The same value is passed to the native parser as the buffer limit, so it must match
			// the capacity given to the StringBuilder.
			m_nParseInfoBufferSize = 84000000;
			m_sbParseInfo = new StringBuilder((int)m_nParseInfoBufferSize);
			m_nParseURLBufferSize = 5000;
			m_sbNewURLStr = new StringBuilder((int)m_nParseURLBufferSize);
	
			if (log != null)
			{
				this.SetLogger(log);
			}
		}
		
		public void SetLogger(ILogWriter log)
		{
			m_log = log;
		}

		// return true if playlist parser started successfully false if it is busy
		public Boolean Start()
		{
			// A live worker keeps looping while the list is non-empty, so a task queued while this
			// returns false is still processed.
			if (m_threadParse != null && m_threadParse.IsAlive)
				return false;

			// The buffers are recreated here because the worker sets both to null when it
			// finishes.
			m_sbParseInfo = new StringBuilder((int)m_nParseInfoBufferSize);
			m_sbNewURLStr = new StringBuilder((int)m_nParseURLBufferSize);
			m_threadParse = new Thread(new ThreadStart(this.parsePlaylist));
			m_threadParse.Start();
			return true;
		}
		public Boolean StopImmediatly()
		{
			// Stop obtaining info
			Stop();
			if (m_threadParse != null)
			{
				if (m_threadParse.IsAlive)
				{
					m_threadParse.Abort();
				}
			}
			return true;
		}
		public Boolean Stop()
		{
			bStopParsing = true;
			if (m_parcePlaylistCurTask != null)
				NativeDownloader.stopParsingPlaylist((string)m_parcePlaylistCurTask.Url);
			return true;
		}
		public void AddTask(uint taskId, string sUrl, int nOriginalUrlType, int nSubType)
		{
			lock (m_objVars)
			{
				m_parsePlaylistTasks.Add(new PlaylistTask(taskId, sUrl, nOriginalUrlType, nSubType));
				Start();
			}
		}
		public void RemoveTask(uint taskId)
		{
			lock (m_objVars)
			{
				if (m_parcePlaylistCurTask != null && m_parcePlaylistCurTask.TaskId == taskId)
				{
					// stop obtaining info
					NativeDownloader.stopParsingPlaylist((string)m_parcePlaylistCurTask.Url);
					m_parcePlaylistCurTask = null;
				}
				// FindTask returns null if the worker has already taken the task or it was never
				// queued, and removing null then changes nothing.
				m_parsePlaylistTasks.Remove(FindTask(taskId));

				if (m_parsePlaylistTasks.Count > 0)
				{
					// start new obtaining info
					Start();
				}
			}
		}
		public void RemoveAllTasks()
		{
			lock (m_objVars)
			{
				Stop();
				// to remove current PlaylistTask
				m_parcePlaylistCurTask = null;

				m_parsePlaylistTasks.Clear();
			}
		}
		PlaylistTask FindTask(uint taskId)
		{
			if (m_parsePlaylistTasks == null || m_parsePlaylistTasks.Count <= 0)
				return null;

			foreach (PlaylistTask parsePlaylistTask in m_parsePlaylistTasks)
			{
				if (parsePlaylistTask.TaskId == taskId)
					return parsePlaylistTask;
			}
			return null;
		}
		PlaylistTask GetNextTask()
		{
			PlaylistTask parsePlaylistTask = null;

			lock (m_objVars)
			{
				if (m_parsePlaylistTasks.Count > 0)
				{
					// take task from head
					parsePlaylistTask = m_parsePlaylistTasks[0];
					// Taking index 0 and removing it makes the list a first-in, first-out queue.
					m_parsePlaylistTasks.Remove(parsePlaylistTask);
				}
			}
			return parsePlaylistTask;
		}

		void parsePlaylist()
		{
			int nParseRet;
			if (m_log != null)
				m_log.Debug("Start playlist parsing");

			bStopParsing = false;

			while (m_parsePlaylistTasks.Count > 0)
			{
				// take parse playlist task to execute
				PlaylistTask curTask = GetNextTask();
				// This is stored so Stop and RemoveTask can cancel the job in progress; it becomes
				// null when the queue is empty.
				m_parcePlaylistCurTask = curTask;
				if (curTask == null)
					break;

				if (bStopParsing)
				{
					break;
				}

				m_sbNewURLStr.Length = 0;
				m_sbParseInfo.Length = 0;

				// obtain get info info
				nParseRet = NativeDownloader.parsePlaylist((string)curTask.Url, curTask.OriginalUrlType,
					curTask.SubType, m_sbNewURLStr, m_nParseURLBufferSize,
					m_sbParseInfo, m_nParseInfoBufferSize);

				// The native job is removed whatever nParseRet reports, before the callback runs.
				NativeDownloader.dlhpr_removeJob(curTask.TaskId);

				// call completed callback
				if(completedEventHandler != null)
				completedEventHandler(curTask.TaskId, nParseRet, Functions.Utf8ToUnicode(m_sbNewURLStr.ToString()).ToString(), Functions.Utf8ToUnicode(m_sbParseInfo.ToString()));
			}

			m_sbParseInfo.Length = 0;
			m_sbNewURLStr.Length = 0;
			// Shrinking capacity and dropping the references before GC.Collect lets the large
			// buffers be freed while idle.
			m_sbParseInfo.Capacity = 1;
			m_sbNewURLStr.Capacity = 1;
			m_sbParseInfo = null;
			m_sbNewURLStr = null;
			GC.Collect();

			lock (m_objVars)
			{
				// A task added after the loop's last check would otherwise stay queued.
				// m_threadParse still points to this live thread, so it is cleared to let Start
				// launch a new worker.
				if (!bStopParsing && m_parsePlaylistTasks.Count > 0)
				{
					m_threadParse = null;
					Start();
				}
			}

			if (m_log != null)
				m_log.Debug("Playlist parsing finished");
		}
	}
}
