/*
 * Routing effect that Xamarin.Forms resolves to a platform effect registered as
 * Infrastructure.ShadowEffect.
 */
using Xamarin.Forms;
namespace QRMobile.CustomControls
{
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("Infrastructure.ShadowEffect")
        {
            
        }
    }
}
