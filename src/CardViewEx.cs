/*
 * Extension methods for CardView. One hides info elements found by child path; the others run
 * automatic front/back flipping through one coroutine per view, kept in a static dictionary.
 * EnableAutoFlip cancels any existing chore for the view before starting a new one. The coroutine
 * removes its own entry once the view is destroyed or the camera is gone.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

public static class CardViewEx
{
    public static void SetVisibleCardInfo(this CardView cardView, bool enable)
    {
        // Only layout views are expected to have the Groups/... child hierarchy; any other view
        // logs a warning and nothing changes.
        if (!(cardView is CardViewLayout))
        {
            Debug.LogWarning("SetVisibleCardInfo Not supported. This CardView is not a CardViewLayout.");
            return;
        }

        Transform rootTrans = cardView.transform;

        Transform rarityBorder = rootTrans.FindChildByPath("Groups/BackGroup/RarityBorder_Character");
        rarityBorder.SetActive(enable);

        Transform infoGroup = rootTrans.FindChildByPath("Groups/InfoGroup");
        infoGroup.SetActive(enable);
    }

    static Dictionary<CardView, Chore> cardViewFlipChores = new Dictionary<CardView, Chore>();

    public static void EnableAutoFlip(this CardView cardView, Camera targetCamera = null)
    {
        if (!cardView)
        {
            return;
        }

        DisableAutoFlip(cardView);

        // Falls back to the root canvas camera. If there is none, targetCamera stays null and the
        // chore's loop exits at once.
        if (targetCamera == null)
        {
            var canvas = cardView.transform.GetComponentInParent<Canvas>();
            if (canvas)
            {
                targetCamera = canvas.rootCanvas.worldCamera;
            }
        }

        // Dictionary.Add throws on a duplicate key; the DisableAutoFlip call above clears any
        // earlier entry for this view first.
        cardViewFlipChores.Add(cardView, Chore.Execute(CardViewAutoFlipChore(cardView, targetCamera)));
    }

    public static void DisableAutoFlip(this CardView cardView)
    {
        if (cardViewFlipChores.ContainsKey(cardView))
        {
            cardViewFlipChores[cardView].Cancel();
            cardViewFlipChores.Remove(cardView);
        }
    }

    static System.Collections.IEnumerator CardViewAutoFlipChore(CardView cardView, Camera targetCamera)
    {
        var rectTransform = (RectTransform)cardView.transform;
        var corners = new Vector3[4];
        var image = cardView as CardViewImage;
        // Uses the same face-normal test as the detail layout: a positive dot product with the
        // camera's forward vector shows the back. Image views also hide their ability tag while
        // the back is showing.
        while (!cardView.IsDestroyed() && targetCamera)
        {
            rectTransform.GetWorldCorners(corners);
            var v1 = corners[1] - corners[0];
            var v2 = corners[2] - corners[0];
            var cross = Vector3.Cross(v1, v2);

            if (Vector3.Dot(targetCamera.transform.forward, cross) > 0)
            {
                if (cardView.IsBackSide == false)
                {
                    cardView.IsBackSide = true;
                }
            }
            else
            {
                if (cardView.IsBackSide == true)
                {
                    cardView.IsBackSide = false;
                }
            }

            if (image != null)
            {
                image.SetEnableAbilityTag(!cardView.IsBackSide);
            }

            yield return WaitFor.Update();
        }

        // Drops the entry once the view is destroyed or the camera is lost, so a later
        // EnableAutoFlip can add a fresh one.
        cardViewFlipChores.Remove(cardView);
    }
}
