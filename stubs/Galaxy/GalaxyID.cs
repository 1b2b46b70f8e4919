// Stand-in for the GOG Galaxy SDK (not the SDK): a user's id.
namespace Galaxy.Api
{
    public class GalaxyID
    {
        private readonly ulong value;

        public GalaxyID(ulong value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
