/*
 * Button with an AnimateButton method that plays a short zoom pulse when awaited.
 */
using System;
using System.Threading.Tasks;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

namespace LannoTix.Views.Utils
{
    public class ButtonAnimated : Button
    {
        private const int AnimationTime = 100;


        public async Task AnimateButton()
        {
            // Each ScaleTo is awaited in turn, so it grows to 1.2 over 100 ms and then shrinks
            // back over another 100 ms, about 200 ms in all.
            await this.ScaleTo(1.2, AnimationTime);
            await this.ScaleTo(1, AnimationTime);
        }


    }
}
