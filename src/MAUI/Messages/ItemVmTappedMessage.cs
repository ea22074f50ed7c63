/*
 * Message object that only carries an ItemVM, which must be supplied when the message is created.
 */
namespace SolmeTix.MAUI.Messages
{
    internal class ItemVmTappedMessage
    {
        public required ItemVM ItemVM { get; init; }
    }
}
