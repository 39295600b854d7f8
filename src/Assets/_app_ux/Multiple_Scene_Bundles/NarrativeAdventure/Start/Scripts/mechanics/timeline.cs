/*
 * Keeps clips on an integer time axis, each paired with a start time in a list sorted by start,
 * and plays them by time window. Clips are placed at an explicit time or appended one step past
 * the current end, and another timeline can be merged in with its offsets shifted. process walks
 * the clips, and each clip whose span touches the window gets progress fractions plus enter and
 * exit calls at its bounds.
 */
namespace N_application {
    [System.Serializable]
    public class Timeline {

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List< Clip_Wrapper > m_clip_wrappers;


        public Timeline() {
            m_clip_wrappers = new System.Collections.Generic.List< Clip_Wrapper >();
        }

        public bool is_empty() {
            return m_clip_wrappers.Count == 0;
        }


        /// <summary>
        /// Returns one past the latest end time, so 1 for an empty timeline; with clips ending at 4
        /// and 9 it gives 10, where append_clip would start the next clip.
        /// </summary>
        public int get_duration() {
            int max_end_time = 0;
            foreach ( Clip_Wrapper wrapper in m_clip_wrappers ) {
                max_end_time = UnityEngine.Mathf.Max( max_end_time, wrapper.get_end_time() );
            }
            return max_end_time + 1;
        }


        public System.Collections.Generic.List< Clip_Wrapper > get_clips() {
            // A new list is returned, so adding or removing entries on it leaves this timeline
            // unchanged.
            return new System.Collections.Generic.List< Clip_Wrapper >( m_clip_wrappers );
        }

        public void append_clip( Timeline_Clip clip ) {
            int time_offset = get_duration();
            add_clip( time_offset, clip );
        }

        public void add_clip( int start_time, Timeline_Clip clip ) {
            bool added = false;

            Clip_Wrapper new_clip = new Clip_Wrapper( start_time, clip );
            // Inserts before the first clip that starts strictly later, so clips with equal start
            // times keep the order they were added in; if none starts later the clip goes at the
            // end.
            for ( int i = 0; i < m_clip_wrappers.Count; i++ ) {
                if ( m_clip_wrappers[ i ].get_start_time() > start_time ) {
                    m_clip_wrappers.Insert( i, new_clip );
                    added = true;
                    break;
                }
            }

            if ( !added ) {
                m_clip_wrappers.Add( new_clip );
            }
        }

        public void append_timeline( Timeline timeline ) {
            int time_offset = get_duration();
            add_timeline( time_offset, timeline );
        }

        public void add_timeline( int start_time, Timeline timeline ) {
            // Each clip keeps its relative offset: a clip at 3 merged with start_time 10 lands at
            // 13.
            foreach ( Clip_Wrapper wrapper in timeline.m_clip_wrappers ) {
                add_clip( start_time + wrapper.get_start_time(), wrapper.get_clip() );
            }
        }


        /// <summary>
        /// A start_time greater than end_time means playing backward; both window ends are
        /// inclusive.
        /// </summary>
        public void process( int start_time, int end_time ) {
            // update each clip
            foreach ( Clip_Wrapper wrapper in m_clip_wrappers ) {
                Timeline_Clip clip = wrapper.get_clip();
                Timeline_Clip.E_Type clip_type = clip.get_type();

                switch ( clip_type ) {
                    case Timeline_Clip.E_Type.Instantaneous: {
                        int clip_time = wrapper.get_start_time();
                        // An instantaneous clip fires when its single time point lies in the
                        // window, getting 0 to 1 when playing forward and 1 to 0 when playing
                        // backward.
                        if ( range_intersects( start_time, end_time, clip_time, clip_time ) ) {
                            if ( start_time <= end_time ) {
                                clip.process( 0.0f, 1.0f );
                            }
                            else {
                                clip.process( 1.0f, 0.0f );
                            }
                        }
                        break;
                    }
                    case Timeline_Clip.E_Type.Duration: {
                        int clip_start_time = wrapper.get_start_time();
                        int clip_end_time = wrapper.get_end_time();

                        if ( range_intersects( start_time, end_time, clip_start_time, clip_end_time ) ) {
                            int duration = clip.get_duration();
                            // Fractions of the clip covered by the window, clamped to 0..1; a clip
                            // starting at 10 and lasting 20, processed from 15 to 25, gets 0.25 to
                            // 0.75.
                            float start_percentage = UnityEngine.Mathf.Clamp( ( start_time - clip_start_time ) / ( 1.0f * duration ), 0.0f, 1.0f );
                            float end_percentage = UnityEngine.Mathf.Clamp( ( end_time - clip_start_time ) / ( 1.0f * duration ), 0.0f, 1.0f );

                            // on_enter runs when the window begins at or before the clip's start,
                            // and on_exit when it reaches or passes the clip's end, so a window
                            // spanning the whole clip calls both around one process call.
                            if ( start_time <= clip_start_time ) {
                                clip.on_enter();
                            }

                            clip.process( start_percentage, end_percentage );

                            if ( end_time >= clip_end_time ) {
                                clip.on_exit();
                            }
                        }
                        break;
                    }
                }
            }
        }


        public override string ToString() {
            string return_val = string.Empty;
            foreach ( Clip_Wrapper wrapper in m_clip_wrappers ) {
                Timeline_Clip clip = wrapper.get_clip();
                return_val += "   " + wrapper.get_start_time() + "\t" + wrapper.get_end_time() + "\t" + clip + "\n";
            }

            return return_val;
        }


#region Private Helpers
        /// <summary>
        /// Both ranges are closed, and their ends may come in either order; they intersect unless
        /// one lies wholly above the other, so (5, 2) and (2, 2) intersect.
        /// </summary>
        public static bool range_intersects( float u_start, float u_end, float v_start, float v_end ) {
            if ( UnityEngine.Mathf.Min( u_start, u_end ) > UnityEngine.Mathf.Max( v_start, v_end ) ) {
                return false;
            }
            if ( UnityEngine.Mathf.Max( u_start, u_end ) < UnityEngine.Mathf.Min( v_start, v_end ) ) {
                return false;
            }
            return true;
        }


        public static bool range_intersects( int u_start, int u_end, int v_start, int v_end ) {
            if ( UnityEngine.Mathf.Min( u_start, u_end ) > UnityEngine.Mathf.Max( v_start, v_end ) ) {
                return false;
            }
            if ( UnityEngine.Mathf.Max( u_start, u_end ) < UnityEngine.Mathf.Min( v_start, v_end ) ) {
                return false;
            }
            return true;
        }
#endregion


        // inner types
        [System.Serializable]
        public struct Clip_Wrapper {
            [UnityEngine.SerializeField]
            private int start_time;
            [UnityEngine.SerializeField]
            private Timeline_Clip clip;

            public Clip_Wrapper( int start_time, Timeline_Clip clip ) {
                this.start_time = start_time;
                this.clip = clip;
            }

            public int get_start_time() {
                return this.start_time;
            }

            public int get_end_time() {
                // Computed from the clip's current duration on each call rather than stored.
                return this.start_time + this.clip.get_duration();
            }

            public Timeline_Clip get_clip() {
                return this.clip;
            }
        }
    }
}
