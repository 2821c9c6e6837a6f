/*
 * Measures download speed by timing one HTTP GET and broadcasting the result. start_speed_test
 * keeps one static instance and ignores calls while a test runs. start routes both success and
 * failure to speed_test_handler, which stops the timer, computes the rate and queues
 * do_enqueue_operation on Manager's callbacks. That method broadcasts speedTestDone with the
 * value, then clears the static instance so a new test can start.
 */
using UnityEngine;
using System.Diagnostics;

using RenleRia.Utility;

namespace RenleRia.Net
{
	public class GCEditorSpeedTest
	{
		protected const double KILO_DIVISOR = 1/1024.0;
		protected const double MILLI_DIVISOR = 1/1000.0;
		protected const string SPEED_TEST_DONE = "speedTestDone";
		protected const double SPEED_FAILED = -1.0;
		protected const double BITS_MULTI = 8.0;
		
		protected GCHttpCall m_call;
		protected Stopwatch m_timer = new Stopwatch();
		protected double m_results = SPEED_FAILED;
		
		public GCEditorSpeedTest ()
		{
		}
		
		protected static GCEditorSpeedTest s_speed_test = null;
		
		protected void start (string url,int max_time)
		{
			DebugManager.log (LogLevel.LogVerbose,"entered editor start");
			m_call = new GCHttpCall (url,HttpMethods.GET);
			m_call.Timeout = max_time;
			
			m_call.add_success_listener (this.speed_test_handler);
			m_call.add_failure_listener (this.speed_test_handler);
			m_timer.Start ();
			m_call.connect ();
		}
		
		protected void speed_test_handler (GCHttpCall the_call)
		{
			DebugManager.log (LogLevel.LogVerbose,"entered speed_test_handler");
			m_timer.Stop ();
			
			// A set Error counts as failure and reports -1, except with status 599, where the
			// elapsed time and any received bytes are still used.
			if (the_call.Error != null && the_call.ResponseStatus != 599) {
				m_results = SPEED_FAILED;
				Manager.Instance.add_callback (this.do_enqueue_operation);
				return;
			}

			DebugManager.log (LogLevel.LogVerbose,"speed_test_handler Calculating speed");
			
			double time = m_timer.ElapsedMilliseconds;
			DebugManager.log (LogLevel.LogDebug,"Elapsed:" + time);
			
			if (the_call.ResponseData == null) {
				DebugManager.log (LogLevel.LogDebug,"ResponseData is null");
			}
			
			m_results = the_call.ResponseData == null ? 0.0 : (double) the_call.ResponseData.Length;
			DebugManager.log (LogLevel.LogDebug,"Results:" + m_results);
			
			if (m_results == 0.0) {
				DebugManager.log (LogLevel.LogDebug,"speed_test_handler received was 0 length");
			} else {
				
				// Kilobytes over seconds, times 8: 2048 bytes in 500 ms gives 2 / 0.5 * 8 = 32
				// kilobits per second. A null or empty response reports 0 instead.
				m_results = (m_results * KILO_DIVISOR) / (time * MILLI_DIVISOR) * BITS_MULTI;
			}

			Manager.Instance.add_callback(this.do_enqueue_operation);
		}
		
		protected void do_enqueue_operation ()
		{
			DebugManager.log (LogLevel.LogVerbose,"Calling KVO");
			KVOCentral.broadcast_message (Manager.Instance.AttachedGameObject,SPEED_TEST_DONE,m_results);
			s_speed_test = null;
		}
		
		public static void start_speed_test (string url,int max_time)
		{
			if(s_speed_test != null)
			{
				return;
			}
			
			s_speed_test = new GCEditorSpeedTest ();
			s_speed_test.start (url,max_time);
		}
	}

}
