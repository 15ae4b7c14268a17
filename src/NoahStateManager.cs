/*
 * Drives the Noah SDK through a phase machine advanced once per frame. It connects and waits for
 * the result, optionally sets up the banner on the title screen, and commits. It then sets
 * UserStatus.canUseNoah from the SDK's offer flag. Connect and commit results arrive through
 * NoahHandler's static states, which this code resets to START before each call and then polls.
 * Attempts are capped by MaxRetry, and NotExec idles the machine until resume or ReInitialize
 * sends it back to Initialize.
 */
using NoahUnity;
using UnityEngine;

public class NoahStateManager : MonoBehaviour, IManager
{
	/// <summary>
	/// NotExec is the idle end state; None only seeds m_lastPhase.
	/// </summary>
	private enum ePhase
	{
		Initialize,
		ConnectWait,
		BannerSetupWait,
		CommitRetry,
		CommitWait,
		ResumeWait,
		NotExec,
		None,
	}
	

	private NoahStateManager.ePhase m_Phase;
	private NoahStateManager.ePhase m_lastPhase;
	/// <summary>
	/// Connect attempts since the last Start or resume; ReInitialize does not clear it.
	/// </summary>
	private int m_nConnectRetryNum = 0;
	private int m_nCommitRetryNum = 0;
	
	/// <summary>
	/// With pre-increment checks, 5 allows five connect attempts but only four commits.
	/// </summary>
	private const int MaxRetry = 5;
	/// <summary>
	/// Seconds allowed for a connect result before it counts as a failed attempt.
	/// </summary>
	private const float TimeOut = 30f;
	private float m_Timer = 0f;
	private readonly string SHOW_BANNER_SCREEN_NAME = "ScreenTitle";

	// Use this for initialization
	void Start () 
	{
		// Registers itself and hooks suspend and resume before the first Update runs the machine.
		Toolbox.NoahStateManager = this;
		m_Phase = NoahStateManager.ePhase.Initialize;
		m_lastPhase = NoahStateManager.ePhase.None;

		Toolbox.TaskSuspendWatcher.SetSuspendAction(NoahSuspend);
		Toolbox.TaskSuspendWatcher.SetResumeAction(NoahResume);

		m_nConnectRetryNum = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdatePhase();
	}

	public void UpdatePhase()
	{
		if (this.m_Phase != this.m_lastPhase)
		{
			this.m_lastPhase = this.m_Phase;
		}
		switch (this.m_Phase)
		{

			case NoahStateManager.ePhase.Initialize:
				NoahInitialize();
			break;

			case NoahStateManager.ePhase.ConnectWait:
				NoahConnectWait();
			break;

			case NoahStateManager.ePhase.BannerSetupWait:
				NoahBannerSetupWait();
			break;

			case NoahStateManager.ePhase.CommitRetry:
				CommitRetry();
			break;

			case NoahStateManager.ePhase.CommitWait:
				CommitWait();
			break;

			case NoahStateManager.ePhase.ResumeWait:
				NoahResumeWait();
			break;

			case NoahStateManager.ePhase.NotExec:
			break;
		}
	}


	/// <summary>
	/// Resets both handler states so the wait phase reacts only to this call's results. canUseNoah
	/// stays false until ResumeWait finds an offer. A false return from Connect stops the machine
	/// without retry.
	/// </summary>
	public void NoahInitialize()
	{
		
		NoahUnity.Noah.Instance.SetDebugMode(false);
		NoahHandler.m_Comitstate = NoahHandler.eNoahState.START;
		NoahHandler.m_Connectstate = NoahHandler.eNoahState.START;
		var result = NoahUnity.Noah.Instance.Connect(NoahHandler.consumer_key ,NoahHandler.secret_key ,NoahHandler.action_id);
		this.m_Phase = NoahStateManager.ePhase.ConnectWait;

		Mirabex.Data.UserStatus.canUseNoah = false;

		if (!result)
		{
			m_Phase = NoahStateManager.ePhase.NotExec;
			return;
		}
		// Deadline for NoahConnectWait, 30 s from now.
		m_Timer = Time.time + TimeOut;
	}

	public void NoahConnectWait()
	{
		// Any connect state other than START or EXEC is a failed attempt.
		if (NoahHandler.m_Connectstate != NoahHandler.eNoahState.START) 
		{
			if (NoahHandler.m_Connectstate != NoahHandler.eNoahState.EXEC)
			{
				// The counter reaches 5 on the fifth failure, which sends the machine to NotExec.
				if (++m_nConnectRetryNum < MaxRetry)
				{
					m_Phase = NoahStateManager.ePhase.Initialize;
				}
				else
				{
					m_Phase = NoahStateManager.ePhase.NotExec;
				}
				return ;
			}

			// Once connected, it waits with no deadline for the commit state to leave START.
			if (NoahHandler.m_Comitstate == NoahHandler.eNoahState.START)
			{
				return;
			}
			
			// The title screen takes the banner path even if the commit failed; elsewhere an EXEC
			// commit goes straight to ResumeWait.
			if(Toolbox.UIManager.ScreenName == SHOW_BANNER_SCREEN_NAME)
			{
				m_Phase = NoahStateManager.ePhase.BannerSetupWait;
			}
			else if( NoahHandler.m_Comitstate == NoahHandler.eNoahState.EXEC )
			{
				m_Phase = NoahStateManager.ePhase.ResumeWait;
			}
			else
			{
				// Commit sends are counted from zero here.
				m_Phase = NoahStateManager.ePhase.CommitRetry;
				m_nCommitRetryNum = 0;
			}
			//GUID設定を追加したので読み込んでいない場合には、再ロードの必要が有り
			NoahUnity.Noah.Instance.SetGUID(Mirabex.Data.UserStatus.UserId);
		}
		else if (m_Timer < Time.time)
		{
			// A timeout before any connect result also counts as a failed attempt.
			if (++m_nConnectRetryNum < MaxRetry)
			{
				m_Phase = NoahStateManager.ePhase.Initialize;
			}
			else
			{
				m_Phase = NoahStateManager.ePhase.NotExec;
			}
		}
	}
	

