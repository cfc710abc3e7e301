/*
 * Shows a "+N unit" gain indicator and its effects. PlaySingleTextGroupAppear fills a named child
 * group's Number and Unit texts and clones the group as a ghost that grows and fades. When the
 * ghost finishes, it waits IdleDuration, fades the real group out and deactivates this whole
 * indicator. ResetCanvasGroupAlpha restores the faded alphas before reuse. PlayTrailEffect moves a
 * pooled trail along a curved path between two points, and Awake has EffectPrefabPool prepare one
 * entry each for the glow and trail paths.
 */
using ZenviRen.CommonTools;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

public partial class UpgradeDifferenceIndicator : MonoBehaviour
{
    private void Awake()
    {
        PrepareEffects();
    }

    private void PrepareEffects()
    {
        EffectPrefabPool.PreparePool(GLOW_PATH, 1);
        EffectPrefabPool.PreparePool(TRAIL_PATH, 1);
    }

    public void ControlSingleTextGroup(string childName, bool isActive)
    {
        GameObject targetGroup = gameObject.FindChild(childName);
        targetGroup.SetActive(isActive);
    }

    public void PlaySingleTextGroupAppear(string childName, int value, string unitName, Color color, bool playGlow = false)
    {
        // find
        GameObject sourceGroup = gameObject.FindChild(childName);
        GameObject numberTextGo = sourceGroup.FindChild("Number");
        Text numberText = numberTextGo.GetComponent<Text>();
        // The value always gets a "+" prefix, so a value of 5 shows as "+5".
        numberText.CheckDefaultFont().text = "+" + value;
        numberText.color = color;

        GameObject unitTextGo = sourceGroup.FindChildByName("Unit");
        Text unitText = unitTextGo.GetComponent<Text>();
        unitText.CheckDefaultFont().text = unitName;
        unitText.color = color;

        // move to enlargement layer
        var enlargedGo = Instantiate(sourceGroup, this.transform);
        var canvasGro = enlargedGo.GetComponent<CanvasGroup>();
        // The clone's CanvasGroup fades to 0.1 while its Number scales to 1.4x over the same
        // EnlargedDuration, so the copy reads as a fading enlargement laid over the source.
        canvasGro.DOFade(0.1f, EnlargedDuration);
        var enlargedNumber = enlargedGo.FindChild("Number");

        CanvasGroup targetCanvasGroup = sourceGroup.GetComponent<CanvasGroup>();
        GameObject glowEffect = null;
        if (playGlow)
        {
            glowEffect = PlayGlowEffect(sourceGroup);
        }

        // Timing runs in sequence: EnlargedDuration for the ghost, then IdleDuration, then
        // MainFadeDuration for the source group's fade, before the indicator is hidden.
        enlargedNumber.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), EnlargedDuration).OnComplete(() =>
        {
            Destroy(enlargedGo);
            Sequence seq = DOTween.Sequence();
            seq.AppendIntervalFix(IdleDuration);
            seq.AppendCallbackFix(() =>
            {
                targetCanvasGroup.DOFade(0, MainFadeDuration).OnComplete(() =>
                {
                    // This deactivates the indicator's own GameObject, not just the group, and
                    // leaves the group's alpha at 0. Reuse therefore needs reactivation plus
                    // ResetCanvasGroupAlpha.
                    gameObject.SetActive(false);
                    if (glowEffect != null)
                    {
                        EffectTool.Destroy(glowEffect);
                    }
                });
            });
        });
    }

    public void ResetCanvasGroupAlpha()
    {
        // GetComponentsInChildren without includeInactive skips inactive children, so groups under
        // inactive objects keep whatever alpha they had.
        var canvasGroups = gameObject.GetComponentsInChildren<CanvasGroup>();
        foreach (var canvasGroup in canvasGroups)
        {
            canvasGroup.alpha = 1;
        }
    }

    public void PlayTrailEffect(Transform parent, Vector3 startPos, Vector3 endPos, System.Action onComplete = null)
    {
        GameObject trailGo = EffectPrefabPool.Spawn(TRAIL_PATH, parent);
        trailGo.transform.position = startPos;
        Vector2 startPosVec2 = startPos;
        Vector2 endPosVec2 = endPos;
        float zValue = startPos.z;

        const float minimumOrthogonalLength = 100;
        const float maximumOrthogonalLength = 300;

        Vector2 toVector = endPosVec2 - startPosVec2;

        Vector2 orthogonalVector = toVector.Rotate(90f).normalized;
        // The sideways offset length is 100 × clamp(distance / 300, 0.6, 1). A distance of 150
        // gives 0.5, clamped to 0.6, so the length is 60. A distance of 600 gives 1, so the length
        // is 100.
        orthogonalVector *= minimumOrthogonalLength * Mathf.Clamp(Vector2.Distance(endPosVec2, startPosVec2) / maximumOrthogonalLength, 0.6f, 1);

        float size = 1f;
        Tweener tweener = DOTweenEx.ToFloat(0f, 1f, 0.5f, t =>
        {
            // t(1 − t) is 0 at both ends and peaks at 0.25 when t is 0.5. The trail therefore
            // starts and ends exactly on the given points and bows out at most a quarter of
            // orthogonalVector, about 25 units when its length is 100. z stays at the start's z.
            Vector2 pos = startPosVec2 + toVector * t + t * (1 - t) * orthogonalVector * size;
            trailGo.transform.position = new Vector3(pos.x, pos.y, zValue);
        });

        tweener.OnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }

            // The callback runs on arrival, but the trail object lingers one more second before
            // removal.
            DOVirtualEx.DelayedCallFix(1f, () =>
            {
                if (trailGo != null)
                {
                    Destroy(trailGo);
                }
            });
        });
    }

    public GameObject GetChild(string childName)
    {
        var child = gameObject.FindChild(childName);
        return child;
    }

    private GameObject PlayGlowEffect(GameObject target)
    {
        // The glow is placed under this object's parent as the last sibling, so in UI ordering it
        // draws after the other siblings, positioned on the target group.
        GameObject go = EffectTool.PlayOnce(GLOW_PATH, this.gameObject.transform.parent);
        go.transform.SetAsLastSibling();
        RectTransform rectTransform = go.GetComponent<RectTransform>();
        rectTransform.position = target.transform.position;
        return go;
    }
}
