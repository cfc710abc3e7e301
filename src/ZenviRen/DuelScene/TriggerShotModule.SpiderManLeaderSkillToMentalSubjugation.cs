/*
 * Handlers in this part of TriggerShotModule turn skill trigger messages into timed visual effects
 * during a duel. Each handler reads prefab entries, start times, durations and easings from the
 * message's Trigger by string key, and most queue steps with DelayedCall. PlayPrefab spawns
 * effects on a leader, slot or character, and several handlers then move, scale or aim the spawned
 * object. Some handlers also change shared module state, such as Holder, CemeteryCharacters and
 * PlayerStatusBoards, or register a handler for a later message through DynamicHandler, so their
 * effects outlast the trigger itself.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel;
using IxmeZa;
using Melvezo;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
	internal partial class TriggerShotModule : TriggerShotModuleBase
	{
	    /// <summary>
	    /// Shoots a web from the leader's hand to the opponent's resources icon and pulls it back,
	    /// then fires the resource. The steps run at WebStartTime, WebHitStartTime,
	    /// WebReturnStartTime and Trigger.Duration. The shoot and return tween only MovePivot, and
	    /// the web root stays at the hand.
	    /// </summary>
	    [Melvezo.Handler]
		void OnHandle( SpiderManLeaderSkillTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    var timing = msg.Trigger.TriggerTiming;
		    var easing = msg.Trigger.TriggerEasing;
		    
			// The web, its hit effect and its trail dust start hidden, and each is switched on
			// only by its scheduled step.
			var web = EffectPrefabPool.Spawn( prefab["Web"].Prefab, FrontLayerCanvas.transform );
			var movePivot = web.transform.FindChildByName( "MovePivot" );
			var webHit = movePivot.transform.FindChildByName( "Fx_Web" );
			var dust = movePivot.transform.FindChildByName( "Fx_TrailDust" );
			webHit.SetActive( false );
			dust.SetActive( false );
			web.SetActive( false );
			
			var canvasRect = FrontLayerCanvas.GetComponent< RectTransform >();
			var cam = FrontLayerCanvas.worldCamera;
			var handPos = GetPivotPositionAt( msg.MyLeader, prefab["Pivot"] );
			// WorldToCanvasPosition turns the hand's world position into canvas coordinates, which
			// can be used as localPosition because the web is a child of FrontLayerCanvas.
			var anchoredPos = cam.WorldToCanvasPosition( canvasRect, handPos );
			web.transform.localPosition = anchoredPos;
			// MovePivot and Pivot are set back to the web root, so the shot starts exactly at the
			// hand and the return tween's local zero is the hand.
			movePivot.transform.localPosition = Vector3.zero;
			web.transform.FindChildByName( "Pivot" ).transform.localPosition = Vector3.zero;
			
			// The target is the resources icon on the board of the leader's opposite player.
			var battlefieldBoard = GetBattlefieldBoard( msg.MyLeader.PlayerNo.GetOppositePlayerNo() );
			var resourceIconTransform = battlefieldBoard.ResourcesIcon;
			var resourceIconPos = resourceIconTransform.transform.position;
			
			var resourceIconAnchoredPos = cam.WorldToCanvasPosition( canvasRect, resourceIconPos );
			
			// This pivot exists only to turn the icon's anchored canvas position back into a world
			// position (targetPos) for the world-space DOMove, and it is despawned as soon as that
			// is read.
			var targetPivot = EffectPrefabPool.Spawn( "Prefabs/FX/Fx_Duel_Default_Pivot", FrontLayerCanvas.transform );
			var targetPivotRect = targetPivot.GetComponent< RectTransform >();
			
			targetPivotRect.anchoredPosition = resourceIconAnchoredPos;
			
			var targetPos = targetPivotRect.transform.position;
			
			var amMe = (msg.MyLeader.PlayerNo == DuelSceneMainModule.MyPlayerNo);
			var webRenderer = webHit.FindChildByName< Renderer >( "Web" );
			// The web renderer's sorting order depends on whether the leader belongs to the local
			// player: 19 if so, 21 if not.
			webRenderer.sortingOrder = amMe ? 19 : 21;
			
			EffectPrefabPool.Despawn( targetPivot );
			
			DelayedCall( timing["WebStartTime"], () => {
			    web.SetActive( true );
			    movePivot.DOMove( targetPos, timing["WebShootDuration"] ).SetEase( easing["WebShootEasing"] );
			} );
			
			// The web screen sits at the icon's canvas position and stays hidden until
			// WebHitStartTime.
			var webScreen = EffectPrefabPool.Spawn( prefab["WebScreen"].Prefab, FrontLayerCanvas.transform );
			webScreen.GetOrAddComponent< RectTransform >().anchoredPosition = resourceIconAnchoredPos;
			webScreen.SetActive( false );
			DelayedCall( timing["WebHitStartTime"], () => {
			    webScreen.SetActive( true );
			} );
			
			// When the web returns, the web screen is removed and the hit and dust effects are
			// shown. MovePivot then eases back to local zero, and the whole web is despawned only
			// after that tween completes. The End prefab plays at the stored hand position.
			DelayedCall( timing["WebReturnStartTime"], () => {
			    EffectPrefabPool.Despawn( webScreen );
			    dust.SetActive( true );
			    webHit.SetActive( true );
			    movePivot.DOLocalMove( Vector3.zero, timing["WebReturnDuration"] )
			        .SetEase( easing["WebReturnEasing"] )
			        .OnComplete( () => {
			            EffectPrefabPool.Despawn( web );
			        } );
			    var end = PlayPrefab( msg.MyLeader, prefab["End"] );
			    end.transform.position = handPos;
			} );
			
			// The resource reaches the board from the hand only after the trigger's full Duration,
			// so it follows the visual sequence.
			DelayedCall( msg.Trigger.Duration, () => {
			    FireResourceToBoard( msg.SetResource, msg.MyLeader.PlayerNo, handPos );
			} );
		}
		
		/// <summary>
		/// The Start prefab plays on the leader at EffectStartTime. At HitStartTime every target
		/// gets the Hit prefab and a damage reaction using the trigger's HitData.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( BlackPantherLeaderSkillTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    var timing = msg.Trigger.TriggerTiming;
		    DelayedCall( timing["EffectStartTime"], () => {
		        PlayPrefab( msg.Leader, prefab["Start"] );
		    } );
		    DelayedCall( timing["HitStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot, prefab["Hit"] );
		            PlayDamaged( slot.Character, msg.Trigger.HitData );
		        }
		    } );
		}
		
		/// <summary>
		/// If the Venom prefab carries a MainTextureTargetContainer, it gets the leader's figure
		/// sprite. Each UI particle system then gets a 3D start size matching the figure image
		/// rect: a 200 by 300 rect gives particles of 200 by 300 by 1.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( VenomLeaderSkillTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    var obj = PlayPrefab( msg.Leader, prefab["Venom"] );
		    var container = obj.GetComponent< MainTextureTargetContainer >();
		    if( container != null ){
		        var image = msg.Leader.FigureImage;
		        container.Apply( image.sprite );
		        foreach( var uiParticles in container.UiParticleTargets ){
		            var main = uiParticles.ParticleSystem.main;
		            main.startSize3D = true;
		            main.startSizeX = image.rectTransform.rect.width;
		            main.startSizeY = image.rectTransform.rect.height;
		            main.startSizeZ = 1f;
		        }
		    }
		}
		
		/// <summary>
		/// At ResourceEffectStartTime the character resource effect of the message's SetResource is
		/// played in green.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( IronManLeaderSkillTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    var timing = msg.Trigger.TriggerTiming;
		    DelayedCall( timing["ResourceEffectStartTime"], () => {
		        var setResource = msg.SetResource;
		        var characterResouceEffect = setResource.CharacterResourceEffect;
		        var playerOwner = setResource.Owner;

		        characterResouceEffect.PlayEffect( CellColor.GREEN );
		    } );
		}
		
		/// <summary>
		/// No effect plays now. A handler is registered whose filter accepts any
		/// PlayReuseableCardPresentation, and it plays the Card prefab at that message's
		/// TargetTransform and passes the new object to InitAction when one is given.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( WaspLeaderSkillTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    
		    DynamicHandler.SetOneTimeHandler<PlayReuseableCardPresentation>( pMsg => true, pMsg => {
		        var obj = EffectTool.PlayOnce( prefab["Card"].Prefab, pMsg.TargetTransform, true );
		        if( pMsg.InitAction != null ){
		            pMsg.InitAction.Invoke( obj );
		        }
		    } );
		}
		
		/// <summary>
		/// The Start prefab is placed at the Pivot position of the source character, computed when
		/// the step runs. Every target gets the Debuff prefab at TargetDebuffStartTime.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( EbonyMawSlienceTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing["EffectStartTime"], () => {
		        var pivotPos = GetPivotPositionAt( msg.From.Character, prefab["Pivot"] );
		        var obj = PlayPrefab( msg.From, prefab["Start"] );
		        obj.transform.position = pivotPos;
		    } );
		    DelayedCall( timing["TargetDebuffStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot, prefab["Debuff"] );
		        }
		    } );
		}
		
		/// <summary>
		/// Three source effects (Start, Shake, Swipe) are staged at their own start times, then
		/// every target is hit and damaged at HitStartTime.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( CorvusTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var fromCharater = msg.From.Character;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing["EffectStartTime"], () => {
		        PlayPrefab( msg.From, prefab["Start"] );
		    } );
		    DelayedCall( timing["ShakeStartTime"], () => {
		        PlayPrefab( msg.From, prefab["Shake"] );
		    } );
		    DelayedCall( timing["SwipeStartTime"], () => {
		        PlayPrefab( msg.From, prefab["Swipe"] );
		    } );
		    DelayedCall( timing["HitStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot, prefab["Hit"] );
		            PlayDamaged( slot.Character, msg.Trigger.HitData );
		        }
		    } );
		}
		
		/// <summary>
		/// The muzzle position is computed once, when the message arrives, and both the start
		/// effect and every shot use it.
		/// </summary>
		[Melvezo.Handler]
		void OnHadle( LeiKungTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    var startPos = GetPivotPositionAt( msg.From.Character, prefab["Pivot"] );
		    DelayedCall( timing["EffectStartTime"], () => {
		        var obj = PlayPrefab( msg.From, prefab["Start"] );
		        obj.transform.position = startPos;
		    } );
		    DelayedCall( timing["FireStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            // Slots without a character get no shot, because the shot needs the
		            // character's centre.
		            if( slot.Character == null ){
		                continue;
		            }
		            var targetPos = slot.Character.CharacterCenterTransform.position;
		            var obj = PlayPrefab( msg.From, prefab["Shoot"] );
		            obj.transform.position = startPos;
		            var posDiff = targetPos - startPos;
		            // The shot's Y scale is stretched in proportion to the distance, measured in
		            // slot heights. With a target 3 units away and a slot height of 1.5, scale is
		            // 2, so the shot's original Y scale doubles.
		            var scale = posDiff.magnitude / Slot.GetSize().y;
		            var originalScale = obj.transform.localScale;
		            obj.transform.localScale = originalScale.OverrideY( originalScale.y * scale );
		            // LookAt turns the shot toward the target, and then its local X euler angle is
		            // forced to 90 degrees, replacing the pitch LookAt chose.
		            obj.transform.LookAt( targetPos );
		            obj.transform.localEulerAngles = obj.transform.localEulerAngles.OverrideX( 90f );
		        }
		    } );
		}
		
		/// <summary>
		/// At EffectStartTime the Start prefab plays and has the source character applied to its
		/// "billboard" texture target, and Start2 plays alongside it.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( BlackDwarfTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing["EffectStartTime"], () => {
		        var obj = PlayPrefab( msg.From, prefab["Start"] );
		        MainTextureTargetContainer.Apply( obj, msg.From.Character, "billboard" );
		        PlayPrefab( msg.From, prefab["Start2"] );
		    } );
		}
		
		/// <summary>
		/// Uses the same pivot and stretched-shot scheme as the Lei Kung handler, and then adds
		/// debuff effects. Debuff and Debuff2 play at DebuffStartTime, and CommonDebuff plays on
		/// every target's character at Trigger.Duration.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( BlackMambaTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    var character = msg.From.Character;
		    var pivotPos = GetPivotPositionAt( character, prefab["Pivot"] );
		    DelayedCall( timing["EffectStartTime"], () => {
		        var obj = PlayPrefab( msg.From, prefab["Start"] );
		        obj.transform.position = pivotPos;
		    } );
		    DelayedCall( timing["ShootStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            if( slot.Character == null ){
		                continue;
		            }
		            var targetPos = slot.Character.CharacterCenterTransform.position;
		            var obj = PlayPrefab( msg.From, prefab["Shoot"] );
		            obj.transform.position = pivotPos;
		            var posDiff = targetPos - pivotPos;
		            var scale = posDiff.magnitude / Slot.GetSize().y;
		            var originalScale = obj.transform.localScale;
		            obj.transform.localScale = originalScale.OverrideY( originalScale.y * scale );
		            obj.transform.LookAt( targetPos );
		            obj.transform.localEulerAngles = obj.transform.localEulerAngles.OverrideX( 90f );
		        }
		    } );
		    DelayedCall( timing["DebuffStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot.Character, prefab["Debuff"] );
		            PlayPrefab( slot.Character, prefab["Debuff2"] );
		        }
		    } );
		    DelayedCall( msg.Trigger.Duration, () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot.Character, prefab["CommonDebuff"] );
		        }
		    } );
		}
		
		/// <summary>
		/// One Fire effect plays on the source, and in the same step every target takes a damage
		/// reaction with the trigger's HitData.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( ShouLaoTriggerMessage msg )
		{
		    var prefab = msg.Trigger.TriggerPrefab;
		    var hitData = msg.Trigger.HitData;
		    var timing = msg.Trigger.TriggerTiming;
		    DelayedCall( timing["EffectStartTime"], () => {
		        PlayPrefab( msg.From, prefab["Start"] );
		    } );
		    DelayedCall( timing["FireStartTime"], () => {
		        PlayPrefab( msg.From, prefab["Fire"] );
		        foreach( var slot in msg.Targets ){
		            PlayDamaged( slot.Character, hitData );
		        }
		    } );
		}
		
		/// <summary>
		/// Every prefab entry whose key contains "Hit" (an ordinal, case-sensitive match) plays on
		/// every target. Keys such as "Hit" and "HitSound" both play, in the dictionary's
		/// enumeration order.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( ThunderBallTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing["HitStartTime"], () => {
		        foreach( var slot in msg.Targets ){
		            foreach( var key in prefab.Keys ){
		                if( key.Contains( "Hit" ) ){
		                    PlayPrefab( slot, prefab[key] );
		                }
		            }
		        }
		    } );
		}
		
		/// <summary>
		/// The attacker fades out with a shader slide, reappears next to the first target, and then
		/// both fade out. Only Targets[0] is used, so the message needs at least one target whose
		/// slot has a character.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( BlackoutTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    var character = msg.From.Character;
		    var myImage = character.FigureImageTransform.GetComponent< Image >();
		    var target = msg.Targets[ 0 ];
		    var targetCharacter = target.Character;
		    var targetImage = targetCharacter.FigureImageTransform.GetComponent< Image >();
		    var material = BundleResources.Load< Material >( "Materials/Ch_slot_Invert" );
		    // Tweens the material's _Slide value with ToFloat: from -0.1 to 1.1 when appearing,
		    // and from 1.1 to -0.1 when disappearing. Both ends go past the 0 to 1 range.
		    Func< bool, Image, float, Tween > createMaterialControlTween = delegate( bool isAppear, Image image, float duration ){
		        var p = isAppear ? -0.1f : 1.1f;
		        var q = isAppear ? 1.1f : -0.1f;
		        var tween = p.ToFloat( q, duration, t => {
		            image.material.SetFloat("_Slide", t);
		        } );
		        return tween;
		    };
		    // Moves a spawned particle under Root at unit scale, so it stays where it is instead
		    // of following the character.
		    Action< GameObject > setToRootPosition = delegate( GameObject obj ){
		        obj.transform.localScale = Vector3.one;
		        obj.transform.SetParent( Root );
		    };
		    
		    DelayedCall( timing["EffectStartTime"], () => {
		        // Two copies of the Start prefab are placed at the character's left and right
		        // pivots, each scaled by its own timing entry.
		        var leftPos = GetPivotPositionAt( character, prefab["LeftPivot"] );
		        var rightPos = GetPivotPositionAt( character, prefab["RightPivot"] );
		        
		        var leftObj = PlayPrefab( character, prefab["Start"] );
		        leftObj.transform.position = leftPos;
		        leftObj.transform.localScale = Vector3.one * timing["LeftSize"];
		        
		        var rightObj = PlayPrefab( character, prefab["Start"] );
		        rightObj.transform.position = rightPos;
		        rightObj.transform.localScale = Vector3.one * timing["RightSize"];
		    } );
		    
		    DelayedCall( timing["FirstDisappearStartTime"], () => {
		        setToRootPosition( PlayPrefab( character, prefab["Particle"] ) );
		        
		        // A new copy of the invert material is given to the image, so the _Slide tween
		        // changes only this image and not the loaded asset.
		        myImage.material = new Material( material );
		        createMaterialControlTween( false, myImage, timing["FirstDisappearDuration"] );
		    } );
		    
		    DelayedCall( timing["AppearBehindStartTime"], () => {
		        // Subtracting (0, 0, -0.2) places the attacker at the target's position with z
		        // raised by 0.2.
		        character.transform.position = targetCharacter.transform.position - new Vector3( 0f, 0f, -0.2f );
		        
		        // The reappear tween works on the material copy assigned at the first
		        // disappearance.
		        createMaterialControlTween( true, myImage, timing["AppearBehindDuration"] );
		        
		        PlayPrefab( target, prefab["OpponentStart"] );
		    } );
		    
		    DelayedCall( timing["SecondDisappearStartTime"], () => {
		        setToRootPosition( PlayPrefab( target, prefab["Particle"] ) );
		        
		        // Both figures get new material copies before the final fade-out.
		        myImage.material = new Material( material );
		        targetImage.material = new Material( material );
		        createMaterialControlTween( false, myImage, timing["SecondDisappearDuration"] );
		        createMaterialControlTween( false, targetImage, timing["SecondDisappearDuration"] );
		        // 2ndStart is spawned on the target but positioned at the attacker's 2ndPivot.
		        var pos = GetPivotPositionAt( character, prefab["2ndPivot"] );
		        var obj = PlayPrefab( target, prefab["2ndStart"] );
		        obj.transform.position = pos;
		    } );       
		}
		
		/// <summary>
		/// At ScanStartTime, Scan1 plays with the source character applied to its "billboard"
		/// texture target, and Scan2 plays alongside it.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( ProximaTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing["ScanStartTime"], () => {
		        var obj = PlayPrefab( msg.From, prefab["Scan1"] );
		        MainTextureTargetContainer.Apply( obj, msg.From.Character, "billboard" );
		        PlayPrefab( msg.From, prefab["Scan2"] );
		    } );
		}
		
		/// <summary>
		/// Fills a cut-in's Background, Character and optional Character_add images from the named
		/// card's assets. The character sprites are sized to OLD_CARDIMAGE_HEIGHT and moved to the
		/// FacePivot position minus the card's face offset scaled by OLDTOCARD_RATIO. For example,
		/// a pivot at (0, 0), a face position of (10, 20) and a ratio of 2 give (-20, -40).
		/// </summary>
		void InitializeCutIn( GameObject obj, string cardName )
		{
		    var backgroundImage = obj.FindChildByName< Image >( "Background" );
		    var characterImage = obj.FindChildByName< Image >( "Character" );
		    var characterAddImage = obj.FindChildByName< Image >( "Character_add" );
		    var faceRect = obj.FindChildByName( "FacePivot" ).GetComponent< RectTransform >();
		    var facePos = faceRect.anchoredPosition;
		    
		    var facePosDiff = CardDataRepository.FindCardViewFaceData( cardName ).FacePosition.ToVector2()
		        * MagicNumbers.OLDTOCARD_RATIO;
		    
		    backgroundImage.sprite = AssetBundleManager.LoadCardAsset< Sprite >( cardName, "bg" );
		    backgroundImage.SetNativeSize();
		    backgroundImage.transform.localScale = Vector3.one;
		    
		    var sprite = AssetBundleManager.LoadCardAsset< Sprite >( cardName, "character" );
		    if( characterAddImage != null ){
		        characterAddImage.sprite = sprite;
		        characterAddImage.ResizeImageWithHeight( MagicNumbers.OLD_CARDIMAGE_HEIGHT );
		        characterAddImage.transform.localScale = Vector3.one;
		        characterAddImage.GetComponent< RectTransform >().anchoredPosition =
		            facePos - facePosDiff;
		    }
		    characterImage.sprite = sprite;
		    characterImage.ResizeImageWithHeight( MagicNumbers.OLD_CARDIMAGE_HEIGHT );
		    characterImage.transform.localScale = Vector3.one;
		    characterImage.GetComponent< RectTransform >().anchoredPosition =
		        facePos - facePosDiff;
		}
		
		/// <summary>
		/// Plays a cut-in, a red variant for the opponent, filled with a fixed card. The director
		/// runs to 90% of its length, pauses, and resumes at Trigger.Duration. For example, a 2
		/// second director pauses at 1.8, and a Duration of 3 resumes it 1.2 later. A speech bubble
		/// is shown from SpeechStartTime for SpeechDuration.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( OutsideTheBoxTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var sbPrefab = BundleResources.Load< SpeechBubble >( "Prefabs/CutScene/SpeechBubble" );

            float bubbleShowTime = timing[ "SpeechStartTime" ];
            float bubbleShowDuration = timing[ "SpeechDuration" ];
		    
		    // The bubble is created hidden and unparented, and it is attached to the cut-in only
		    // when its sequence step runs.
		    var speechBubble = UnityEngine.Object.Instantiate( sbPrefab );
			speechBubble.SetActive( false );
		    
		    var prefabName = "Prefabs/CutScene/AllOutAttack/Fx_AllOutLeftCutIn";
		    if( msg.IsOpponent ){
		        prefabName += "_Red";
		    }
		    
		    var helper = DirectorTool.PlayOnce( prefabName, FrontLayerCanvas.transform );
		    InitializeCutIn( helper.gameObject, "GwenpoolGwenPoole" );
		    
		    var directorPauseSequence = DOTween.Sequence();
		    var pauseWaitDuration = helper.Duration * 0.9f;
		    directorPauseSequence.AppendIntervalFix( pauseWaitDuration );
		    directorPauseSequence.AppendCallbackFix( () => {
		        helper.Pause();
		    } );
		    directorPauseSequence.AppendIntervalFix( msg.Trigger.Duration - pauseWaitDuration );
		    directorPauseSequence.AppendCallbackFix( () => {
		        helper.Play();
		    } );
		    
		    var speechBubbleSequence = DOTween.Sequence();
		    speechBubbleSequence.AppendIntervalFix( bubbleShowTime );
		    speechBubbleSequence.AppendCallbackFix( () => {
		        speechBubble.SetActive( true );
		        
		        // The bubble is parented to the cut-in with the offsets from timing and a reset
		        // scale and rotation, so it follows the cut-in's transform.
		        speechBubble.transform.SetParent( helper.transform );
		        speechBubble.transform.localPosition = new Vector3( timing[ "SpeechOffsetX" ], timing[ "SpeechOffsetY" ] );
		        speechBubble.transform.localScale = Vector3.one;
				speechBubble.transform.localEulerAngles = Vector3.zero;
				// A Canvas with overridden sorting order 100 lets the bubble draw above canvases
				// with a lower order.
				var speechBubbleCanvas = speechBubble.GetOrAddComponent< Canvas >();
				speechBubbleCanvas.overrideSorting = true;
				speechBubbleCanvas.sortingOrder = 100;
				
				speechBubble.Initialize( SpeechBubbleType.Talk, string.Empty, msg.MsgText, helper.gameObject, 0.02f );
		        speechBubble.PlayAppearance( true );
		    } );
		    speechBubbleSequence.AppendIntervalFix( bubbleShowDuration );
		    speechBubbleSequence.AppendCallbackFix( () => {
		        speechBubble.PlayDisappearance( true );
		    } );
		}
		
		/// <summary>
		/// Plays the Start effect on the card object and applies ProcessColorVariation to it. At
		/// RotateDownStartTime the card turns to Y 180 and moves by MoveYDistance relative to where
		/// it is, and both tweens are kept in Holder.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( OutsideTheBoxTriggerCardMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var easing = msg.Trigger.TriggerEasing;
		    var effect = msg.Trigger.TriggerPrefab[ "Start" ];
		    var cardObject = msg.CardObject;
		    var obj = EffectTool.PlayOnce( effect.Prefab, cardObject.transform, true );
		    ProcessColorVariation( obj, effect );
		    
		    DelayedCall( timing[ "RotateDownStartTime" ], () => {
		        var rotateTweener = cardObject.transform.DOLocalRotate( new Vector3( 0f, 180f, 0f ), timing[ "RotateDuration" ] );
		        Holder.Add( rotateTweener );
		        var moveTweener = cardObject.transform.DOLocalMoveY( timing[ "MoveYDistance" ], timing[ "MoveYDuration" ] )
		            .SetRelative()
		            .SetEase( easing[ "MoveYEasing" ] );
		        Holder.Add( moveTweener );
		    } );
		}
		
		[Melvezo.Handler]
		void OnHandle( UltronStyleDistributedProcessingTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    // Shuffle reorders msg.Targets itself, so the later loop and anything else reading the
		    // list see the shuffled order.
		    msg.Targets.Shuffle();
		    DelayedCall( timing[ "BeamStartTime" ], () => {
		        var posList = new List< Vector3 >();
		        // Every target gets a Beam from the attackers' BeamPivot, but only targets with a
		        // character get impact effects.
		        foreach( var target in msg.Targets ){
		            var startPos = GetPivotPositionAt( msg.Attackers, prefab[ "BeamPivot" ] );
		            var obj = PlayPrefab( msg.Attackers, prefab[ "Beam" ] );
		            posList.Add( startPos );
		            
		            if( target.Character == null ){
		                continue;
		            }
		            var disappearTimeRatio = timing[ "BeamDisappearTimeRatio" ];
		            var targetPos = target.Character.CharacterCenterTransform.position;
		            // The impact time comes from distance divided by BeamSpeed, scaled by
		            // BeamDisappearTimeRatio. At a distance of 6, a speed of 12 and a ratio of
		            // 0.8, Effect plays 0.4 s after BeamStartTime and Debuff plays at 0.5 s.
		            var beamTime = ( targetPos - startPos ).magnitude / timing[ "BeamSpeed" ];
		            var delayTime = beamTime * disappearTimeRatio;
		            Action< string, float > action = delegate( string key, float delay ){
		                DelayedCall( delay, () => {
		                    var effectObj = PlayPrefab( target, prefab[ key ] );
		                    // Each impact effect is spawned on the target slot but moved to the
		                    // character centre captured before the delay.
		                    effectObj.transform.position = targetPos;
		                } );
		            };
		            action( "Effect", delayTime );
		            action( "Debuff", delayTime + 0.1f );
		        }
		    } );
		}
		
	    /// <summary>
	    /// The spacing in seconds between the staggered storm effects on consecutive targets.
	    /// </summary>
	    const float WarningInterval = 0.5f;
	    
		/// <summary>
		/// Storms are staggered across the targets, then a fade warning and a warning sound play,
		/// then thunder at ThunderStartTime. After that, the characters disappear and particles
		/// play. A handler is also registered for the next RecruitCharacterMessage, which moves the
		/// disappeared characters into the cemetery lists.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( ThunderGodsDescentTriggerMessage msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    var material = BundleResources.Load< Material >( "Materials/Ch_slot" );
		    
		    DelayedCall( timing[ "StormStartTime" ], () => {
		        // The first storm starts one interval after StormStartTime, and each later target
		        // adds another interval. With three targets, storms play at 0.5, 1.0 and 1.5 s.
		        var inteval = WarningInterval;
		        foreach( var slot in msg.Targets ){
		            DelayedCall( inteval, () => {
		                PlayPrefab( slot, prefab[ "Storm" ] );
		                PlayPrefab( slot, prefab[ "StormSound" ] );
		            } );
		            inteval += WarningInterval;
		        }
		        
		        // For three targets, lastCallTime is 0.5 × 2 = 1.0 s after StormStartTime.
		        var lastCallTime = WarningInterval * ( msg.Targets.Count - 1 );
		        
		        var warningDuration = timing[ "FadeDuration" ];
		        // The fade delay is capped so that the fade is timed to end by ThunderStartTime.
		        // For example, with FadeDelay 2, ThunderStartTime 3, lastCallTime 1 and
		        // FadeDuration 0.5, the delay is min(2, 1.5) = 1.5, so the fade starts 2.5 s after
		        // StormStartTime.
		        var warningDelay = Mathf.Min( timing[ "FadeDelay" ], timing[ "ThunderStartTime" ] - lastCallTime - warningDuration );
		        DelayedCall( lastCallTime + warningDelay, () => {
		            foreach( var slot in msg.Targets ){
		                PlayPrefab( slot, prefab[ "Fade" ] );
		                // Each slot gets its own copy of the slot material, and _Alpha tweens from
		                // 0.6 to 1 over FadeDuration.
		                slot.Renderer.material = new Material( material );
		                slot.Renderer.material.SetFloat( "_Alpha", 0.6f );
		                slot.Renderer.material.DOFloat( 1f, "_Alpha", warningDuration );
		            }
		        } );
		        
		        // Capped the same way as the fade, but without subtracting a duration, because the
		        // sound has none.
		        var warningSoundDelay = Mathf.Min( timing[ "WarningSoundDelay" ], timing[ "ThunderStartTime" ] - lastCallTime );
		        DelayedCall( lastCallTime + warningSoundDelay, () => {
		            ZenviRen.Sound.SoundModule.PlaySoundGroup( "STS_Wrn_Land" );
		        } );
		    } );
		    DelayedCall( timing[ "ThunderStartTime" ], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot, prefab[ "Thunder" ] );
		            // The thunder replaces the slot material again, and _Alpha tweens from 0.5 to
		            // 1 over ThunderDuration.
		            slot.Renderer.material = new Material( material );
		            slot.Renderer?.material.SetFloat( "_Alpha", 0.5f );
		            slot.Renderer?.material.DOFloat( 1f, "_Alpha", timing[ "ThunderDuration" ] );
		            PlayPrefab( slot, prefab[ "ThunderSound" ] );
		        }
		    } );
		    DelayedCall( timing[ "DisappearStartTime" ], () => {
		        foreach( var slot in msg.Targets ){
		            if( slot.Character == null ){
		                continue;
		            }
		            PlayPrefab( slot.Character, prefab[ "DisappearAttackHit" ] );
		            // Empty slots are skipped. Each character's figure image _Slide tweens to 0
		            // over DisappearDuration.
		            slot.Character.FigureImageTransform.GetComponent< Image >()?.material.DOFloat( 0f, "_Slide", timing[ "DisappearDuration" ] );
		        }
		    } );
		    DelayedCall( timing[ "ParticleStartTime" ], () => {
		        foreach( var slot in msg.Targets ){
		            PlayPrefab( slot, prefab[ "Particle" ] );
		        }
		    } );
		    
		    // The filter accepts any RecruitCharacterMessage. Every disappeared character is added
		    // to its player's cemetery list, and the standby count on this message's player's
		    // status board is refreshed.
		    DynamicHandler.SetOneTimeHandler< RecruitCharacterMessage >( rMsg => true, rMsg => {
		        foreach( var pair in msg.DisappearedCharacters ){
		            var player = pair.Key;
		            var character = pair.Value;
		            CemeteryCharacters[ player ].Add( character );
		        }
		        PlayerStatusBoards[ msg.PlayerNo ].ShowStandbyCount();
		    } );
		}
		
		/// <summary>
		/// Plays the Slot prefab on each target and keeps the PlayableDirectorHelper of each one
		/// that has it. At SlotEffectEndTime each kept helper hides its timeline object and plays.
		/// The Smoke effects are scheduled separately.
		/// </summary>
		[Melvezo.Handler]
		void OnHandle( MentalSubjugationChangeAttackHpTriggerMsg msg )
		{
		    var timing = msg.Trigger.TriggerTiming;
		    var prefab = msg.Trigger.TriggerPrefab;
		    DelayedCall( timing[ "SlotEffectStartTime" ], () => {
		        var helpers = new List< PlayableDirectorHelper >();
		        foreach( var slot in msg.Targets ){
		            var obj = PlayPrefab( slot, prefab[ "Slot" ] );
		            helpers.AddIfNotNull( obj.GetComponent< PlayableDirectorHelper >() );
		        }
		        // This delay is measured from SlotEffectStartTime, so the difference lands at the
		        // absolute SlotEffectEndTime. For example, with a start of 0.3 and an end of 1.5,
		        // the delay is 1.2.
		        DelayedCall( timing[ "SlotEffectEndTime" ] - timing[ "SlotEffectStartTime" ], () => {
		            foreach( var helper in helpers ){
		                helper.SetActiveTimelineObject( false );
		                helper.Play();
		            }
		        } );
		    } );
		    DelayedCall( timing[ "SmokeStartTime" ], () => {
		        foreach( var target in msg.Targets ){
		            PlayPrefab( target, prefab[ "Smoke" ] );
		        }
		    } );
		}
	}
}
