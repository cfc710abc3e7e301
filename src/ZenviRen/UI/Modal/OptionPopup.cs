/*
 * Shows the settings popup and connects its toggles and buttons to the sound, vibration,
 * graphics-quality, resolution, asset-bundle, account and debug modules. Awake wires each listener
 * once and uses feature flags, platform and user id to decide which controls appear. Initialize
 * must be called on each opening: it calls Open, loads the stored settings into the controls while
 * muteSound is true, shows or hides groups depending on whether a duel is running, and requests
 * the login type. The reply goes to OnReplyToyLoginType, which sets the account label and the
 * logout and leave buttons.
 */
using ZenviRen.AssetBundle;
using ZenviRen.DebugMenu;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.MVLayoutGroup;
using ZenviRen.UI.Shop;
using ZenviRen.UI.Tab;
using Melvezo;
using static Melvezo.ToyModule;
using DG.Tweening;
using SELRINOR.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
/// <summary>
/// 설정 팝업을 표시한다.<br/>
/// 개인 설정을 저장하거나 해상도 등의 시스템 설정을 변경하는 등의 기능을 제공한다.
/// </summary>
public partial class OptionPopup : BasePopup
{
    //  탭 (설정/계정)
    [SceneObject("./Tab/TabUI")]
    TabUI tabUI;
    [SceneObject("./ContentsGroup")]
    MVVerticalLayoutGroup contentGroup;
    [SceneObject("./Contents_Default")]
    CanvasGroup content_Default;
    [SceneObject("./Contents_Account")]
    CanvasGroup content_Account;
    [SceneObject("./Contents_ETC")]
    CanvasGroup content_Etc;
    /// <summary>
    /// Holds the three content panels in tab order (default, account, etc.), so a tab index from
    /// tabUI selects the panel at that position in ChangeTabIndex.
    /// </summary>
    CanvasGroup[] tabContents;

    //  탭: 일반
    [SceneObject("./VoiceToggle")]
    Toggle voiceToggle;
    [SceneObject("./BGMToggle")]
    Toggle bgmToggle;
    [SceneObject("./SFXToggle")]
    Toggle sfxToggle;
    [SceneObject("./DuelToggle")]
    Toggle duelVibrateToggle;
    [SceneObject("./EtcToggle")]
    Toggle etcVibrateToggle;
    [SceneObject("./DuelMatchedToggle")]
    Toggle duelMatchedToggle;
    [SceneObject("./SelectCountry")]
    Button languageButton;
    [SceneObject("./SpecificationLv1")]
    Toggle specificationLv1Toggle;
    [SceneObject("./SpecificationLv2")]
    Toggle specificationLv2Toggle;
    [SceneObject("./SpecificationLv3")]
    Toggle specificationLv3Toggle;

	//  탭: 계정
	[SceneObject("./Button_AccountLink")]
	Button accountLinkButton;
    [SceneObject("./Button_Help1")]
    Button serviceButton;
	[SceneObject("./Button_CheckPoint")]
	Button checkPointButton;
	[SceneObject("./CurrentAccountGroup")]
	StatusSelector accountSelector;
	[SceneObject("./Button_ChangeAccount")]
	Button changeAccountButton;
	[SceneObject("./Button_AccountLogout")]
	Button accountLogoutButton;
	[SceneObject("./Button_LeaveAccount")]
	Button leaveAccountButton;

	//  탭: 기타
	[SceneObject("./Button_InputCoupon")]
    Button inputCouponButton;
    [SceneObject("./Button_DevMenu")]
    Button devButton;
    [SceneObject("./Etc/Button_DevMenu")]
    Button devEtcButton;

	/// <summary>
	/// Set by Initialize and read later by the dev-menu button listeners, so it reflects the last
	/// Initialize call.
	/// </summary>
	bool isDuel;
	/// <summary>
	/// While true, toggle listeners still apply their settings but play no toggle sound; Initialize
	/// raises it while it assigns stored values to the toggles.
	/// </summary>
	bool muteSound;

