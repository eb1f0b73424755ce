/*
 * Keeps one DataTable in memory and reports it as stale after an Expire call or once a time limit
 * passes. Callers store data with SetCache and set the limit with a SetExpiration overload.
 */
namespace BRISATIX.ECAD.DAL
{
    #region "Libraries"

    using System;
    using System.Data;

    #endregion

    /// <summary>
    /// Holds a cached data table together with its expiration.
    /// </summary>
    public class DataTableCache
    {
        public const int DURATION_60SECONDS = 60 * 1000;

        public System.Data.DataTable Data { get { return this.mdt; } }
        private System.Data.DataTable mdt = null;
        private DateTime mExpiration;
        private bool mIsExpired;

        public DataTableCache()
        {
            Clear();
        }

        public void Clear()
        {
            mdt = null;
            // MaxValue means data stored without a SetExpiration call never times out on its own.
            mExpiration = DateTime.MaxValue;
            mIsExpired = false;
        }

        public void Expire()
        {
            mIsExpired = true;
        }

        public bool IsExpired()
        {
            // With no table stored, or after Expire, the cache counts as expired whatever the
            // time.
            if (mdt != null
                && (mIsExpired == false))
            {
                return (DateTime.Now.CompareTo(mExpiration) >= 0);
            }

            return true;
        }

        public void SetCache(DataTable dt)
        {
            mdt = dt;
        }

        public void SetExpiration(DateTime dateTime)
        {
            mExpiration = dateTime;
        }

        public void SetExpiration(TimeSpan timeSpan)
        {
            mExpiration = DateTime.Now.Add(timeSpan);
        }

        public void SetExpiration(int milliseconds)
        {
            // For example, DURATION_60SECONDS (60000) sets the expiration one minute from now.
            SetExpiration(new System.TimeSpan(0, 0, 0, 0, milliseconds));
        }
    }
}
