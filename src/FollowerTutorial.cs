/*
 * Follower-menu tutorial that registers itself with the tutorial manager in Init and starts, in
 * BeginTutorial, only when the main character is level 15 or higher and exactly one character is
 * owned. The steps chain through FakeAButton: each shows a message, then passes a target and the
 * next step. Step4 hands off to a coroutine that waits for the recruit effect, saves a checkpoint
 * and then targets the select button. Step5 ends the tutorial.
 */
using UnityEngine;
using System.Collections;

public class FollowerTutorial : TutorialSingleMenu
{
	public GameObject BtnRecruit;
	public GameObject BtnChieuMoThuong;
	public GameObject BtnSelect;
	public override void Init ()
	{
		base.Init ();
		this.gameMenu = HomeMenuController.GameMenu.FollowerMenu;

		manager.RegistryTutorial(this);
	}
	//Check điều kiện chạy
	public override bool CheckConditionTutorial(){
		
		// Always true, so the level and character checks in BeginTutorial are what gate the run.
		return true;
	}
	//Chạy tutorial
	public override void BeginTutorial(){
		if (GameManager.playerUser.mainChar.level>=15 && GameManager.playerUser.characters.Count==1) {
			base.BeginTutorial ();
			Step0 ();
		}
	}
	public void Step0(){		
		manager.CuGiaMessage ("Ta thật bất tài, không thể điều tra ra được chân tướng kẻ thù. Các vị Trưởng Môn hiện nay đang bế quan tu luyện, mọi việc bây giờ chỉ trông cậy vào ngươi thôi.",TutorialAvatar.CaoNhan,false);
		FakeAButton (manager.MessageClickPoint, Step1,false);
	}
	public void Step1(){
		NextStep ();
		manager.CuGiaMessage ("Nếu một mình Đại Hiệp hành tẩu giang hồ ta thật không an tâm. Hãy để ta gọi người trợ giúp",TutorialAvatar.CaoNhan,false);
		FakeAButton (manager.MessageClickPoint, Step2,false);
	}
	public void Step2(){
		NextStep ();
		manager.CuGiaMessage ("Hãy tiến hành chiêu mộ bạn đồng hành",TutorialAvatar.CaoNhan,true);
		FakeAButton (BtnRecruit, Step3);
	}
	public void Step3(){
		NextStep ();
		FakeAButton (BtnChieuMoThuong, Step4);
	}
	public void Step4(){
		NextStep ();
		StartCoroutine (WaitEffectDone ());
	}
	IEnumerator WaitEffectDone(){
		// Polls once per frame until the recruit effect object is active in the hierarchy.
		while (!HudEffectController.staticScript.RecruitFollowerEffect.gameObject.activeInHierarchy) {
			yield return 0;
		}
		while (!HudEffectController.staticScript.RecruitFollowerEffect.gameObject.activeInHierarchy) {
			yield return null;
		}
		SaveCheckPoint (TutorialData.CheckPoint.ChieuMoDeTu);
		manager.CuGiaMessage ("Nhấn Xuất chiến",TutorialAvatar.CaoNhan,false);
		FakeAButton (BtnSelect, Step5);
	}
	public void Step5(){
		NextStep ();
		manager.CuGiaMessage ("Có phúc cùng hưởng có họa cùng chịu, chớ quên trang bị thêm cho bạn đồng hành. Xin cáo biệt",TutorialAvatar.CaoNhan,false);
		FakeAButton (manager.MessageClickPoint, EndTutorial,false);
	}
}
