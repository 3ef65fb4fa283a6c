/*
 * Holds app-wide settings as static fields: fixed display defaults, plus server URLs and channel
 * data filled in at run time by parsing JSON with MiniJSON. Decode reads the "urls" object and
 * DecodeChannel reads the channel object. Both write UrlVersion, but DecodeChannel does so only
 * when its "version" value is present and not null, so whichever runs last sets it. The string
 * fields stay null until the matching decode call has run.
 */
using DG.Tweening;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    using System;
    using System.Collections.Generic;
    using Framework;
    using MiniJSON;

    public class Config
    {
        /// <summary>
        /// The upper aspect bound, equal to 16/9 (1280 / 720 = 1.7777778).
        /// </summary>
        public static float MaxAspect = 1.7777778f;
        public static float MinAspect = 4.0f / 3.0f; // iPad 1024/768

        /// <summary>
        /// 1280 by 960 is a 4:3 size, the same ratio as MinAspect.
        /// </summary>
        public static float PreferResolutionWidth = 1280.0f;
        public static float PreferResolutionHeight = 960.0f;

        /// <summary>
        /// At 0.01 units per pixel, 100 pixels make one world unit.
        /// </summary>
        public static float UnitPerPixel = 0.01f;

        public static bool IsDevMode;

        public static int TargetFrameRate = 30;

        public static float UI_MatchWidthOrHeight;

        public static string PhotoSavePath = "temp";
        public static string PhotoSaveName = "user_icon.png";

        public static string Version = "0.0.0";

        public static string UrlServer;
        public static string UrlVersion;
        public static string UrlLoginUid;
        public static string UrlLoginPhone;
        public static string UrlLoginPhonoeVerify;
        public static string UrlLoginPassword;
        public static string UrlModifyPassword;
        public static string UrlLoginWeChat;
        public static string UrlLoginWechatByQRCode;
        public static string UrlBindPhone;
        public static string UrlBindWechat;
        public static string UrlUnbindWechat;
        public static string UrlUserInfo;
        public static string UrlHeadIcon;
        public static string UrlGetNameMp3;
        public static string UrlHavePassword;

        public static string ChannelId;
        public static string WeChatAppId;
        public static string BaiDuAppKey;
        public static string UrlAppDownload;

       

        /// <summary>
        /// Expects a JSON object whose "urls" member is an object holding every key read below. A
        /// missing key throws KeyNotFoundException and a null value throws on ToString; any fields
        /// assigned before that point keep their new values.
        /// </summary>
        public static void Decode(String args)
        {
            Dictionary<String, object> datas = (Dictionary<String, object>)Json.Deserialize(args);
            Dictionary<String, object> urls = (Dictionary<String, object>)datas["urls"];

            UrlServer = urls["server"].ToString();
            UrlVersion = urls["version"].ToString();
            UrlLoginUid = urls["loginUid"].ToString();
            UrlLoginPhone = urls["loginPhone"].ToString();
            UrlLoginPhonoeVerify = urls["loginPhoneVerify"].ToString();
            UrlLoginPassword = urls["loginPassword"].ToString();
            UrlModifyPassword = urls["modifyPassword"].ToString();
            UrlLoginWeChat = urls["loginWechat"].ToString();
            UrlLoginWechatByQRCode = urls["loginWechatByQRCode"].ToString();
            UrlBindPhone = urls["bindPhone"].ToString();
            UrlBindWechat = urls["bindWechat"].ToString();
            UrlUnbindWechat = urls["unbindWechat"].ToString();
            UrlUserInfo = urls["userInfo"].ToString();
            UrlHeadIcon = urls["userHeadIcon"].ToString();
            UrlGetNameMp3 = urls["getNameMp3"].ToString();
            UrlHavePassword = urls["havePassword"].ToString();
        }

        /// <summary>
        /// Requires "channelId", "appUrl", and "wechat" and "baidu" objects holding "appId" and
        /// "appKey"; only "version" is optional.
        /// </summary>
        public static void DecodeChannel(string args)
        {
            Dictionary<String, object> datas = (Dictionary<String, object>)Json.Deserialize(args);

            ChannelId = datas["channelId"].ToString();
            // A missing or null "version" keeps whatever UrlVersion already holds, such as a value
            // set by Decode.
            if (datas.ContainsKey("version") && datas["version"] != null)
            {
                UrlVersion = datas["version"].ToString();
            }
            
            UrlAppDownload = datas["appUrl"].ToString();

            {
                // The bare blocks scope each info variable, so the same name can be reused for the
                // two nested objects.
                Dictionary<String, object> info = (Dictionary<String, object>)datas["wechat"];
                WeChatAppId = info["appId"].ToString();
            }
            {
                Dictionary<String, object> info = (Dictionary<String, object>)datas["baidu"];
                BaiDuAppKey = info["appKey"].ToString();
            }
        }
    }
}
