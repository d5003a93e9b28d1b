using System;
using System.Collections.Generic;
using System.Text;

namespace ZalvaNor
{
    /// <summary>
    /// Marks a moment when created; GetStatistics lists the marked moments.
    /// </summary>
    public class myTimer
    {
        static LinkedList<myTimer> m_All = new LinkedList<myTimer>();
        DateTime m_Time = DateTime.Now;

        public myTimer()
        {
            lock (m_All)
            {
                m_All.AddLast(this);
            }
        }

        /// <summary>
        /// One line a mark: its time and the milliseconds since the mark before it.
        /// </summary>
        public static string GetStatistics()
        {
            StringBuilder sb = new StringBuilder();
            lock (m_All)
            {
                DateTime last = DateTime.MinValue;
                foreach (myTimer t in m_All)
                {
                    sb.Append(t.m_Time.ToString("HH:mm:ss.fff"));
                    if (last != DateTime.MinValue)
                    {
                        sb.Append(" +" + (int)(t.m_Time - last).TotalMilliseconds + " ms");
                    }
                    sb.AppendLine();
                    last = t.m_Time;
                }
            }
            return sb.ToString();
        }
    }
}
