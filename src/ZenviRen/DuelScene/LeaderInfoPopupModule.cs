/*
 * Shows a two-sided leader info popup during a duel. Show fills in the image, name and description
 * for the player's leader and then the opponent's, switches the state selector to "Show" and
 * pushes the popup onto the modal stack. Closing always goes through Close, whether it is called
 * directly, through QuickClose, or from a ClosePopupRequest. A ClosePopupRequest's reply is held
 * in closePopupRequest until the close tween finishes and the popup has been popped. Init runs on
 * registration, before any Show, so each leader image has its own masked material.
 */
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using IxmeZa;
using DG.Tweening;
using ZenviRen.AssetBundle;
using UnityEngine.UI;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Implements IPopup so the modal stack can push, pop and close it; GameObject hands back
	/// contentRoot as the popup's object.
	/// </summary>
	internal class LeaderInfoPopupModule : Module, IPopup
	{
		[SceneObject("LeaderInfoPopup")]
		private GameObject contentRoot;

		[SceneObject("LeaderInfoPopup/LeaderInfo")]
		private StateSelector_V3 contentStatus;

        [SceneObject("LeaderInfoPopup/MyLeaderImage")]
        private Image myLeaderImage;

		[SceneObject("LeaderInfoPopup/MyLeaderName")]
		private Text myLeaderNameText;

		[SceneObject("LeaderInfoPopup/MyLeaderDescription")]
		private Text myLeaderDescriptionText;

        [SceneObject("LeaderInfoPopup/OppoLeaderImage")]
        private Image oppoLeaderImage;

		[SceneObject("LeaderInfoPopup/OppoLeaderName")]
		private Text oppoLeaderNameText;

		[SceneObject("LeaderInfoPopup/OppoLeaderDescription")]
		private Text oppoLeaderDescriptionText;

        /// <summary>
        /// Holds a pending close request from OnHandler until the close tween completes; while it
        /// is non-null a close is in progress, so further requests are answered at once.
        /// </summary>
        private ClosePopupRequest closePopupRequest;

        public GameObject GameObject
		{
			get
			{
				return contentRoot;
			}
		}

		public bool UseBackButton
		{
			get
			{
				return true;
			}
		}

		public bool IsSytemPopup
		{
			get;
			set;
		}

		/// <summary>
		/// Runs Init once at registration so the material copies exist before Show assigns any
		/// sprite.
		/// </summary>
		public override void OnRegistered()
		{
			  Init();
		}

		[RequestHandler]
		void IPopup.OnHandler(ClosePopupRequest msg)
		{
			  // A request meant for another popup, a second request while one is pending, or a
			  // request while the root is inactive is answered immediately so the sender is not
			  // left waiting.
			  if (!ReferenceEquals(msg.Popup, this) || closePopupRequest != null || !contentRoot.activeSelf) {
				    msg.Reply();
				    return;
			  }

			  SoundModule.PlayUISound(UISound.Cancel, (Module)null);
			  // The reply is deferred: Close's tween callback answers it only after the popup has
			  // been popped from the modal stack.
			  closePopupRequest = msg;
			  Close();
		}

		public void Show(string myLeaderName, string myUserName, string myLeaderDesc, string oppoLeaderName, string oppoUserName, string oppoLeaderDesc, bool oppoLeaderSkillUse)
		{
        // If the player's leader has no LeaderData, nothing is shown; if only the opponent's is
        // missing, the player's side is filled and the root activated, but the Show state and
        // modal push are not reached.
        LeaderData myLeaderData = LeaderDataRepository.Find(myLeaderName);
				if (myLeaderData == null) {
					return;
				}

        Sprite myLeaderSprite = AssetBundleManager.LoadCardAsset<Sprite>(myLeaderName, "character");

        string myLeaderAliasKey = CardDataRepository.GetCardData(myLeaderName).currentAliasKey;
        string myLeaderNameFromTable = LocalizationDataRepository.TranslateText(myLeaderAliasKey);

				contentRoot.SetActive(true);
				myLeaderImage.sprite = myLeaderSprite;
        ImageEx.ResizeImageWithHeight(myLeaderImage, 1024);

        // A player-character leader shows the user's name when one is given; any other leader, or
        // an empty user name, falls back to the localized alias of the leader's card.
        if (LeaderDataRepository.IsPlayerCharacterName(myLeaderName) && !StringExtMethod.IsNullOrEmpty(myUserName)) {
            FontManager.CheckDefaultFont(myLeaderNameText).text = myUserName;
        } else {
            FontManager.CheckDefaultFont(myLeaderNameText).text = myLeaderNameFromTable;
        }

        if (!StringExtMethod.IsNullOrEmpty(myLeaderDesc)) {
            FontManager.CheckDefaultFont(myLeaderDescriptionText).text = myLeaderDesc;
        } else {
            // Without an explicit description, the localized text is used as a format string
            // filled with the leader's trigger values; a template containing {0} with values [3]
            // shows 3 in that place. A missing translation becomes an empty string rather than
            // null.
            var myLeaderDescriptor = LocalizationDataRepository.TranslateText(myLeaderData.DescKey) ?? string.Empty;
            var triggerValues = LeaderDataRepository.GetLeaderTriggerValue(myLeaderData.Name).ToArray();

            FontManager.CheckDefaultFont(myLeaderDescriptionText).text = string.Format(myLeaderDescriptor, triggerValues);
        }

        LeaderData oppoLeaderData = LeaderDataRepository.Find(oppoLeaderName);
				if (oppoLeaderData == null) {
					return;
				}

        Sprite oppoLeaderSprite = AssetBundleManager.LoadCardAsset<Sprite>(oppoLeaderName, "character");

        string oppoLeaderAliasKey = CardDataRepository.GetCardData(oppoLeaderName).currentAliasKey;
        string oppoLeaderNameFromTable = LocalizationDataRepository.TranslateText(oppoLeaderAliasKey);

				contentRoot.SetActive(true);
				oppoLeaderImage.sprite = oppoLeaderSprite;
        ImageEx.ResizeImageWithHeight(oppoLeaderImage, 1024);

        if (LeaderDataRepository.IsPlayerCharacterName(oppoLeaderName) && !StringExtMethod.IsNullOrEmpty(oppoUserName)) {
            FontManager.CheckDefaultFont(oppoLeaderNameText).text = oppoUserName;
        } else {
            FontManager.CheckDefaultFont(oppoLeaderNameText).text = oppoLeaderNameFromTable;
        }

        if (!StringExtMethod.IsNullOrEmpty(oppoLeaderDesc)) {
            FontManager.CheckDefaultFont(oppoLeaderDescriptionText).text = oppoLeaderDesc;
        } else if (oppoLeaderSkillUse) {
            var oppoLeaderDescriptor = LocalizationDataRepository.TranslateText(oppoLeaderData.DescKey) ?? string.Empty;
            var triggerValues = LeaderDataRepository.GetLeaderTriggerValue(oppoLeaderData.Name).ToArray();

            FontManager.CheckDefaultFont(oppoLeaderDescriptionText).text = string.Format(oppoLeaderDescriptor, triggerValues);
        } else {
            FontManager.CheckDefaultFont(oppoLeaderDescriptionText).text = string.Empty;
        }

        contentStatus.Set("Show");

        // Registers this popup on the modal stack; the matching PopPopup is sent from Close's
        // tween callback.
        ModalModule.PushPopup pushPopup = new ModalModule.PushPopup();
        pushPopup.Popup = this;
        pushPopup.Dispatch(null);
		}

		public void Close()
		{
				contentStatus.Set("Hide");

				Sequence sequence = DOTween.Sequence();
       		  	// When the 0.15 second X-scale tween completes, the callback hides the root, pops
       		  	// the popup from the modal stack, and then answers and clears any stored close
       		  	// request so later requests are handled again.
       		  	Tweener tweenClose = contentRoot.transform.DOScaleX(1f, 0.15f).OnComplete(delegate ()
       		   	{
            		if (contentRoot != null)
            		{
               			contentRoot.SetActive(false);
            		}

            		ModalModule.PopPopup popPopup = new ModalModule.PopPopup();
       				popPopup.Popup = this;
       				popPopup.Dispatch(null);

       				if (closePopupRequest != null)
              		{
                  		closePopupRequest.Reply();
                  		closePopupRequest = null;
              		}
       		   	});
				sequence.Join(tweenClose);
				sequence.Play();

				ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
		}

		/// <summary>
		/// Takes no faster path; it runs the same animated Close.
		/// </summary>
		public void QuickClose()
		{
			Close();
		}

		private void Init()
		{
				Sprite mask = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
				// Each image gets its own copy of its material before the mask texture is set, so
				// the texture change stays on that copy and not on the material the image started
				// with.
				myLeaderImage.material = Object.Instantiate<Material>(myLeaderImage.material);
				myLeaderImage.material.SetTexture("_MaskTex", mask.texture);

				oppoLeaderImage.material = Object.Instantiate<Material>(oppoLeaderImage.material);
				oppoLeaderImage.material.SetTexture("_MaskTex", mask.texture);
		}
	}
}
