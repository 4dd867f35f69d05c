using System;

namespace Shared
{
    // a manufacturer's resources: the splash screen images it shows
    public class ManResourcesInfo
    {
        public class SplashInfo
        {
            public uint ID_SPLASH;
            public uint ID_SPLASH_BIG;
        }

        public SplashInfo splash = new SplashInfo();
    }
}
