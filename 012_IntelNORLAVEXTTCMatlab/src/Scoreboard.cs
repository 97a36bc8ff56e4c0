using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.TTC.Matlab
{
	public class ScoreboardData
	{
		public long LastUpdate;
		public long TasksDone;
		public long TasksTotal;
		public string CurrentRequest;
		public string CurrentRequestDirectory;
		public string ClientStatus;
		public string ExceptionText;

		public ScoreboardData()
		{
			LastUpdate = 0;
			TasksDone = 0;
			// Defaults to one rather than zero so PercentComplete never divides by zero on fresh
			// data.
			TasksTotal = 1;
			CurrentRequest = "None";
			CurrentRequestDirectory = "";
			ClientStatus = "Unknown";
			ExceptionText = "";
		}

		public string ToXml()
		{
			string xml = SerializationUtilities.XmlSerialize<ScoreboardData>(this);
			return xml;
		}

		public static ScoreboardData FromXml(string xml)
		{
		    return SerializationUtilities.XmlDeserialize<ScoreboardData>(xml);
		}
	}

	/// <summary>
	/// Create a scoreboard to communicate progress between this instance of running the Curve
    /// Fit application, and the Sweep Engine.
	/// </summary>
	/// <example>
    /// We are using this as a singleton, not creating and destroying it often
	///	
	/// In this way, the Client knows about the Scoreboard at program start:
	/// 
	/// Scoreboard client = Scoreboard.Singleton;
	/// 
	/// The Client can set scoreboard data any time:
	/// 
	///	client.TasksDone = y;
	///	client.TasksTotal = z;
	///	
	/// Sweep reads out results as follows:
	/// 
	/// Scoreboard board = Scoreboard.Singleton; 
	/// result = board.Read();
	/// </example>	
	public class Scoreboard
	{
		public static string MEMORY_MAP_NAME = "ThermalTransientCalculator.mmf";
		/// <summary>
		/// The Global\ prefix makes the lock visible across sessions, so both processes find the
		/// same mutex.
		/// </summary>
		public static string MUTEX_NAME = @"Global\ThermalTransientCalculator.mtx";

		public const int SHARED_MEMORY_DEFAULT_SIZE = 65536;
		public const int MUTEX_TIMEOUT = 30000;

		public const string CLIENT_STATUS_UNKNOWN = "Unknown";
		public const string CLIENT_STATUS_RUNNING = "Running";
		public const string CLIENT_STATUS_DONE = "Complete";
		public const string CLIENT_STATUS_CANCELLED = "Cancelled";
		public const string CLIENT_STATUS_ERROR = "Exception";

		protected string ShmPageName;
		protected string MutexName;
		private readonly MemoryMappedFile _memory;
		private readonly Mutex _mutex;

		public ScoreboardData LatestData { get; set; }

		private static Scoreboard _singleton = null;

		/// <summary>
		/// constructor
		/// </summary>
		public Scoreboard()
		{
			ShmPageName = MEMORY_MAP_NAME;
			MutexName = MUTEX_NAME;
			LatestData = new ScoreboardData();

			try
			{
				bool mutexCreated;
				// If the mutex already exists this opens it; mutexCreated is not used.
				_mutex = new Mutex(false, MutexName, out mutexCreated);
			}
			catch (AbandonedMutexException)
			{				
			}

			// Both processes map the same named 64 KB block; the serialized XML must fit within
			// it.
			_memory = MemoryMappedFile.CreateOrOpen(ShmPageName, SHARED_MEMORY_DEFAULT_SIZE);
			// Publishes defaults at once, overwriting whatever a previous run left in shared
			// memory.
			Write();
		}

		public static Scoreboard Singleton
		{
			// Not thread safe: two threads racing here could build two instances.
			get { return _singleton ?? (_singleton = new Scoreboard()); }
		}

		/// <summary>
		/// Write this data out to shared memory. Also called by this class to make sure we are fresh on start.
		/// </summary>
		public void Write()
		{
			if (LatestData == null)
			{
				LatestData = new ScoreboardData();
			}

			// Counter bumps on every write so a reader can tell fresh data from stale.
			LatestData.LastUpdate += 1;

			if (CancelPending)
			{
				// While a cancel is pending, any write from a running client keeps the request as
				// "Cancel" so it is not overwritten.
				if (LatestData.ClientStatus.Equals(CLIENT_STATUS_RUNNING))
				{
					LatestData.CurrentRequest = "Cancel";
				}
			}

			string scoreboardDataXML = LatestData.ToXml();
			bool haveMutex = false;

			try
			{				
				// On timeout nothing is written and no error is raised; the update is silently
				// dropped.
				haveMutex = _mutex.WaitOne(MUTEX_TIMEOUT);
				if (haveMutex)
				{
					using (var shmStream = _memory.CreateViewStream())
					{
						var binaryWriter = new BinaryWriter(shmStream);
						// BinaryWriter prefixes the string with its length, and older longer
						// content may remain after it, so readers must cut the XML out.
						binaryWriter.Write(scoreboardDataXML);
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (haveMutex)
				{
					_mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Read Scoreboard from shared memory.  Called by the Sweep client to monitor progress.
		/// </summary>
		public ScoreboardData Read()
		{
			ScoreboardData data = null;
			bool haveMutex = false;
			string scoreboardXML = null;

			try
			{	
				haveMutex = _mutex.WaitOne(MUTEX_TIMEOUT);
				if (haveMutex)
				{
					using (var shmStream = _memory.CreateViewStream())
					{
						var reader = new StreamReader(shmStream);
						// Reads the whole 64 KB view, including the length prefix and trailing
						// zeros or stale bytes.
						scoreboardXML = reader.ReadToEnd();
					}
				}
			}
			finally
			{
				if (haveMutex)
				{
					_mutex.ReleaseMutex();
				}
			}

			// parse the scoreboard XML and rebuild the data structure.  We have to parse it here because
			// we can never know how long the readToEnd string was, so there is null padding 
			if (scoreboardXML != null)
			{
				// 17 is the length of "</ScoreboardData>", keeping the closing tag; if it is
				// missing IndexOf gives -1 and this keeps 16 characters.
				scoreboardXML = scoreboardXML.Substring(0, scoreboardXML.IndexOf(@"</ScoreboardData>", StringComparison.CurrentCulture) + 17);
				// Drops the length prefix and any declaration before the root element.
				scoreboardXML = scoreboardXML.Substring(scoreboardXML.IndexOf(@"<ScoreboardData>", StringComparison.CurrentCulture));
				data = ScoreboardData.FromXml(scoreboardXML);
			}

			return data;
		}

		public void Refresh()
		{
			// Falls back to defaults when the mutex wait timed out and nothing was read.
			LatestData = Read() ?? new ScoreboardData();
		}

		#region wrappers for latest data

		public long LastUpdate
		{
			get { return LatestData.LastUpdate; }
		}

		public string WorkingDirectory
		{
			get
			{
				return LatestData.CurrentRequestDirectory;
			}

			set
			{
				if (LatestData.CurrentRequestDirectory != value)
				{
					LatestData.CurrentRequestDirectory = value;
					Write();
				}
			}
		}

		public double PercentComplete // (TasksDone / TasksTotal) * 100
		{
			get { return ((double)LatestData.TasksDone * (double)100 / (double)LatestData.TasksTotal); }
		}

		public long TasksDone
		{
			get { return LatestData.TasksDone; }
			set
			{
				if (LatestData.TasksDone != value)
				{
					LatestData.TasksDone = value;
					Write();
				}
			}
		}

		public long TasksTotal
		{
			get { return LatestData.TasksTotal; }

			set
			{
				// Unlike the other setters this does not call Write, so the new total is published
				// only with the next write.
				if (LatestData.TasksTotal != value)
				{
					LatestData.TasksTotal = value;
				}
			}
		}
		
		public string CurrentRequest
		{
			get { return LatestData.CurrentRequest; }
			set
			{
				if (LatestData.CurrentRequest != value)
				{
					LatestData.CurrentRequest = value;
					Write();
				}
			}
		}

		public string CurrentRequestDirectory
		{
			get { return LatestData.CurrentRequestDirectory; }
		}

		public string ClientStatus
		{
			get { return LatestData.ClientStatus; }
		}

		public bool Cancelled
		{
			get { return ClientStatus.Equals(CLIENT_STATUS_CANCELLED); }
		}

		public string ExceptionText
		{
			get { return LatestData.ExceptionText; }
		}

		#endregion

		public bool CancelPending { get; set; }

		public void BeginCancelling()
		{
			CancelPending = true;
			// Sets the request directly so the write below publishes it even if the status is not
			// Running.
			LatestData.CurrentRequest = "Cancel";
			Write();
		}
	}
}
