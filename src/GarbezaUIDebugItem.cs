/*
 * Shows a single debug label under the menu panel's top anchor and rewrites it every frame from
 * the selected page. The pages show frame rate and cache size, memory figures, server settings,
 * console text, or a bare heading. A double tap whose second tap lands in the top-left corner
 * moves to the next page and wraps around after None. Start builds the label through the
 * GarbezaUIDebug singleton, so that object and its panel must exist first. Callers can attach a
 * Func<string> to each page with SetLogFunc, and its result is appended below the page text; they
 * can also feed or lock a LogBuffer that some pages reset.
 */
using UnityEngine;
using System;


public class GarbezaUIDebugItem : MonoBehaviour
{
    /// <summary>
    /// Order matters: a double tap adds one and wraps to FPS on reaching Max, so User goes to None
    /// and None goes back to FPS. Max only counts the pages and sizes logFuncs_.
    /// </summary>
    public enum PageType
    {
        FPS,
        
        Console,
        BlueTooth,
		Memory,
		Config,
        AndroidMemory,
        GPS,
        Sound,
        Network,
        DataBase,
		User,
		None,
        
        Max,
     } 

    /// <summary>
    /// The next frame's UpdatePage shows the chosen page.
    /// </summary>
    public void SetCurrentPage( GarbezaUIDebugItem.PageType  type )
    {
        current_page_ = type;
    }

    PageType current_page_;

	GameObject debugInfoRoot;
    public GameObject DebugInfoRoot
    {
        get { return debugInfoRoot; }
    }

    /// MonoBehaviour Implements
    /// 

    UILabel textViews_;
    /// <summary>
    /// Set by a first tap; a second tap inside the window makes it a double tap.
    /// </summary>
    bool touch_cnt_;					    // タッチを認識したときのフラグ

    bool doubletap_action_; 	        		// ダブルタップしたときのアクションフラグ
    /// <summary>
    /// Seconds left in the double-tap window; when it drops below zero, the tap state resets.
    /// </summary>
    float delta_;							// 経過時間
    // 情報ページ遷移間隔時間
    float interval_ = 0.5f;

    /// <summary>
    /// One optional text source per page, indexed by the enum value.
    /// </summary>
    Func<string>[] logFuncs_ = new Func<string>[(int)PageType.Max];

    LogBuffer logBuffer = new LogBuffer(10);

	private void CreatePage() 
    {
		GarbezaUIDebug pud = GarbezaUIDebug.Instance;

        // アンカーの作り直しは面倒なのでとりあえづ上書きで。
        debugInfoRoot = GarbezaUIUtility.AddChild(pud.GetAnchor(GarbezaUIValues.Anchor.Top));
		GarbezaUIUtility.SetLayerRecursively(debugInfoRoot, pud.GetPanel().layer);
		debugInfoRoot.name = "DebugInfoRoot";
		// Screen.width / 2 is integer division: on a 1080-wide screen the root sits at (-532, -8,
		// -10), near the left edge.
		debugInfoRoot.transform.localPosition = new Vector3(-(Screen.width / 2) + 8 , - 8, -10);

        GameObject label = pud.CreateLabel(debugInfoRoot, "DebugInfoLabel");
        textViews_ = label.GetComponentInChildren<UILabel>();
    }

	void Start()
	{
		CreatePage();
	}

	/// <summary>
	/// ave_ must not exceed the length of f_, or the FPS page indexes past the end of the array.
	/// </summary>
	int ave_ = 3;//平均値を見る数
	float[] f_ = new float[3];
	int fps_count_;
	float fps_;

    float lastInterval;
    float availMB;
    float thresholdMB;
    float rtTotalMB;
    float rtFreeMB;
    float rtMaxMB;
    float physicsAvailMB;
    float physicsTotalMB;
    float nativeHeapAllocMB;
    float nativeHeapFreeMB;
    float nativeHeapSizeMB;
    bool isLowMemory;

    string output_text01;
    string output_text02;
    string output_text03;

    int logBufferDispCount;
    bool logBufferLock;

	int frameCount;
    /// <summary>
    /// On the FPS page this alternates a space and a dot each frame.
    /// </summary>
    static string[] frameMark = { " ", ".", " ", "." };


	/// <summary>
	/// Without MIRABEX_DEBUG this call is removed, so the label is never refreshed and the page
	/// never changes.
	/// </summary>
	void Update()
	{
		UpdateMain();
	}

