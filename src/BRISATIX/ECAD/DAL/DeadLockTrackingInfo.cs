using System.Collections.Generic;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Counts the deadlocks met at each statement or method of one thread. A deadlock is first
    /// retried silently; once a location has deadlocked more often, the user is asked.
    /// </summary>
    public class DeadLockTrackingInfo
    {
        private const int SilentRetries = 3;

        private readonly Dictionary<string, int> m_counts = new Dictionary<string, int>();

        /// <summary>
        /// Returns true when the user should be asked whether to retry.
        /// </summary>
        public bool IncrementDeadLockCount(string location)
        {
            int count;
            m_counts.TryGetValue(location, out count);
            m_counts[location] = ++count;
            return count > SilentRetries;
        }
    }
}
