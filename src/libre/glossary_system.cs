using N_application;

// The words of the glossary string table (loaded by Game_Systems) and their definitions.
public class glossary_system
{
    private const string C_GLOSSARY_TABLE_ID = "glossary";

    private static glossary_system m_self_reference;

    public static glossary_system GS()
    {
        if (m_self_reference == null)
        {
            m_self_reference = new glossary_system();
        }

        return m_self_reference;
    }

    public bool contains_entry(string entry)
    {
        return String_Table.contains_entry_for_id(C_GLOSSARY_TABLE_ID, entry);
    }

    public string get_definition(string entry)
    {
        return String_Table.look_up(C_GLOSSARY_TABLE_ID, entry);
    }
}
