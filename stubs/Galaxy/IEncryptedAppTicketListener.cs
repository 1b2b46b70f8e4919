// Stand-in for the GOG Galaxy SDK (not the SDK): told when the encrypted app ticket has been retrieved.
namespace Galaxy.Api
{
    public abstract class IEncryptedAppTicketListener
    {
        public abstract void OnEncryptedAppTicketRetrieveSuccess();
    }
}