    /// <summary>
    /// The call is compiled only when MIRABEX_DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional( "MIRABEX_DEBUG" )]
    void UpdateMain()
    {
        if (delta_ > 0.0f)
        {
            delta_ -= Time.deltaTime;
        }

        if (delta_ < 0.0f)
        {
            doubletap_action_ = false;
            touch_cnt_ = false;
            delta_ = 0.0f;
        }

        // The first tap anywhere opens a window of interval_ (0.5 s). A second tap inside it
        // counts only in the corner where x is under 20% of the width and y is over 80% of the
        // height. A second tap elsewhere changes nothing, and the window simply runs out.
        if( Input.GetButtonDown( "Fire1" ))
        {
            // タップした位置で機能を分ける
            // まず、画面の左上２０％を調べる
            if( touch_cnt_ == true )
            {
                if (Screen.width*0.2f > Input.mousePosition.x)
                {
                    if (Screen.height*0.8f < Input.mousePosition.y)
                    {
                        doubletap_action_ = true;
                        touch_cnt_ = false;
                    }
                }
            }
            else
            {
                touch_cnt_ = true;
                delta_ = interval_;
            }
        }

        if (doubletap_action_)
        {
            textViews_.text = string.Empty;
            current_page_ = current_page_+1;
            if(current_page_ == PageType.Max)
            {
                current_page_ = PageType.FPS;
            }

            doubletap_action_ = false;
            touch_cnt_ = false;
        }

        UpdatePage();
    }

