/*
 * Records begin and end timestamps for typed sections while profiling is on, then writes them as
 * an indented text report with durations. The expected order is begin_profiling, nested
 * begin_section/end_section pairs, end_profiling, then dump_events. Every public method carries
 * Conditional("PROFILE"), so its calls are removed unless PROFILE is defined. Events stay in one
 * shared list until the next begin_profiling clears it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System.IO;

namespace N_application{

	public class Profiler{

		#region SINGLETON
		private static Profiler m_self_reference;
		private bool m_is_profiling;
		public static Profiler GS(){
			if(m_self_reference == null){
				m_self_reference = new Profiler();
			}
			return m_self_reference;
		}
		private Profiler(){m_events = new List<Profiler_Event>();}
		#endregion

		/// <summary>
		/// One recorded moment: whether a section opened or closed, when, and which section type.
		/// </summary>
		private struct Profiler_Event{
			public enum E_Event_Phase{
				EEP_Begin,
				EEP_End
			}

			public Profiler_Event(E_Event_Phase phase, float time, E_Profiler_Event_Type type){
				this.phase = phase;
				this.time = time;
				this.type = type;
			}

			public E_Event_Phase phase;
			public float time;
			public E_Profiler_Event_Type type;
		}
		
		private static readonly string C_PROFILE_FILE_PATH = "./profile_report.txt";

		#region EVENT_TRACKING
		[Conditional("PROFILE")]
		public void begin_profiling(){
			// A repeated call while already profiling keeps the events gathered so far.
			if(m_is_profiling == false){
				m_is_profiling = true;
				m_events.Clear();
			}
		}
		
		[Conditional("PROFILE")]
		public void end_profiling(){
			if(m_is_profiling == true){
				m_is_profiling = false;
			}
		}
		[Conditional("PROFILE")]
		public void begin_section(E_Profiler_Event_Type type){
			if(m_is_profiling == true){
				// realtimeSinceStartup is in seconds and is unaffected by Time.timeScale.
				m_events.Add(new Profiler_Event(Profiler_Event.E_Event_Phase.EEP_Begin, UnityEngine.Time.realtimeSinceStartup, type));
			}
		}
		
		[Conditional("PROFILE")]
		public void end_section(E_Profiler_Event_Type type){
			if(m_is_profiling == true){
				m_events.Add(new Profiler_Event(Profiler_Event.E_Event_Phase.EEP_End, UnityEngine.Time.realtimeSinceStartup, type));
			}
		}
		#endregion

		#region WRITING_READING_DATA
		[Conditional("PROFILE")]
		public void dump_events(){
			if(m_events.Count > 0){
				Stream output_stream = null;
				StreamWriter output_stream_writer = null;
				try{
					// FileMode.Create overwrites any earlier report at this path, which is
					// relative to the working directory.
					output_stream = File.Open (C_PROFILE_FILE_PATH, FileMode.Create);
					output_stream_writer = new StreamWriter (output_stream);

					string depth = string.Empty;
					string duration = string.Empty;

					Stack<float> timestamps = new Stack<float>();

					// Sections must nest: each End pairs with the most recent unmatched Begin,
					// whatever its type. Example: Begin A at 1.0, Begin B at 1.2, End B at 1.5,
					// End A at 2.0 writes B's lines indented by two spaces, with durations 0.30000
					// for B and 1.00000 for A.
					for(int i = 0; i < m_events.Count; ++i){
						if(m_events[i].phase == Profiler_Event.E_Event_Phase.EEP_End){
							// Depth shrinks before writing, so an End line sits at the same indent
							// as its Begin.
							depth = depth.Substring(0, depth.Length - 2);
							duration = " (" + string.Format("{0:0.00000}", m_events[i].time - timestamps.Pop()) + ") ";
						}
						else{
							duration = " ";
						}
						output_stream_writer.Write(depth + m_events[i].time + " " + m_events[i].phase + duration + m_events[i].type + "\n");

						if(m_events[i].phase == Profiler_Event.E_Event_Phase.EEP_Begin){
							depth += "  ";
							timestamps.Push(m_events[i].time);
						}
					}
				}
				catch(System.Exception e){
					// Any failure while opening or writing is logged, and the report may be left
					// partly written.
					UnityEngine.Debug.LogError("Unable to write out profile events! " + e.Message);
				}
				finally{
					// The writer is closed before the stream it wraps.
					if(output_stream_writer != null){
						output_stream_writer.Close();
					}
					if(output_stream != null){
						output_stream.Close();
					}
				}
			}
		}

		#endregion

		#region DATA
		private List<Profiler_Event> m_events;
		#endregion
	}
}
