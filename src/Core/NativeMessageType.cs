/*
 * Numbers the kinds of callbacks that come back from native code, starting at 1: photo picked,
 * login and payment.
 */
namespace Core
{
    public enum NativeMessageType
    {
        /// <summary>
        /// 选择照片完成
        /// </summary>
        SelectPhoto = 1,
        /// <summary>
        /// 微信登录回调
        /// </summary>
        WeChatLogin,
        /// <summary>
        /// 支付回调
        /// </summary>
        PayCallback,
    }
}