	[SceneObject("./ExitButton")]
	Button duelExitButton;

	[SceneObject("./ConfirmButton")]
	Button confirmButton;

	[SceneObject("./Background")]
	Button background;

    [SceneObject("./VersionText")]
    Text versionText;

    [SceneObject("./ShowSoftButtonToggle")]
    Toggle showSoftButtonToggle;

    [SceneObject("./Button_ResourceDownload")]
    Button additionalDownloadButton;

    [SceneObject("./Button_Credits")]
    Button creditsButton;

    [Injection]
    AssetBundleModule assetBundleModule;

    protected override void Awake()
	{
		base.Awake();

        // Must be built before any tab change, because ChangeTabIndex indexes this array.
        tabContents = new CanvasGroup[] { content_Default, content_Account, content_Etc };
        tabUI.onValueChange.AddListener((index) => 
        {
            ChangeTabIndex(index);
        });

        // Two listeners per sound toggle: the first applies the setting, the second plays feedback
        // unless muted, so programmatic changes still take effect silently.
        voiceToggle.onValueChanged.AddListener(ToggleVoice);
        voiceToggle.onValueChanged.AddListener((isOn) => 
        {
            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        bgmToggle.onValueChanged.AddListener(ToggleBGM);
        bgmToggle.onValueChanged.AddListener((isOn) => 
        {
            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        sfxToggle.onValueChanged.AddListener(ToggleSFX);
        sfxToggle.onValueChanged.AddListener((isOn) => 
        {
            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        // This toggle is hidden but keeps a listener; the visible duelMatchedToggle drives the
        // same Duel vibration setting.
        duelVibrateToggle.SetActive(false);
        duelVibrateToggle.onValueChanged.AddListener((isOn) => 
        {
            VibrationModule.ToggleVibration(VibrationModule.VibrationConfig.Duel, isOn);

            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        etcVibrateToggle.onValueChanged.AddListener((isOn) => 
        {
            VibrationModule.ToggleVibration(VibrationModule.VibrationConfig.Etc, isOn);

            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        duelMatchedToggle.onValueChanged.AddListener((isOn) =>
        {
            //  결투가 매칭되면 바이브레이션 사용
            VibrationModule.ToggleVibration(VibrationModule.VibrationConfig.Duel, isOn);

            if (muteSound == true)
                return;

            SoundModule.PlayToggleSound(isOn);
        });

        // A flag value of 0 enables the language picker; any other value hides the whole language
        // group instead of wiring the button.
        if ((int)FeatureMatrix.Get("Language") == 0)
        {
            languageButton.onClick.AddListener(() =>
            {
                new ModalModule.OpenSelectLanguagePopup().Dispatch();

                SoundModule.PlayUISound(UISound.Click, languageButton.gameObject);
            });
        }
        else
        {
            languageGroup.SetActive(false);
        }

        //  디버그 메뉴
        if ((int)FeatureMatrix.Get("Debug") == 0)
        {
            devTab.SetActive(true);

            // The popup is closed first and the menu message is sent with a 0.2 delay; during a
            // duel the duel debug menu opens, otherwise the test menu.
            devButton.onClick.AddListener(() =>
            {
                QuickClose();

                //  결투중엔 결투씬에 나와있는 디버그 메뉴를, 아니면 테스트메뉴를 보여준다.
                if (isDuel)
                    new DebugMenuMessage().DelayedDispatch(0.2f, "OpenDebugMenu");
                else
                    new ModalModule.OpenTestMenu().DelayedDispatch(0.2f);
            });

            devEtcButton.onClick.AddListener(() =>
            {
                QuickClose();

                if (isDuel)
                    new DebugMenuMessage().DelayedDispatch(0.2f, "OpenDebugMenu");
                else
                    new ModalModule.OpenTestMenu().DelayedDispatch(0.2f);
            });
        }
        else
        {
            devTab.SetActive(false);
            devEtcButton.SetActive(false);
        }

		// 그래픽 품질
		specificationLv1Toggle.onValueChanged.AddListener((isOn) =>
		{
            SetGraphicsQuality(GraphicsConfigModule.QualityOption.LowQuality);

			if (muteSound == false)
			{
				if (isOn == true)
					SoundModule.PlayToggleSound(true);
			}
		});

		specificationLv2Toggle.onValueChanged.AddListener((isOn) =>
		{
            SetGraphicsQuality(GraphicsConfigModule.QualityOption.NormalQuality);

			if (muteSound == false)
			{
				if (isOn == true)
					SoundModule.PlayToggleSound(true);
			}
		});

		specificationLv3Toggle.onValueChanged.AddListener((isOn) =>
		{
            SetGraphicsQuality(GraphicsConfigModule.QualityOption.HighQuality);

			if (muteSound == false)
			{
				if (isOn == true)
					SoundModule.PlayToggleSound(true);
			}
		});
        
        // The toggle means "show soft buttons", which is the inverse of full screen; e.g.
        // FullScreen true gives isOn false and the "ToggleOff" visual state.
        showSoftButtonToggle.isOn = !ResolutionModule.FullScreen;
        showSoftButtonToggle.transform.GetComponent<StatusSelector>().Set(showSoftButtonToggle.isOn == false ? "ToggleOff" : "ToggleOn");
        showSoftButtonToggle.onValueChanged.AddListener((isOn) =>
        {
            ToggleFullScreen(!isOn);
            
            if (muteSound == false)
                SoundModule.PlayToggleSound(isOn);
        });

        additionalDownloadButton.onClick.AddListener(() =>
        {
            // Disabled before the download starts so repeated taps cannot start another download;
            // only the second callback turns it back on.
            additionalDownloadButton.interactable = false;
            Chore.Execute(assetBundleModule.DownloadAdditional(() => 
            {
                // The first callback hides both the help group and the button.
                helpGroup.SetActive(false);
                additionalDownloadButton.SetActive(false);
            }, () =>
            {
                //  다운로드 중에 팝업이 파괴된 경우에는 처리하지 않는다.
                if (additionalDownloadButton == null)
                    return;

                // Both objects are shown again only if the module still reports that an additional
                // download is needed.
                helpGroup.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                additionalDownloadButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                additionalDownloadButton.interactable = true;
            }));
        });

        creditsButton.transform.parent.SetActive(true);
        creditsButton.onClick.AddListener(() =>
        {
            ModalModule.OpenYoutubePlayerPopup popup = new ModalModule.OpenYoutubePlayerPopup();
            popup.Name = "credits";
            // When playback finishes, a close message is dispatched so the player popup does not
            // stay open.
            popup.OnComplete = () =>
            {
                new ModalModule.CloseYoutubePlayerPopup().Dispatch();
            };
            popup.Dispatch();
        });
        
		// The exit listener is added before the click-sound listener, so ExitDuel runs before the
		// sound plays.
		duelExitButton.onClick.AddListener(DuelExit);
        duelExitButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, duelExitButton.gameObject));

		confirmButton.onClick.AddListener(Close);
        confirmButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject));

		background.onClick.AddListener(Close);
        background.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, background));

		// 계정
		accountLinkButton.SetActive(false);
		accountLinkButton.onClick.AddListener(AccountLinked);
		accountLinkButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, accountLinkButton.gameObject));

        serviceButton.onClick.AddListener(HelpServiceOpen);
        serviceButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, serviceButton.gameObject));

		// The checkpoint entry is shown only when ShopHelper.IsJapan() returns true.
		checkPointButton.SetActive(ShopHelper.IsJapan());
		checkPointButton.onClick.AddListener(CheckpointOpen);
		checkPointButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, checkPointButton.gameObject));

		changeAccountButton.SetActive(true);
		changeAccountButton.onClick.AddListener(AccountLinked);
		changeAccountButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, changeAccountButton.gameObject));

		// Logout and leave start hidden; OnReplyToyLoginType shows them for non-guest login types.
		accountLogoutButton.SetActive(false);
		accountLogoutButton.onClick.AddListener(AccountLogout);
		accountLogoutButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, accountLogoutButton.gameObject));

		leaveAccountButton.SetActive(false);
		leaveAccountButton.onClick.AddListener(LeaveAccount);
		leaveAccountButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, leaveAccountButton.gameObject));

		// 기타
		ServerDataModule serverData = GameSystem.FindModule<ServerDataModule>();
		// The coupon button appears only on Android or in the editor and only when the server data
		// holds a non-zero UserId, e.g. a UserId of 0 hides it on every platform.
		bool isEnabled = (UnityPlatform.IsForAndroid || UnityPlatform.IsEditor);
		inputCouponButton.SetActive(isEnabled && serverData.UserId != 0);
		inputCouponButton.onClick.AddListener(InputCoupon);
		inputCouponButton.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, inputCouponButton.gameObject));
	}

	/// <summary>
	/// Called each time the popup opens, after Awake has wired the listeners; isDuel switches
	/// between the duel layout and the full settings layout, and blockQualityOptionControl locks
	/// only the high-quality toggle.
	/// </summary>
	public void Initialize(bool isDuel, bool blockQualityOptionControl)
	{
		Open();

		// Assigning isOn below fires onValueChanged when the value differs, so the listeners
		// reapply the stored setting; this flag keeps them silent.
		muteSound = true;

		// 음량 설정
		bgmToggle.interactable = true;
		sfxToggle.interactable = true;
		voiceToggle.interactable = true;

		bgmToggle.isOn = SoundModule.GetPlaylistEnabled();
		sfxToggle.isOn = SoundModule.GetSfxEnabled();
		voiceToggle.isOn = SoundModule.GetVoiceEnabled();

		// The StatusSelector visuals are set explicitly so they match the loaded values, since the
		// listeners do not change them.
		bgmToggle.transform.GetComponent<StatusSelector>().Set(bgmToggle.isOn == false ? "ToggleOff" : "ToggleOn");
		sfxToggle.transform.GetComponent<StatusSelector>().Set(sfxToggle.isOn == false ? "ToggleOff" : "ToggleOn");
		voiceToggle.transform.GetComponent<StatusSelector>().Set(voiceToggle.isOn == false ? "ToggleOff" : "ToggleOn");

		FontManager.CheckDefaultFont(languageButton.GetComponentInChildren<Text>()).text = LocalizationDataRepository.TargetLanguageName;

		duelMatchedToggle.interactable = true;
		etcVibrateToggle.interactable = true;
		duelMatchedToggle.isOn = VibrationModule.IsEnabled(VibrationModule.VibrationConfig.Duel);
		etcVibrateToggle.isOn = VibrationModule.IsEnabled(VibrationModule.VibrationConfig.Etc);
		duelMatchedToggle.transform.GetComponent<StatusSelector>().Set(duelMatchedToggle.isOn == false ? "ToggleOff" : "ToggleOn");
		etcVibrateToggle.transform.GetComponent<StatusSelector>().Set(etcVibrateToggle.isOn == false ? "ToggleOff" : "ToggleOn");

		// 그래픽 설정
		var quality = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
		// Exactly one level toggle is turned on to match the saved quality; if the stored value is
		// none of the three levels, the toggles keep their previous state.
		if (quality == GraphicsConfigModule.QualityOption.LowQuality)
		{
			specificationLv1Toggle.isOn = true;
			specificationLv2Toggle.isOn = false;
			specificationLv3Toggle.isOn = false;

			specificationLv1Toggle.interactable = true;
			specificationLv2Toggle.interactable = true;
			// Only the high level can be locked, so a user on a blocked device can still choose
			// low or normal.
			specificationLv3Toggle.interactable = !blockQualityOptionControl;
        }
		else if (quality == GraphicsConfigModule.QualityOption.NormalQuality)
		{
			specificationLv1Toggle.isOn = false;
			specificationLv2Toggle.isOn = true;
			specificationLv3Toggle.isOn = false;

            specificationLv1Toggle.interactable = true;
			specificationLv2Toggle.interactable = true;
			specificationLv3Toggle.interactable = !blockQualityOptionControl;
		}
		else if (quality == GraphicsConfigModule.QualityOption.HighQuality)
		{
			specificationLv1Toggle.isOn = false;
			specificationLv2Toggle.isOn = false;
			specificationLv3Toggle.isOn = true;

            specificationLv1Toggle.interactable = true;
			specificationLv2Toggle.interactable = true;
			specificationLv3Toggle.interactable = !blockQualityOptionControl;
        }

		// 일부 조건에 따라 활성화 처리

		this.isDuel = isDuel;

        // The duel exit group appears only in a duel when no tutorial asks to hide the back
        // button; e.g. isDuel true with the tutorial active still hides it.
        bool hideBackButton = GameSystem.FindModule<TutorialModule>().HideBackButton() || JoinBattleLineModule.IsTutorial;
        battleGroup.SetActive(isDuel && !hideBackButton);

		// Language selection and the tab bar are hidden during a duel.
		languageGroup.SetActive(!isDuel);
		tabGroup.SetActive(!isDuel);

        // Sound is re-enabled before the soft-button toggle is updated, so if that assignment
        // changes the toggle, its listener plays the toggle sound and reapplies the current
        // full-screen mode.
        muteSound = false;

        //  버전 표시
        FontManager.CheckDefaultFont(versionText).text = "CLIENT VERSION " + Application.version;

        //  화면에 맞춰 전체화면을 사용할지 판단한다.
        ResolutionModule.RefreshDeviceResolution(ResolutionModule.FullScreen);

        // The soft-button option and its layout group are shown only when the device reports a
        // soft-key area.
        if (ResolutionModule.HasSoftKeyArea)
        {
            ToggleLayoutGroup(true);

            showSoftButtonToggle.isOn = !ResolutionModule.FullScreen;
        }
        else
        {
            ToggleLayoutGroup(false);
        }

        //  어셋번들 다운로드 필요 상태를 확인하여 설정에서 다운로드 버튼을 표시해준다.
        var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();
        // The download button appears only when bundles are fully ready and more content remains
        // to download.
        if (assetBundleModule.CurrentStatus == AssetBundleModule.Status.ReadyFully &&
            assetBundleModule.IsNeedDownloadAdditional() == true)
        {
            helpGroup.SetActive(true);
            additionalDownloadButton.gameObject.SetActive(true);
        }
        else
        {
            helpGroup.SetActive(false);
            additionalDownloadButton.gameObject.SetActive(false);
        }

        // With Debug enabled (flag 0), the default-tab debug entry shows only in a duel and the
        // etc-tab entry only outside one; with any other flag value, both are hidden.
        ToggleDebugDefaultGroup((int)FeatureMatrix.Get("Debug") != 0 ? false : isDuel);
        ToggleDebugEtcGroup((int)FeatureMatrix.Get("Debug") == 0 && isDuel != true);

		//  팝업 오픈 시점에 로그인 타입을 변경할  수 있기 때문에 다시 요청한다.
		new RequestToyLoginType().Request(this);
        
        //  탭을 초기화한다.
        tabUI.SetIndex(0, true);
    }

    /// <summary>
    /// 언어 변경 후 결과를 처리한다.
    /// </summary>
    /// <param name="msg"></param>
    [Handler]
    void Handler(ChangeLanguageMessage msg)
	{
		// Refreshes the language label after a change, using the same font check as Initialize.
		FontManager.CheckDefaultFont(languageButton.GetComponentInChildren<Text>()).text = LocalizationDataRepository.TargetLanguageName;
    }

    void ChangeTabIndex(int index)
    {
        // Only the panel whose position equals index stays active and opaque; e.g. index 1 shows
        // the account panel and hides the other two, and an index outside 0 to 2 hides all three.
        for (int i = 0; i < tabContents.Length; ++i)
        {
            tabContents[i].SetActive(i == index);
            tabContents[i].alpha = i == index ? 1 : 0;
        }

        // The layout is realigned after the visibility changes so the shown panel is positioned
        // correctly.
        contentGroup.UpdateAlign();
    }

	void ToggleDebugDefaultGroup(bool value)
	{
		devTab.SetActive(value);
	}

	void ToggleDebugEtcGroup(bool value)
	{
		devEtcButton.SetActive(value);
	}

	void ToggleLayoutGroup(bool value)
	{
        layoutGroup.SetActive(value);
	}

    void ToggleFullScreen(bool fullScreen)
    {
        // Keeps the default width and height and changes only the full-screen flag.
        ResolutionModule.SetResolution(ResolutionModule.DefaultWidth, ResolutionModule.DefaultHeight, fullScreen);
    }

    void ToggleVoice(bool isOn)
    {
        SoundModule.ToggleVoice(isOn);
    }

	void ToggleBGM(bool isOn)
	{
		SoundModule.TogglePlaylist(isOn);
	}

	void ToggleSFX(bool isOn)
	{
        SoundModule.ToggleSfxSounds(isOn);
    }

	void SetGraphicsQuality(GraphicsConfigModule.QualityOption qualityOption)
	{
		// The graphics config is written only when the level differs from the current one, but
		// PlayerPrefs is always updated and saved.
		var curQualityOption = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
		if (qualityOption != curQualityOption)
			GraphicsConfig.SetConfigValue(GraphicsConfigModule.ConfigType.Quality, qualityOption.ToString());

		PlayerPrefs.SetInt("GraphicQualityOption", (int)qualityOption);
		PlayerPrefs.Save();
	}

	#region 결투강제 종료

	void DuelExit()
	{
		// 결투 종료
		var duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();

		// The duel is ended before the popup closes.
		duelSceneMainModule.ExitDuel(true);

		Close();
	}
    #endregion

    #region 계정
    void AccountLinked()
    {
        new ShowAccountMenuRequest().Dispatch();
    }

    void HelpServiceOpen()
    {
        new ShowBasePlateRequest().Dispatch();
    }

    void CheckpointOpen()
    {
        // Each account and etc handler only dispatches a message; the resulting screens are
        // handled outside this popup.
        new ModalModule.OpenPointsinHoldingPopup().Dispatch();
    }

    void AccountLogout()
    {
        new LogoutRequest().Dispatch();
    }

    void LeaveAccount()
    {
        new UnRegisterToy().Dispatch();
    }
    #endregion

    #region 기타
    void InputCoupon()
    {
        //  쿠폰번호 입력
        new ModalModule.OpenInputCouponPopup().Dispatch();
    }
    #endregion

    /// <summary>
    /// 현재 계정의 로그인 타입 조회 응답
    /// </summary>
    [ReplyHandler]
    void OnReplyToyLoginType(RequestToyLoginType msg)
    {
        // Google and NX_Google share one status; any login type not listed returns early and
        // leaves the account buttons and label unchanged.
        string loginType = string.Empty;

        switch (msg.CurrentLoginType)
        {
            case NPA.NPLoginType.Google:
            case NPA.NPLoginType.NX_Google:
                loginType = "CurrentAccountGoogle";
                break;

            case NPA.NPLoginType.Facebook:
                loginType = "CurrentAccountFacebook";
                break;

            case NPA.NPLoginType.Guest:
                loginType = "CurrentAccountGuest";
                break;

            default: return;
        }

        // Guest accounts get no logout or leave buttons; every other listed type shows both.
        if (msg.CurrentLoginType == NPA.NPLoginType.Guest)
        {
            leaveAccountButton.SetActive(false);
            accountLogoutButton.SetActive(false);
        }
        else
        {
            leaveAccountButton.SetActive(true);
            accountLogoutButton.SetActive(true);
        }

        if (loginType.IsNullOrEmpty() != true)
        {
            accountSelector.SetActive(true);
            // Switches the account group to the status named after the login type and logs whether
            // Set reported success.
            var result = accountSelector.Set(loginType);

            Debug.Log($"### CurrentAccountGroup loginType={loginType}, result={result}");
        }
    }
}
}
