// Stand-in for the GOG Galaxy SDK and client (not the SDK): User(), Apps() and Utils() answer from the public state
// of Client, which a test or the example replaces. Nothing is bought here: no DLC is installed unless a caller adds it.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    public class GalaxyInstance
    {
        public static GalaxyInstance Client = new GalaxyInstance();

        public bool LoggedOn = true;
        public ulong UserID = 48000000000000001;
        public byte[] Ticket = { 1, 2, 3, 4 };
        public OverlayState Overlay = OverlayState.OVERLAY_STATE_INITIALIZED;
        public bool OverlayVisible;
        public string LastPage;
        public readonly HashSet<ulong> InstalledDlcs = new HashSet<ulong>();

        public static GalaxyInstance User()
        {
            return Client;
        }

        public static GalaxyInstance Apps()
        {
            return Client;
        }

        public static GalaxyInstance Utils()
        {
            return Client;
        }

        public GalaxyID GetGalaxyID()
        {
            return new GalaxyID(UserID);
        }

        public bool IsLoggedOn()
        {
            return LoggedOn;
        }

        public void RequestEncryptedAppTicket(byte[] data, uint dataSize, IEncryptedAppTicketListener listener)
        {
            listener.OnEncryptedAppTicketRetrieveSuccess();
        }

        public void GetEncryptedAppTicket(byte[] encryptedAppTicket, uint maxEncryptedAppTicketSize, ref uint currentEncryptedAppTicketSize)
        {
            Array.Copy(Ticket, encryptedAppTicket, Ticket.Length);
            currentEncryptedAppTicketSize = (uint)Ticket.Length;
        }

        public bool IsDlcInstalled(ulong productID)
        {
            return InstalledDlcs.Contains(productID);
        }

        public OverlayState GetOverlayState()
        {
            return Overlay;
        }

        public bool IsOverlayVisible()
        {
            return OverlayVisible;
        }

        public void ShowOverlayWithWebPage(string url)
        {
            LastPage = url;
            OverlayVisible = true;
        }
    }
}
