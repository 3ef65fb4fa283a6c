using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;
using LuaInterface;
using System.Runtime.InteropServices;

namespace Core
{
    public class SelectPhotoType
    {
        public static string SelectFromPhone = "SelectFromPhone";
        public static string TakePhoto = "TakePhoto";
    }

    public class NativeManager : MonoSingleton<NativeManager>
    {
        private Dictionary<NativeMessageType, List<LuaListener>> _mapType2listeners = new Dictionary<NativeMessageType, List<LuaListener>>();

        [DllImport ("__Internal")]
        private static extern bool isWeChatInstalled();
        [DllImport ("__Internal")]
        private static extern void login(String weChatAppId);
        [DllImport ("__Internal")]
        private static extern void takePhoto(String type);
        [DllImport ("__Internal")]
        private static extern void openUrl(String url);

        public void SelectPhoto()
        {
            SelectPhoto(SelectPhotoType.SelectFromPhone);
        }

        public void TakePhoto()
        {
            SelectPhoto(SelectPhotoType.TakePhoto);
        }

        public bool IsWeChatInstalled()
        {
#if UNITY_IOS && !UNITY_EDITOR
        return isWeChatInstalled();
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.WeChatService");
        return jc.CallStatic<bool>("isWeChatInstalled", Config.WeChatAppId);
#else
            return false;
#endif
        }

        public void LoginWeChat()
        {
#if UNITY_IOS && !UNITY_EDITOR
        login(Config.WeChatAppId);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.WeChatService");
        jc.CallStatic("login", Config.WeChatAppId);
#endif
        }
        public void PayWeChat(string payInfo)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.WeChatService");
        jc.CallStatic("pay", Config.WeChatAppId, payInfo);
#endif
        }

        public void OpenUrl(String url)
        {
#if UNITY_IOS && !UNITY_EDITOR
            openUrl(url);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.WebService");
        jc.CallStatic("openUrl", url);
#endif
        }

        public void AddListener(NativeMessageType type, LuaFunction callback, LuaTable callObject)
        {
            List<LuaListener> listListener;
            if (!_mapType2listeners.TryGetValue(type, out listListener))
            {
                listListener = new List<LuaListener>();
                _mapType2listeners.Add(type, listListener);
            }
            int index = FindLuaListener(listListener, callback, callObject);
            if (index == -1)
            {
                listListener.Add(new LuaListener(callback, callObject));
            }
        }

        public void RemoveListener(NativeMessageType type, LuaFunction callback, LuaTable callObject)
        {
            List<LuaListener> listListener;
            if (_mapType2listeners.TryGetValue(type, out listListener))
            {
                int index = FindLuaListener(listListener, callback, callObject);
                if (index != -1)
                {
                    listListener.RemoveAt(index);
                }
            }
        }

        protected void NativeSendMessage(String message)
        {
            String[] argv = message.Split('#');
            NativeMessageType type = (NativeMessageType)Convert.ToInt32(argv[0]);
            if (argv.Length > 1)
            {
                Notify(type, argv[1]);
            }
            else
            {
                Notify(type);
            }
        }
        private void Notify(NativeMessageType messageType, String args)
        {
            List<LuaListener> listListener;
            if (_mapType2listeners.TryGetValue(messageType, out listListener))
            {
                foreach (LuaListener listener in listListener.ToArray())
                {
                    listener.Invoke(args);
                }
            }
        }

        private void Notify(NativeMessageType messageType)
        {
            List<LuaListener> listListener;
            if (_mapType2listeners.TryGetValue(messageType, out listListener))
            {
                foreach (LuaListener listener in listListener.ToArray())
                {
                    listener.Invoke();
                }
            }
        }

        private int FindLuaListener(List<LuaListener> listListener, LuaFunction callback, LuaTable callObject)
        {
            for (int i = 0, length = listListener.Count; i < length; i++)
            {
                LuaListener listItem = listListener[i];
                if (listItem.Equals(callback, callObject))
                {
                    return i;
                }
            }
            return -1;
        }

        private void SelectPhoto(String type)
        {
#if UNITY_IOS && !UNITY_EDITOR
            takePhoto(type);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.PhotoService");
        jc.CallStatic("takePhoto", type);
#endif
        }

    }


}
