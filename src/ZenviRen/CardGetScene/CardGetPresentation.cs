/*
 * Shows one card on the child card view while the child timeline plays, and dispatches at most one
 * completed or interrupted message. Awake hides the object, so Setup and then StartPresentation
 * must run for anything to show. When the timeline ends, EndPresentation reports completion and
 * destroys the object.
 */
using UnityEngine;
using Melvezo;
using IxmeZa;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.CardGetScene
{
    /// <summary>
    /// The scene of a card got: the card shown on the prefab's card view while its timeline plays.
    /// The timeline's end ends it; a destroy before that is an interruption.
    /// </summary>
    public class CardGetPresentation : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }

        private bool isSetup;
        private Camera cam;
        private PlayableDirectorHelper directorHelper;

        private void Awake()
        {
            cam = gameObject.GetComponentInChildren<Camera>();
            // Adds a helper to this object when no child has one, so StartPresentation always has
            // a director to play.
            directorHelper = gameObject.GetComponentInChildren<PlayableDirectorHelper>() ?? gameObject.AddComponent<PlayableDirectorHelper>();
            // Stays hidden until StartPresentation activates it.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // After a normal end IsPlaying is already false, so this sends nothing; a destroy
            // after Setup or mid-play reports an interruption.
            SafeEnd(false);
        }

        public void Setup(string cardName)
        {
            isSetup = true;

            var cardView = gameObject.GetComponentInChildren<CardView>();
            if (cardView != null)
            {
                cardView.Set(CardDataRepository.GetCardData(cardName));
            }
        }

        public void StartPresentation()
        {
            // Clears the setup flag so that, from here on, SafeEnd goes by IsPlaying alone.
            isSetup = false;
            IsPlaying = true;

            gameObject.SetActive(true);
            if (cam != null)
            {
                cam.gameObject.SetActive(true);
            }
            directorHelper.SetOnComplete(EndPresentation);
            directorHelper.Play();
        }

        private void EndPresentation()
        {
            SafeEnd(true);
            // The destroy runs OnDestroy, whose SafeEnd(false) finds IsPlaying false and stays
            // silent.
            Destroy(gameObject);
        }

        private void SafeEnd(bool success)
        {
            // Set up but never started: this branch sends the interruption and returns without
            // touching IsPlaying.
            if (isSetup && !success)
            {
                isSetup = false;
                new CardGetPresentationHelper.PresentationInterrupted().Dispatch();
                return;
            }

            // Clearing IsPlaying first means a second call sends nothing.
            if (IsPlaying)
            {
                IsPlaying = false;
                if (success)
                {
                    new CardGetPresentationHelper.PresentationCompleted().Dispatch();
                }
                else
                {
                    new CardGetPresentationHelper.PresentationInterrupted().Dispatch();
                }
            }
        }
    }
}
