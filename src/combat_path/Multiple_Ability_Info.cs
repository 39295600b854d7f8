/*
 * Stands for one of several stage abilities and forwards every query to whichever stage fits the
 * owner at the moment of the call. The effect, buffs, sprite, display type, title and description
 * can therefore change as the owner's resources change between calls. Each override asks
 * get_current_ability_info for a stage and calls the same method on that stage's Ability_Info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path {
    public class Multiple_Ability_Info : Ability_Info {

        [Serializable]
        public class Ability_Stage {

            public enum E_Requirement {

                ER_INVALID = 0,
                ER_Default = 1,
                ER_Specific_Resources = 2,

                ER_COUNT
            }

            public E_Requirement requirement;
            public Combat_Resource[] resource_requirement;
            public Ability_Info ability;
        }

        [SerializeField] List<Ability_Stage> m_ability_stages;

        public override Effect_Control_Wrapper get_ability(Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_ability(owner);
        }

        public override Buff[] get_initial_buffs_on_self (Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_initial_buffs_on_self(owner);
        }
        public override Buff[] get_initial_buffs_on_allies (Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_initial_buffs_on_allies(owner);
        }
        public override Buff[] get_initial_buffs_on_enemies (Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_initial_buffs_on_enemies(owner);
        }

        public override Sprite get_sprite(Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_sprite(owner);
        }

        public override Resource_Display_Type get_resource_display_type(Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_resource_display_type(owner);
        }

        public override string get_ability_title(Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_ability_title(owner);
        }

        public override string get_ability_description(Actor owner) {
            Ability_Info info = get_current_ability_info(owner);
            return info.get_ability_description(owner);
        }

        /// <summary>
        /// Returns the first ER_Specific_Resources stage, in list order, whose resources the owner
        /// can pay. ER_Default stages are passed over in that loop, so a default placed early in
        /// the list does not hide a later resource stage. If no resource stage matches, or the
        /// owner is null, the first ER_Default stage is used. With no default stage the result is
        /// null, which makes the forwarding overrides throw NullReferenceException. For example,
        /// stages [Default A, Specific B] give B when the owner can pay B's resources and A
        /// otherwise.
        /// </summary>
        private Ability_Info get_current_ability_info(Actor owner) {
            if(owner != null) {
                foreach(Ability_Stage stage in m_ability_stages) {
                    bool use_stage = false;
                    switch(stage.requirement) {
                        case Ability_Stage.E_Requirement.ER_Specific_Resources: {
                            Combat_Resource_Package current_resources = owner.get_combat_resource_package();
                            if(current_resources.can_pay_resources(stage.resource_requirement)) {
                                use_stage = true;
                            }
                            break;
                        }
                    }
                    if(use_stage) {
                        return stage.ability;
                    }
                }
            }
            foreach(Ability_Stage stage in m_ability_stages) {
                if(stage.requirement == Ability_Stage.E_Requirement.ER_Default) {
                    return stage.ability;
                }
            }
            return null;
        }
    }
}
