/*
 * Handler contract with one Handle overload per message class, plus one taking MessageBase.
 */
namespace Dordavo.ASP2.Library.Messages
{
    public interface IHandler
    {
        void Handle(MessageBase message);
        void Handle(RComMessage message);
        void Handle(RDatMessage message);
        void Handle(WComMessage message);
        void Handle(WDatMessage message);
        void Handle(RWErrorMessage message);
    }
}
