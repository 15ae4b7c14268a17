/*
 * Holds the user's messages in an array indexed by message id. The single-id calls read or clear
 * one entry, and the parameterless deleteMessage drops the whole array.
 */
namespace User
{
	using static Mirabex.Data;

	class UserMessage
	{
		private Message[] MessageList;
		
		public UserMessage ()
		{
		}

		public Message[] getMessage ()
		{
			return this.MessageList;
		}

		public Message getMessage (int messageId)
		{
			return this.MessageList [messageId];
		}

		public void deleteMessage ()
		{
			this.MessageList = null;
		}

		public void deleteMessage (int messageId)
		{
			this.MessageList [messageId] = null;
		}
	}
}