    void UpdatePage()
    {
        // The label is rebuilt from empty every frame; in FinalMode it stays blank and no
        // registered function is called.
        textViews_.text = string.Empty;

        ++frameCount;

        bool isCleanLog = false;

        // 本番用に情報は見せないようにする
        if( PlayerPreference.FinalMode == true )
        {
            return;
        }

        switch (current_page_)
        {
            case PageType.FPS:
                {
                    // The previous ave_ samples are averaged before the new one is stored, so the
                    // value changes every third frame and reads 0 until the first full set.
                    // Samples of 60, 30 and 60 show 50.
                    if (fps_count_ == ave_)
                    {
                        fps_ = 0;
                        for (int i = 0; i < ave_; ++i)
                        {
                            fps_ = fps_ + f_[i];
                        }
                        fps_ = fps_ / ave_;

                        fps_count_ = 0;
                    }

                    // The instantaneous rate comes from this frame's duration: 0.02 s gives 50.
                    f_[fps_count_] = 1 / Time.deltaTime;

                    // 表示 iPhoneだとfps値がまだ設定していない（１回以上読めば表示される）
                    string message = "FPS";
                    textViews_.text += string.Format("{0}{1}{2}\n", frameMark[frameCount % 4], message + " :", fps_.ToString("f0"));

                    if (Toolbox.DebugManager.Programer["dev_a"].flag)
                    {
                        textViews_.text += string.Format("targetFrameRate : {0} , vsync : {1}\n", Application.targetFrameRate, QualitySettings.vSyncCount);
                    }

                    fps_count_++;

                    if (Application.platform != RuntimePlatform.OSXEditor)
                    {
                        // 使用中のキャッシュサイズ
                        if (Caching.spaceOccupied >= (1024 * 1024 * 1024))
                        {
                            textViews_.text += string.Format("{0:F3}GB\n", Caching.spaceOccupied / 1024.0f / 1024.0f / 1024.0f);
                        }
                        else if (Caching.spaceOccupied >= (1024 * 1024))
                        {
                            textViews_.text += string.Format("{0:F3}MB\n", Caching.spaceOccupied / 1024.0f / 1024.0f);
                        }
                        else
                        {
                            textViews_.text += string.Format("{0:F3}KB\n", Caching.spaceOccupied / 1024.0f);
                        }
                    }

                    isCleanLog = true;
                }
                break;
            case PageType.Memory:
				{
					if(Toolbox.DebugManager != null)
					{
						uint use_size = Toolbox.DebugManager.GetObjectMemory(0);
						uint total_texture_size = Toolbox.DebugManager.GetObjectMemory(1);
						uint total_mesh_size = Toolbox.DebugManager.GetObjectMemory(2);
						uint total_material_size = Toolbox.DebugManager.GetObjectMemory(3);
						uint total_animation_size = Toolbox.DebugManager.GetObjectMemory(4);
						uint total_audio_size = Toolbox.DebugManager.GetObjectMemory(5);
						uint total_render_texture_size = Toolbox.DebugManager.GetObjectMemory(6);

						textViews_.text += string.Format("{0}{1:F3}({2:F3})\n",
															"Total Use Mem(MB) :",
															Toolbox.DebugManager.GetTotalMemorySize() / 1024.0f / 1024.0f,
															Toolbox.DebugManager.GetPeakMemorySize() / 1024.0f / 1024.0f);

						textViews_.text += string.Format("{0}{1:F3}\n",
															"Total Use Object Mem(MB) :",
															use_size / 1024.0f / 1024.0f);
						
                        textViews_.text += "\n";
						textViews_.text += string.Format("{0}{1:F3}\n", "Texture(MB) :", total_texture_size / 1024.0f / 1024.0f);
						// Mesh, Material and Animation are shown in KB; the other lines use MB.
						textViews_.text += string.Format("{0}{1:F3}\n", "Mesh(KB) :", total_mesh_size/ 1024.0f);
						textViews_.text += string.Format("{0}{1:F3}\n", "Material(KB) :", total_material_size/ 1024.0f);
						textViews_.text += string.Format("{0}{1:F3}\n", "Animation(KB) :", total_animation_size/ 1024.0f);
						textViews_.text += string.Format("{0}{1:F3}\n", "Audio(MB) :", total_audio_size/ 1024.0f/ 1024.0f);
						textViews_.text += string.Format("{0}{1:F3}\n", "RenderTexture(MB) : ", total_render_texture_size / 1024.0f / 1024.0f);
						// Heap is the total minus the texture, mesh, material, animation and audio
						// sizes, computed in unsigned uint arithmetic; render-texture and object
						// memory are not subtracted.
						textViews_.text += string.Format("{0}{1:F3}\n", "Heap(MB) :",
														 ( Toolbox.DebugManager.GetTotalMemorySize() - ( total_texture_size + total_mesh_size + total_material_size + total_animation_size + total_audio_size ) ) / 1024.0f / 1024.0f);

						textViews_.text += string.Format("{0}{1:F3}\n", "Mono heap(MB) :", Toolbox.DebugManager.GetMonoHeapSize() / 1024.0f / 1024.0f);
						textViews_.text += string.Format("{0}{1:F3}\n", "Mono used(MB) :", Toolbox.DebugManager.GetMonoUsedSize() / 1024.0f / 1024.0f);
					}
                    // Allocメモリの取得
                    AllocMem.CalcMemory();
					textViews_.text += "\n" + AllocMem.Text + "\n";
					isCleanLog = true;
				}
                break;
            case PageType.Config:
                {
                    textViews_.text += "Config :";

                    // 些細な情報は把握していたほうがいいので
					// 一応リソースサーバのアドレスも見れるようにしておく
					string app_server_info = string.Format("Application > \n{0} : {1}",
													   		CustomPreference.GetApplicationServerLabel(),
													   		CustomPreference.GetApplicationServerURL());

                    string resource_server_info = string.Format("Resource > \n{0} : {1}",
                                                                    CustomPreference.GetResourceServerLabel(),
                                                                    CustomPreference.GetResourceServerURL());
					textViews_.text += "\n\n";
					textViews_.text += app_server_info;
                    textViews_.text += "\n\n";
                    textViews_.text += resource_server_info;

                    isCleanLog = true;
                   }
                break;

            case PageType.AndroidMemory:
                textViews_.text += "Android Memory :";
                break;
            case PageType.GPS:
                textViews_.text += "GPS :";
                break;
            case PageType.BlueTooth:
                textViews_.text += "BlueTooth :";
                break;
            case PageType.Sound:
                textViews_.text += "Sound :";
                break;
            case PageType.Network:
                textViews_.text += "Network :";
                break;
            case PageType.DataBase:
                textViews_.text += "DataBase :";
                break;
            case PageType.Console:
                textViews_.text += "Console :\n";
                textViews_.text += Console.GetLogText();
                break;
            case PageType.User:
                textViews_.text += "User :";
                break;
            case PageType.None:
                break;
            default:
            break;
        }

        // Every page, None included, gets the registered function's text on a new line after its
        // own output.
        if (logFuncs_[(int)current_page_] != null)
        {
            textViews_.text += "\n" + logFuncs_[(int)current_page_]();
        }

        // ログバッファについては表示ページが変わるまでログがクリーンされないのを利用し、ログの増殖を抑える
        logBufferDispCount--;
        // Only FPS, Memory and Config set isCleanLog, so while one of them is shown the buffer is
        // reset every frame unless LockLogBuffer(true) was called.
        if (isCleanLog == true && logBufferLock == false)
        {
            logBuffer.Reset();
        }

		// Shrinks the label to 1x1 so MakePixelPerfect resizes it from its current text, then caps
		// any width beyond GarbezaUIResolution.baseSize.x at baseSize.
		textViews_.SetDimensions(1, 1);
		textViews_.MakePixelPerfect();
		// 長い文字列のとき
		if(textViews_.width > GarbezaUIResolution.baseSize.x)
		{
			textViews_.SetDimensions((int)GarbezaUIResolution.baseSize.x, (int)GarbezaUIResolution.baseSize.y);
		}

    }

    public string OutputTrace01
    {
        get
        {
            return output_text01; 
        }
        set
        {
            output_text01 = value;
        }
    }

    public string OutputTrace02
    {
        get
        {
            return output_text02; 
        }
        set
        {
            output_text02 = value;
        }
    }

    public string OutputTrace03
    {
        get
        {
            return output_text03; 
        }
        set
        {
            output_text03 = value; 
        }
    }

    public void AddLogBuffer(string text)
    {
        // Prefixes the NGUI colour tag for white; each add also sets logBufferDispCount back to
        // 150.
        logBuffer.Add("[ffffff]" + text);

        logBufferDispCount = 150;
    }

    public void LockLogBuffer(bool flag)
    {
        logBufferLock = flag;
    }

    public void SetLogFunc(GarbezaUIDebugItem.PageType type, Func<string>func)
    {
        // type must be below Max, because the array holds exactly Max entries; passing null
        // removes the page's function.
        logFuncs_[(int)type] = func;
    }

}
