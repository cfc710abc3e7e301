/*
 * Sets up a gyroscope card test scene. It initializes GameSystem, registers a GyroModule and
 * itself for messages, runs the DB asset-bundle init pair, then finds the card detail view,
 * empties FxRoot, wires the ChangeCard button to the search box and opens the detail card. A card
 * picked in the search box comes back as a ChangeCardCall, which the handler uses to load that
 * card and reopen the view.
 */
using UnityEngine;
using Melvezo;
using EvtaRel;
using UnityEngine.UI;
using ZenviRen.DuelScene;
using ZenviRen.Repositories;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DebugMenu;
using IxmeZa;

partial class GyroscopeTestBootstrap : MonoBehaviour
{
    void Awake()
    {
        GameSystem.Initialize();

        GameSystem.RegisterModule(new GyroModule());

        // 게임 시스템 초기화
        GameSystem.RegisterObject(this);
        
        // 이펙트 번들 돌리기
        DB.PreAssetBundleInit();
        DB.PostAssetBundleInit();

        cardSprite = GameObjectEx.Find<CardViewDetailLayout>("CARD_Detail");
        cardSprite.gameObject.AddComponent<GyroscopeDetailCard>();

        var fxRoot = GameObjectEx.Find<Transform>("FxRoot");
        fxRoot.ClearChildren();

        var changeCard = GameObjectEx.Find<Button>("ChangeCard");
        changeCard.onClick.AddListener(ChangeCard);

        searchBox = GameObjectEx.Find<SearchBox>("Canvas/CharacterSearch");
        
        Open();
    }

    /// <summary>
    /// Message carrying the chosen card name, received by OnHandle below.
    /// </summary>
    public class ChangeCardCall : MessageBase
    {
        public string CardName;
    }

    void ChangeCard()
    {
        searchBox.gameObject.SetActive(true);
        searchBox.InitCardSearchForGyroSetup();
    }

    void Open()
    {
        var msg = new GyroscopeDetailCard.Open(cardSprite.gameObject);
        msg.Dispatch();
    }

    [Handler]
    void OnHandle(ChangeCardCall msg)
    {
        searchBox.gameObject.SetActive(false);
        // A null or empty name, or a name with no card data, only closes the search box and leaves
        // the current card shown.
        if (msg.CardName.IsNullOrEmpty()) return;

        var cardData = DB.CardDataRepository.GetCardData(msg.CardName);
        if (cardData == null) return;
        cardSprite.Set(cardData, 1);

        Open();
    }

    
}
