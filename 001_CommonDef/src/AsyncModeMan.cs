/*
 * Two flag holders: one sets send, receive and UDP flags in its constructor, with UDP false when
 * omitted; the other leaves every flag false.
 */
namespace CommonDefLibrary
{
    public class AsyncModeMan
    {
        public bool bSend;
        public bool bRcvd;
        public bool bUDPMsg;

        public AsyncModeMan(bool _bSend, bool _bRcvd, bool _bUDPMsg = false)
        {
            bSend = _bSend;
            bRcvd = _bRcvd;
            bUDPMsg = _bUDPMsg;
        }

    }

    public class AsyncFlagMan
    {
        public bool bAllMsg;
        public bool bMultiPkg;
        public bool bChangePage;

        public AsyncFlagMan()
        {
        
        }
    }
}
