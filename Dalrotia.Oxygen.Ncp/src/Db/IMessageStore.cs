/*
 * Reads and saves messages from the MtsClient model, either singly by id or as a whole
 * MessageList.
 */
using Dalrotia.Oxygen.MtsClient.Model;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IMessageStore
    {
        bool Exists(string messageId);

        Message GetMessage(string messageId);

        MessageList GetMessages();

        void SaveMessage(Message metaData);

        void SaveMessages(MessageList messageList);
    }
}
