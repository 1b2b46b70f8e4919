/*
 * Raw response bytes; text decodes them as UTF-8 on each read and is null while unset.
 */
using System.Text;

namespace solnerex.core.networking.downloadHandlers
{
    public class SolnerexDownloadHandlerMemory
    {
        public byte[] data;

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }
    }
}
