/*
 * Bit flags for app kinds that can be combined; for example, PhysicianIos | PhysicianDesktop gives
 * 1 + 8 = 9.
 */
using System;

namespace LannoTix.Models.Api
{
    [Flags]
    public enum AppType
    {
        None = 0,
        PhysicianIos = 1,
        PhysicianAndroid = 2,
        PhysicianAndroidSms = 4,
        PhysicianDesktop = 8
    }
}
