// Stand-in for the kairo framework's Java layer (java.lang): boxed numbers, parsing, strings, system, math, threads.
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace java.lang
{
	public class JInteger
	{
		private readonly int value_;
		public JInteger(int value) { value_ = value; }
		public int IntValue() { return value_; }
		public override string ToString() { return value_.ToString(); }
		public static int ParseInt(string s) { return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture); }
	}

	public static class JLong
	{
		public static long ParseLong(string s) { return long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture); }
	}

	public static class JFloat
	{
		public static float ParseFloat(string s) { return float.Parse(s.Trim().TrimEnd('f', 'F', 'd', 'D'), NumberStyles.Float, CultureInfo.InvariantCulture); }
	}

	public static class JString
	{
		public static string New(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }
		public static string New(string s) { return s; }
		public static string ValueOf(long v) { return v.ToString(CultureInfo.InvariantCulture); }
	}

	// Java String methods, callable as s.Length() and as StringEx.Length(s).
	public static class StringEx
	{
		public static int Length(this string s) { return s.Length; }
		public static char CharAt(this string s, int i) { return s[i]; }
		public static string SubstringJ(this string s, int begin) { return s.Substring(begin); }
		public static string SubstringJ(this string s, int begin, int end) { return s.Substring(begin, end - begin); }
		public static byte[] GetBytes(this string s) { return Encoding.UTF8.GetBytes(s); }
	}

	public static class JSystem
	{
		// The device's clock; the host may set it forward (ms), as a user sets a phone's clock.
		public static long ClockOffset;
		public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ClockOffset; }
		public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length) { Array.Copy(src, srcPos, dest, destPos, length); }
		public static void Gc() { GC.Collect(); }
	}

	public static class JMath
	{
		public const double PI = Math.PI;
		public static int Abs(int v) { return v < 0 ? -v : v; }
		public static long Abs(long v) { return v < 0 ? -v : v; }
		public static float Abs(float v) { return Math.Abs(v); }
		public static double Sin(double a) { return Math.Sin(a); }
		public static double Cos(double a) { return Math.Cos(a); }
		public static double ToRadians(double deg) { return deg / 180.0 * Math.PI; }
	}

	public class JRuntime
	{
		private static readonly JRuntime runtime_ = new JRuntime();
		public static JRuntime GetRuntime() { return runtime_; }
		public long TotalMemory() { return Environment.WorkingSet; }
		public long FreeMemory() { return Math.Max(0, TotalMemory() - GC.GetTotalMemory(false)); }
	}

	public interface JRunnable
	{
		void Run();
	}

	public class JThread
	{
		private readonly Thread thread_;
		private static int running_;
		// threads run only while the host waits between frames (as on a device, a started thread's work lands after the frame that started it)
		private static readonly ManualResetEventSlim gate_ = new ManualResetEventSlim(false);
		public JThread(JRunnable target) : this(target.Run) { }
		public JThread(Action run)
		{
			// as in Java, an exception that leaves run() ends only this thread
			thread_ = new Thread(() => { try { gate_.Wait(); game_ = true; run(); } catch (Exception e) { Console.Error.WriteLine(e); } finally { Interlocked.Decrement(ref running_); } }) { IsBackground = true };
		}
		public void Start() { Interlocked.Increment(ref running_); thread_.Start(); }
		// The host waits for the game's threads between frames, so that a frame's work is done in frame time.
		public static void WaitIdle(int millis)
		{
			lock (wakes_)
			{
				frame_++;
				foreach (long w in wakes_) if (w == frame_) Interlocked.Increment(ref running_);
				Monitor.PulseAll(wakes_);
			}
			gate_.Set();
			for (int i = 0; i < millis && Volatile.Read(ref running_) > 0; i++) Thread.Sleep(1);
			gate_.Reset();
		}
		public void Interrupt() { thread_.Interrupt(); }
		// A game thread that sleeps waits (for the screen, or polling) in whole frames of the game's 20 a second, so
		// that it wakes at the same frame on every run; the host does not wait for it meanwhile.
		[ThreadStatic] private static bool game_;
		private static long frame_;
		private static readonly System.Collections.Generic.List<long> wakes_ = new System.Collections.Generic.List<long>();
		public static void Sleep(long millis)
		{
			if (!game_) { Thread.Sleep((int)millis); return; }
			lock (wakes_)
			{
				long until = frame_ + Math.Max(1, (millis + 49) / 50);
				wakes_.Add(until);
				Interlocked.Decrement(ref running_);
				try { while (frame_ < until) Monitor.Wait(wakes_); }
				finally { wakes_.Remove(until); if (frame_ < until) Interlocked.Increment(ref running_); }
			}
		}
		public static void Yield() { Thread.Yield(); }
	}
}
