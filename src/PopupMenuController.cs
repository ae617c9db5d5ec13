/*
 * Holds one scene-wide instance that exposes each popup controller as a serialized field, so other
 * code reaches a popup through PopupMenuController.staticScript and then the field. It also tracks
 * which MzPopupController instances are open. AddShowPopup records a popup once, ClosePopup
 * forgets it, and DisableAllPopup closes every recorded popup and empties the list. The static
 * reference is assigned in Awake, so callers must not use it before this component has awoken.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMenuController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to whichever instance woke most recently; if a scene holds more than one
    /// instance, the last one to wake replaces the others.
    /// </summary>
    public static PopupMenuController staticScript;

    public PopupCharacterSlotInfoController PopupCharacterSlotInfo;
    public PopupSelectItemController PopupSelectItem;
    public PopupItemFilterController PopupItemFilter;
    public PopupSkillUpgradeController PopupSkillUpgrade;
    public PopupUpgradeItemController PopupItemUpgrade;
    public PopupDetailMessage PopupDetailMessage;
    public PopupCharacterDetailController PopupCharacterDetail;
    public PopupSellGroupItemController PopupSellGroupItem;
    public DailyCheckInMenuController PopupDailyCheckIn;
    public PopupRewardController PopupReward;
    public PopupRankingController PopupRanking;
    public PopupQuickButtonController PopupQuick;
    public PopupCompareItemController PopupCompare;
    public PopupTopDamageController PopupTopDamage;
    public PopupRecruitmentController PopupRecruitment;
    public PopupUpgradeFollowerController PopupUpgradeFollower;
    public PopupSkillFollowerController PopupSkillFollower;
    public PopupPrivateSettingController PopupPrivateSetting;
    public PopupBossFightingController PopupBossFighting;
    public PopupUsingItemController PopupUsingItem;
    public PopupListRewardController PopupListReward;
    public PopupPlayerInfoController PopupPlayerInfo;
    public PopupVipController PopupVip;
    public PopupBattleStatisticController PopupBattleStatistic;
    public PopupChangePlayerNameController PopupChangePlayerName;
    public PopupChangePlayerTitleController PopupChangePlayerTitle;
    public PopupTongKimResultController PopupTongKim;
    public PopupOtherPlayerInfoController PopupOtherPlayerInfo;
    public PopupHelperController PopupHelper;
    public PopupPvpHistoryController PopupPvpHistory;
    public PopupItemInfoController PopupItemInfo;
    public PopupPvpController PopupPvp;
    public PopupBuySilverManager PopupBuySilver;
    public PopupInputString PopInputString;
    public PopupDailyQuestItem PopupDailyQuestItem;
    public PopupNotificationCompleteController PopupNotificationComplete;
    public Popup5OnionsManager Popup5Onions;
    public PopupBrandController PopupBrand;
    public PopupEquipmentInfoController PopupEquipmentInfo;

    public PopupTongKimInfoBattle PopupTkInfoBattle;
    public PopupChooseFriendController PopupChooseFriend;
    public VanTieuHistoryController PopupVanTieuHistory;

    public PopupTradeItemReward PopupTradeItem;

    public PopupUpgradeMaterialController PopupUpgradeMaterial;

    public PopupFilterItem PopupFilterItemTrade;

    public PopupPaymentCardAppotaController PopupPaymentCardAppota;
    public TKCPopupController PopupTangKinhCac;
    public PopupBossSatThuController PopupBossSatThu;
    public PopupClanWarFightingController PopupClanWarFighting;
    public PopupClanWarResultController PopupClanWarResult;
    public PopupSingleRankingController PopupSingleRanking;
    public PopupChangeClassController PopupChangeClass;
    public PopupUpgradeMatTich120Controller PopupUpgradeMatTich120;

    public PopupLoanDauRankReward popupLoanDauRankReward;
    public PopupLoanDauFightingController PopupLoanDauFighting;
    public PopupUpgradeFollowerRedController PopupUpgradeFollowerRed;
    public PopupUpgradeThanNongDonController PopupUpgradeTND;
    public PopupPrivateMessageController PopupPrivateMessage;
    public PopupNewPMController PopupNewPM;

    public SukienTopRank FormSukienTopRank;
    public DebugBattleDetail DebugInfoCharacter;
    /// <summary>
    /// Popups in the order they were first added; the check in AddShowPopup keeps each popup in the
    /// list at most once.
    /// </summary>
    List<MzPopupController> ListShowedPopup = new List<MzPopupController>();

    public void AddShowPopup(MzPopupController popup)
    {
        // Compares by reference, so a popup that is shown twice is stored once and a single
        // ClosePopup(popup) call removes it completely.
        if (!ListShowedPopup.Exists(x => x == popup))
            ListShowedPopup.Add(popup);
    }

    public void ClosePopup(MzPopupController popup)
    {
        // Removing a popup that is not in the list leaves the list unchanged, because List.Remove
        // only returns false.
        ListShowedPopup.Remove(popup);
    }

    public void DisableAllPopup()
    {
        // Walks from the end so that if a popup's ClosePopup removes itself through
        // ClosePopup(popup), the indices still to be visited stay valid.
        for (int i = ListShowedPopup.Count - 1; i >= 0; i--)
        {
            ListShowedPopup[i].ClosePopup();
        }
        // Clear runs after the loop, so the list ends empty even for popups whose ClosePopup does
        // not remove themselves.
        ListShowedPopup.Clear();
    }

    void Awake()
    {
        // Unity runs Awake before any Start, so other components can safely read staticScript from
        // their own Start.
        staticScript = this;
    }

    
}
