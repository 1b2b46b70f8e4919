// Stand-in for the GOG Galaxy SDK (not the SDK): the overlay's states.
namespace Galaxy.Api
{
    public enum OverlayState
    {
        OVERLAY_STATE_UNDEFINED,
        OVERLAY_STATE_INITIALIZED
    }
}
