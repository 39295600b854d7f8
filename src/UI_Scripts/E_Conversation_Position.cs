/*
 * Side of a conversation, left or right.
 */
namespace N_game
{
	public enum E_Conversation_Position
	{
		ECP_left,
		ECP_right
	}
}
