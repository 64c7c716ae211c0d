// Stand-in for Microsoft.Azure.Mobile (Mobile Center analytics and crash reports): starting it records and sends nothing.
using System;

namespace Microsoft.Azure.Mobile
{
    public static class MobileCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.Azure.Mobile.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.Azure.Mobile.Crashes
{
    public static class Crashes
    {
    }
}
