/*
 * Routes to the platform effect registered under the id "MRK.BlurControlEffect", carrying a Radius
 * value that defaults to 5.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace LannoTix.Views.Effects
{
    public class BlurControlEffect : RoutingEffect
    {
        public float Radius { get; set; } = 5f;

        //   Constructor

        public BlurControlEffect() : base(effectId: "MRK.BlurControlEffect")
        {
        }
    }
}
