/*
 * Delegate type for handlers that receive the sender and a BannerEventArgs.
 */
namespace ComponentPro.Net
{
        public delegate void BannerEventHandler(object sender, BannerEventArgs e);
}
