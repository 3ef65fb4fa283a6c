/*
 * Application entry point. Awake attaches the framework managers to this object, sets the frame
 * rate and sleep behavior, and fits the camera to the screen. Start instantiates the splash on the
 * Loading layer and runs the startup command sequence. When that sequence completes, the splash is
 * handed to LuaManager.StartMain. Update forwards Escape presses to AppEventDispatcher.
 */
using UnityEngine;
using Framework;
using Core;
using DragonBones;

/// <summary>
/// 程序入口
/// </summary>
public class Starter : MonoSingleton<Starter>
{
    // 预设
    public GameObject splash;
    // 启动界面实例
    private GameObject _splashInstance;

    public override void Awake()
    {
        base.Awake();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = Core.Config.TargetFrameRate;
        gameObject.AddComponent<UILayerManager>();
        gameObject.AddComponent<ScheduleManager>();
        gameObject.AddComponent<AudioManager>();
        gameObject.AddComponent<VideoManager>();
        gameObject.AddComponent<LuaManager>();
        gameObject.AddComponent<NativeManager>();
        gameObject.AddComponent<ErrorHandler>();

        YBUnityFactory.factory.Init(gameObject);
        AdjustResolution();
    }

    // 屏幕适配
    private void AdjustResolution()
    {
        float minAspect = Core.Config.MinAspect;
        float maxAspect = Core.Config.MaxAspect;
        float screenAspect = Camera.main.aspect;
        // The aspect is clamped to the configured range. The orthographic size is then 0.5 ×
        // UnitPerPixel × PreferResolutionWidth ÷ aspect; for example, 0.5 × 0.01 × 1280 ÷ 1.6
        // gives 4.
        if (screenAspect < minAspect)
        {
            screenAspect = minAspect;
        }
        else if (screenAspect > maxAspect)
        {
            screenAspect = maxAspect;
        }

        //设置摄像机orthographicSize依赖设计稿分辨率与最大的屏幕宽度以及设计稿的像素点代表场景坐标的单位(unitPerPixel)
        Camera.main.orthographicSize = 0.5F * Core.Config.UnitPerPixel * Core.Config.PreferResolutionWidth / screenAspect;

        ScreenUtil.Width = Screen.width;
        ScreenUtil.Height = Screen.height;
        Debug.Log(Screen.width + ", " + Screen.height);

        // Vector3 is a struct, so this is a copy and Global.Vec3 is not changed. The point
        // (orthographicSize × aspect, orthographicSize, 0) is converted to screen pixels to get
        // the preferred size.
        Vector3 vec = Global.Vec3;
        vec.y = Camera.main.orthographicSize;
        vec.x = vec.y * screenAspect;
        vec.z = 0;
        Vector3 p = Camera.main.WorldToScreenPoint(vec);
        ScreenUtil.PreferWidth = p.x;
        ScreenUtil.PreferHeight = p.y;
        ScreenUtil.PreferAspect = screenAspect;
        UILayerManager.instance.SetPreferResolution(Core.Config.PreferResolutionWidth, Core.Config.MinAspect, Core.Config.MaxAspect);
    }

    void Update()
    {
        // 返回键、Esc
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On Android the back button also reports KeyCode.Escape.
            AppEventDispatcher.instance.TriggerEscape();
        }
    }

    public void Start()
    {
        // Must run first, because StartApp puts _splashInstance into the context that
        // ShowSplashCommand wraps.
        AddSplashToUILayer();
        StartApp();
    }

    public void StartApp()
    {
        var macroCommand = new MacroCommand();
        // ShowSplashCommand must finish before any command that reads loadingView from the
        // context.
        macroCommand.AddComand(new ResUpdate.ShowSplashCommand());
        macroCommand.AddParallelCommands(new ResUpdate.InitResManagerCommand(), new ResUpdate.InitConfigCommand());
        macroCommand.AddComand(new ResUpdate.PlayStartSoundCommand());
        // In dev mode the version check and resource update are left out, so the context's version
        // fields stay unset.
        if (!Core.Config.IsDevMode)
        {
            macroCommand.AddComand(new ResUpdate.CheckVersionCommand());
            macroCommand.AddComand(new ResUpdate.UpdateResVersionCommand());
        }

        macroCommand.AddComand(new ResUpdate.WaitForSplashAnimEndCommand());
        macroCommand.AddComand(new ResUpdate.InitManagerCommand());

        macroCommand.AddComand(new ResUpdate.CloseSplashCommand());
        
        var context = new ResUpdate.ResUpdateContext();
        context.splash = _splashInstance;
        macroCommand.completedEvent += OnResUpdateCompleted;
        macroCommand.Start(context);
    }

    private void OnResUpdateCompleted(Command command)
    {
        // Unsubscribes before starting main so the handler runs only once.
        command.completedEvent -= OnResUpdateCompleted;
        StartMain();
    }

    public void StartMain()
    {
        LuaManager.instance.StartMain(_splashInstance);
    }



    private void AddSplashToUILayer()
    {
        var uiLayer = UILayerManager.instance.GetLayer((int)UILayer.Type.Loading);
        _splashInstance = GameObject.Instantiate(splash);
        uiLayer.AddChild(_splashInstance.transform);
        Debug.Log("Add splash");
    }
}
