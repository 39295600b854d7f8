/*
 * Applies a set of combat resources to an actor as a zero-length timeline clip: process passes the
 * stored array to the actor's resource package through generate_resources.
 */
namespace N_combat_path
{
    public class Modify_Resources_Clip : N_application.Timeline_Clip
    {
        private Actor m_actor;
        private Combat_Resource[] m_resources_to_apply;

        public Modify_Resources_Clip(Actor actor, Combat_Resource[] resources_to_apply)
        {
            m_actor = actor;
            m_resources_to_apply = resources_to_apply;
        }

        public override E_Type get_type()
        {
            return E_Type.Instantaneous;
        }

        public override int get_duration()
        {
            return 0;
        }

        public override void process(float t_start, float t_end)
        {
            // The package is fetched when the clip runs, not at construction, so whatever package
            // the actor holds at that moment receives the resources.
            Combat_Resource_Package resource_package = m_actor.get_combat_resource_package();
            resource_package.generate_resources(m_resources_to_apply);
        }

        public override string ToString()
        {
            return "Modify Resources Clip for " + m_actor.get_name();
        }
    }
}
