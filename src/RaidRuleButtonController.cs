/*
 * Shows and hides a rule panel by fading it, with a flag that tells the fade-finish callback
 * whether to leave the panel visible. Start checks that all four references are set and removes
 * this component if any is missing. Otherwise it starts the panel fully transparent.
 */
using UnityEngine;

public class RaidRuleButtonController : MonoBehaviour {
    public GameObject RuleObj;
    public UILabel RuleDetail;
    public TweenAlpha AnimeAlpha;
    public UIPanel AnimePanel;

    private bool isopen;

    public void OpenRulePage() {
        // The flag is set before the fade starts, so OnAlphaFinish at the end of the forward fade
        // keeps the panel visible.
        isopen = true;
        if (RuleObj != null) {
            RuleObj.SetActive(true);
        }
        if (RuleDetail != null) {
            // The shown text is two localized entries joined with nothing between them.
            RuleDetail.text = Localization.Get("622") + Localization.Get("909");
        }
        if (AnimeAlpha != null) {
            AnimeAlpha.PlayForward();
        }
    }
    public void CloseRulePage() {
        isopen = false;
        if (AnimeAlpha != null) {
            AnimeAlpha.PlayReverse();
        }
    }

    /// <summary>
    /// Panel alpha is forced to 0 only after a closing fade; after an opening fade isopen is true
    /// and nothing changes.
    /// </summary>
    public void OnAlphaFinish() {
        if (!isopen && AnimePanel != null) {
            AnimePanel.alpha = 0;
        }
    }

    void Start() {
        if (checkPublicAvailability()) {
            return;
        }

        if (AnimePanel != null) {
            AnimePanel.alpha = 0;
        }
    }

    /// <summary>
    /// On the first missing reference, logs it, destroys this component and returns true, so Start
    /// skips its setup.
    /// </summary>
    private bool checkPublicAvailability() {
        if (RuleObj == null) {
            Debug.LogError("[RaidRuleButtonController.checkPublicAvailability] RuleObj is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }

        if (RuleDetail == null) {
            Debug.LogError("[RaidRuleButtonController.checkPublicAvailability] RuleDetail is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }

        if (AnimeAlpha == null) {
            Debug.LogError("[RaidRuleButtonController.checkPublicAvailability] AnimeAlpha is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }

        if (AnimePanel == null) {
            Debug.LogError("[RaidRuleButtonController.checkPublicAvailability] AnimePanel is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }

        return false;
    }
}