	/// <summary>
	/// Shows the banner only if the title screen is still current, and moves on either way.
	/// </summary>
	public void NoahBannerSetupWait()
	{
		if(Toolbox.UIManager.ScreenName == SHOW_BANNER_SCREEN_NAME)
		{
			ChangeBannerSize();
			NoahUnity.Noah.Instance.SetBannerEffect(Noah.BannerEffect.FADEIN);	
		}
		this.m_Phase = NoahStateManager.ePhase.ResumeWait;
	}


	private void CommitRetry()
	{
		
		// The counter goes from 0 to 1, so this sends the first commit of the sequence.
		if (++m_nCommitRetryNum < MaxRetry)
		{
			NoahHandler.m_Comitstate = NoahHandler.eNoahState.START;
			NoahUnity.Noah.Instance.Commit(NoahHandler.action_id);
			m_Phase = NoahStateManager.ePhase.CommitWait;
		}
		else
		{
			m_Phase = NoahStateManager.ePhase.ResumeWait;
		}


	}

	private void CommitWait()
	{
		// No timeout: the machine stays here until NoahHandler changes the commit state.
		if (NoahHandler.m_Comitstate == NoahHandler.eNoahState.START)
		{
			//ここは抜けないように
			return;
		}
		
		// EXEC or INSTALLED means done; any other state resends while the counter allows, four
		// sends in all.
		if (NoahHandler.m_Comitstate == NoahHandler.eNoahState.EXEC 
		    || NoahHandler.m_Comitstate == NoahHandler.eNoahState.INSTALLED) 
		{
			m_Phase = NoahStateManager.ePhase.ResumeWait;
		}
		else
		{
			if (++m_nCommitRetryNum < MaxRetry)
			{
				NoahHandler.m_Comitstate = NoahHandler.eNoahState.START;
				NoahUnity.Noah.Instance.Commit(NoahHandler.action_id);
			} 
			else
			{
				m_Phase = NoahStateManager.ePhase.ResumeWait;
			}
		}
	}

	/// <summary>
	/// One-shot: sets canUseNoah only if the SDK reports an offer, then idles.
	/// </summary>
	public void NoahResumeWait()
	{
		if (NoahUnity.Noah.Instance.GetOfferFlag())
		{
			Mirabex.Data.UserStatus.canUseNoah = true;
		}

		m_Phase = NoahStateManager.ePhase.NotExec;
	}

	/// <summary>
	/// Sets the banner's x from the screen width. 1080 gives (1080-960)/2 = 60, 1440 gives 80, 1532
	/// gives 126 and 480 gives 0. Any other width centers a 640-wide banner, e.g. 750 gives 55.
	/// </summary>
	private static void ChangeBannerSize()
	{
		float screenWidth = GarbezaUIResolution.screenSize.x;
		float bannerWidth = 640f;
		float bannerHalfWidth = 320f;
		var type = Noah.BannerSize.TEXT_NORMAL_TEXT_ONLY;
		float xPoint ;
		
		if (screenWidth == 1080 )//xperia
		{
			xPoint = (screenWidth - (bannerHalfWidth * 3)) / 2 ;
		}
		else if (screenWidth == 1440)//OPPO等
		{
			xPoint = (screenWidth - (bannerHalfWidth * 4)) / 2 ;
		}
		else if (screenWidth == 1532)//sh-03g
		{
			xPoint = (screenWidth - (bannerHalfWidth * 4)) / 2 ;
		}
		else if (screenWidth == 480)
		{
			xPoint = 0;
		}
		else
		{
			xPoint = (screenWidth / 2) - bannerHalfWidth;
		}
		NoahUnity.Noah.Instance.ShowBannerView(type, xPoint, 0f);		
		
	}
	
	
	/// <summary>
	/// Closes the banner only on the title screen, where it is shown, then suspends the SDK.
	/// </summary>
	void NoahSuspend()
	{
		if(Toolbox.UIManager.ScreenName == SHOW_BANNER_SCREEN_NAME)
		{
			NoahUnity.Noah.Instance.CloseBanner();
		}

		NoahUnity.Noah.Instance.Suspend();
	}
	
	/// <summary>
	/// Resuming restarts the sequence with a full connect budget.
	/// </summary>
	void NoahResume()
	{
		//アプリケーション再開（Resume)
	    NoahUnity.Noah.Instance.Resume();

		m_Phase = NoahStateManager.ePhase.Initialize;
		m_nConnectRetryNum = 0;
	}

	/// <summary>
	/// Keeps the connect count, so attempts already used still count toward MaxRetry.
	/// </summary>
	public void ReInitialize()
	{
		m_Phase = NoahStateManager.ePhase.Initialize;
	}

	public void CloseBanner()
	{
		NoahUnity.Noah.Instance.CloseBanner();
	}
}
