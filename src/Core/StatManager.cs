using System;
using Framework;
using LuaInterface;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Core
{
public class StatManager : Singleton<StatManager>
{
    [DllImport ("__Internal")]
    private static extern void statStart(String appKey, String appChannel);
    [DllImport ("__Internal")]
    private static extern void statSetDebugOn(bool debug);
    [DllImport ("__Internal")]
    private static extern void statOnEvent(String eventId, String label);
    [DllImport ("__Internal")]
    private static extern void statOnEventStart(String eventId, String label);
    [DllImport ("__Internal")]
    private static extern void statOnEventEnd(String eventId, String label);
    [DllImport ("__Internal")]
    private static extern void statOnEventDuration(String eventId, String label, long milliseconds);

    public void Start()
    {
#if UNITY_IOS && !UNITY_EDITOR
        statStart(Config.BaiDuAppKey, Config.ChannelId);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("start", Config.BaiDuAppKey, Config.ChannelId);
#endif
    }

    public void SetDebugOn(bool debug)
    {
#if UNITY_IOS && !UNITY_EDITOR
        statSetDebugOn(debug);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("setDebugOn", debug);
#endif
    }

    public void OnEvent(String eventId, String label)
    {
#if UNITY_IOS && !UNITY_EDITOR
        statOnEvent(eventId, label);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("onEvent", eventId, label);
#endif
    }

    public void OnEventStart(String eventId, String label)
    {
#if UNITY_IOS && !UNITY_EDITOR
        statOnEventStart(eventId, label);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("onEventStart", eventId, label);
#endif
    }


    public void OnEventEnd(String eventId, String label)
    {
#if UNITY_IOS && !UNITY_EDITOR
        statOnEventEnd(eventId, label);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("onEventEnd", eventId, label);
#endif
    }

    public void OnEventDuration(String eventId, String label, long milliseconds)
    {
#if UNITY_IOS && !UNITY_EDITOR
        statOnEventDuration(eventId, label, milliseconds);
#elif UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.galmevia.ProjectMath.Service.YBStatService");
        jc.CallStatic("onEventDuration", eventId, label, milliseconds);
#endif
    }
}
}
