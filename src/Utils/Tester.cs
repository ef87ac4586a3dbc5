using System.Diagnostics;

namespace Neocognitron.Utils
{
	/// <summary>
	/// Stopwatch for the learning time.
	/// </summary>
	public class Tester
	{
		Stopwatch m_watch = new Stopwatch();

		public void StartTimer()
		{
			m_watch.Reset();
			m_watch.Start();
		}

		public void PauseTimer()
		{
			m_watch.Stop();
		}

		public void ResumeTimer()
		{
			m_watch.Start();
		}

		/// <summary>
		/// Stops the watch and gives the elapsed time as text, such as "00:00:03.250".
		/// </summary>
		public string StopTimer()
		{
			m_watch.Stop();
			return m_watch.Elapsed.ToString(@"hh\:mm\:ss\.fff");
		}
	}
}
