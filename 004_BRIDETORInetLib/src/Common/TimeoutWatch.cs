/*
 * Measures elapsed milliseconds, using Environment.TickCount, since construction or the last Start
 * call. Expired turns true only once that time is strictly greater than ExpirationTime, which can
 * be changed at any point.
 */
using System;

namespace BRIDETOR.InetLib.Common
{
	public class TimeoutWatch
	{
		int expirationTime;
		int startTime;
		
		public TimeoutWatch(int expTime)
		{
			expirationTime = expTime;
			Start();
		}
		
		public int ExpirationTime {
			get { return expirationTime; }
			set { expirationTime = value; }
		}
		public int Time {
			get { return Environment.TickCount - startTime; }
		}
		public bool Expired {
			get { return Time > this.expirationTime; }
		}
		public void Start() {
			startTime = Environment.TickCount;
		}
	}
}
