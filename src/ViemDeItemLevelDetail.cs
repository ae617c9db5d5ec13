/*
 * A scroll-list row that shows one tower level's boss icon, name, lock state and arrow, by
 * comparing the row's index with ViemDeMenuController.StaticScript.levelSuccess.
 */
using UnityEngine;

public class ViemDeItemLevelDetail : InfiniteObject {
    public GameObject IconHero;
    public GameObject IconLock;
    public GameObject LblName;
    public GameObject Arrow;

    public PartyTowerData _data;


    public override void LoadItemInScroll(object obj) {
        base.LoadItemInScroll(obj);
        // Objects of other types reach only the base loader and leave the row unchanged.
        if (obj is PartyTowerData)
            LoadLevelDetail((PartyTowerData)obj);
    }

    public void LoadLevelDetail(PartyTowerData data) {
        _data = data;
        ReloadData();
    }

    public void ReloadData() {
        CharacterScript character = GameManager.gameData.GetMobById(_data.boss_id);

        // A row stays open up to one index above levelSuccess. With levelSuccess 4, index 5 is
        // open, while index 6 is locked and drawn dark grey with the lock icon.
        bool isLock = ViemDeMenuController.StaticScript.levelSuccess < _data.index - 1;

        AtlasManager.LoadSprite(IconHero, Common.StrAvatar(character.characterData.code));
        if (isLock) {
            IconHero.GetComponent<UISprite>().color = new Color32(55, 55, 55, 255);
        } else {
            IconHero.GetComponent<UISprite>().color = new Color32(255, 255, 255, 255);
        }
        IconLock.SetActive(isLock);
        // The arrow marks the row whose index equals levelSuccess.
        Arrow.SetActive(ViemDeMenuController.StaticScript.levelSuccess == _data.index);

        LblName.GetComponent<UILabel>().text = GameText.VD_Level + " " + _data.index;
    }

    public void ClearSelect() {
        Arrow.SetActive(false);
    }

    public void Select() {
        Arrow.SetActive(true);
    }
}
