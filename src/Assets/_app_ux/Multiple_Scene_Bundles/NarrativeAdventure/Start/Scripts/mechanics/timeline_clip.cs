/*
 * Base for timeline clips: each subclass reports an instantaneous or duration type and an integer
 * duration, and handles a start-to-end time span; enter and exit default to doing nothing.
 */
namespace N_application {
    public abstract class Timeline_Clip {

        public enum E_Type {
            Instantaneous = 0,
            Duration,
        }


        protected Timeline_Clip() { }


        public abstract E_Type get_type();
        public abstract int get_duration();


        // methods called by Timeline.process()
        public virtual void on_enter() { }
        public virtual void on_exit() { }
        public abstract void process( float t_start, float t_end );
    }
}
