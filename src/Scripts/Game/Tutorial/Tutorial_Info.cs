/*
 * Designer asset that maps tutorial trigger ids to ordered chains of slides, with a flag marking
 * chains to show only once. Both lookups use the first chain whose id matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_Info : ScriptableObject
{
    #region Inner classes

    [System.Serializable]
    private class Tutorial_Chain
    {
        public string trigger_id = string.Empty;
        public List<Tutorial_Slide> slides;
        
        public bool only_trigger_once = false;
    }

    #endregion

    #region Designer Variables

    [SerializeField]
    private List<Tutorial_Chain> m_tutorial_chains;

    #endregion

    #region Public Function

    public List< Tutorial_Slide > get_chain_for_trigger_id(string trigger_id)
    {
        foreach(Tutorial_Chain tc in m_tutorial_chains)
        {
            if (tc.trigger_id == trigger_id)
            {
                // Returns a copy, so the caller's queue never changes the asset's serialized list.
                // A missing id yields null, which Tutorial_System treats as no chain.
                return new List< Tutorial_Slide >( tc.slides );
            }
        }
        
        return null;
    }

    public bool should_only_trigger_once(string trigger_id)
    {
        foreach (Tutorial_Chain tc in m_tutorial_chains)
        {
            if (tc.trigger_id == trigger_id)
            {
                return tc.only_trigger_once;
            }
        }

        return false;
    }

    #endregion
}
