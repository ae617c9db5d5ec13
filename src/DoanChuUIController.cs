/*
 * Runs a word-guessing screen. On enable it fetches the current question from the server, builds
 * letter buttons from word_help and answer slots sized to question_answer, and downloads the
 * picture. Clicking a letter button hides it and drops its letter into the first blank slot, and
 * clicking a filled slot gives the letter back. When every slot is filled, the guess is compared
 * locally and only a match is posted; the server's reply becomes the next question. Hint replies
 * also redraw through LoadQuestion, which resets the shared currentQuestion, currentAnswer and
 * countSelectAnswer that the click handlers then update.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;


#region MODEL
/// <summary>
/// Question payload parsed from JSON. The answer-submission reply uses the same shape, and there
/// point holds the new total.
/// </summary>
public class QuestionForm
{
	public RewardScript reward;
	public int point;
	public int help_free;
	public string id;
	public string word_help;
	public string img_url;
	public string question_answer;
	public string user_answer;
	public string vi_answer;

	/// <summary>
	/// Builds a new array from word_help on every access, so index i lines up with the button named
	/// i. A null word_help throws here.
	/// </summary>
	public char[] arrayWord{ get{return word_help.ToCharArray();} }
}
/// <summary>
/// Help reply. Empty strings leave the current question's fields as they are (see UseHelpSuccess).
/// </summary>
public class DoanChuHelp
{
	public string word_help;
	public string user_answer;
	public CoinChange coin_change;
}
/// <summary>
/// One leaderboard row. GetListTopSuccess maps it into LastFighting, with point placed in damage.
/// </summary>
public class TopDoanChu
{
	public string pid;
	public string name;
	public int level;
	public int point;
}
#endregion


public class DoanChuGameController : MzMenuController {
	public GameObject GridFormAnswer;
	public GameObject GridAnswer;
	public GameObject TxtImage;
	public GameObject LblStatus;
	public GameObject LblScore;
	public GameObject LblHintCount;
	public PopupDoanChuCorrectController popupCorrect;
	public GameObject Hidden;

	//--Button--//
	public List<GameObject> listBtnAnswer;
	//--Form Answer--//
	public List<GameObject> listFormAnswer;
	//--Others--//
	QuestionForm currentQuestion;
	/// <summary>
	/// Count of non-blank slots in currentAnswer. CanSubmitAnswer compares it with the answer
	/// length, so every fill and clear must adjust it.
	/// </summary>
	int countSelectAnswer = 0;
	char[] currentAnswer;
	/// <summary>
	/// A space marks an empty slot in currentAnswer. In word_help it marks a letter whose button
	/// stays hidden.
	/// </summary>
	const char blank = ' ';
	int helpCost{get{return GameManager.gameData.prices.word_help_appear;}}
	int helpCost2{get{return GameManager.gameData.prices.word_help_remove;}}
	/// <summary>
	/// False until a question is loaded. For a 5-letter answer it turns true when the fifth slot is
	/// filled.
	/// </summary>
	bool CanSubmitAnswer{get{return (currentQuestion == null)?false: countSelectAnswer >= currentQuestion.question_answer.Length;}}
	public override void EnableMenu(int subMenu = 0){
		base.EnableMenu(0);
		// Success goes to LoadViewSuccess, which draws the question. No failure callback is
		// passed.
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuView, LoadViewSuccess, null, -1));
	}
	public override void DisableMenu(){
		base.DisableMenu();
	}

	void LoadViewSuccess(string result){
		QuestionForm question = MzConverter.JsonToObject<QuestionForm>(result);
		LoadQuestion(question);
	}
	#region FOR LOAD
	//--don dep giao dien cu--//
	void ClearView(){
		for(int i = 0;i<listBtnAnswer.Count;i++){
			listBtnAnswer[i].SetActive(false);
		}
		for(int i =0;i<listFormAnswer.Count;i++){
			listFormAnswer[i].SetActive(false);
		}
		LblStatus.GetComponent<UILabel>().text = string.Empty;
		LblScore.GetComponent<UILabel>().text = string.Empty;
		LblHintCount.GetComponent<UILabel>().text = string.Empty;
		ClearOldImage();
	}
	//--tai giao dien moi--//
	void LoadQuestion(QuestionForm question){
		currentQuestion = question;
		SetTextAnswerColor(Color.white);
		LblStatus.SetActive(false);
		//---FORM ANSWER---//
		countSelectAnswer = 0;
		// Slots are named by index because OnClickBtnFormAnswer parses the name back into a
		// currentAnswer index. listFormAnswer[0] is the clone template, so the list needs at least
		// one entry.
		listFormAnswer[0].name = 0.ToString();
		// The pool only grows. After a 5-slot question, a 7-letter answer clones two more slots,
		// while a shorter one reuses existing slots and hides the surplus below.
		for(int i = listFormAnswer.Count; i< currentQuestion.question_answer.Length ; i++){
			GameObject tempClone;
			tempClone = Instantiate(listFormAnswer[0]);
			tempClone.transform.parent = GridFormAnswer.transform;
			tempClone.transform.localScale = new Vector3(1f,1f,1f);
			tempClone.name = i.ToString();
			listFormAnswer.Add(tempClone);
		}
		for(int i =0; i< listFormAnswer.Count ; i++){
			listFormAnswer[i].SetActive(i < currentQuestion.question_answer.Length ? true:false);
			if(i< currentQuestion.question_answer.Length){
				// Each visible slot is reset to blank, with no button index and the flag false;
				// letters already revealed by the server are applied further down.
				listFormAnswer[i].GetComponent<DoanChuFormAnswerObject>().LoadWord(blank,-1,false);
			}
		}
		GridFormAnswer.GetComponent<UIGrid>().Reposition();
		//---BUTTON ANSWER---//
		listBtnAnswer[0].name = 0.ToString();
		// Buttons get the same index naming, since OnClickBtnAnswer parses the name into an
		// arrayWord index.
		for(int i =  listBtnAnswer.Count ; i < currentQuestion.arrayWord.Length ; i ++){
			GameObject tempClone;
			tempClone = Instantiate(listBtnAnswer[0]);
			tempClone.transform.parent = GridAnswer.transform;
			tempClone.transform.localScale = new Vector3(1f,1f,1f);
			tempClone.name = i.ToString();
			listBtnAnswer.Add(tempClone);
		}
		for(int i = 0; i<listBtnAnswer.Count ; i ++){
			if(i < currentQuestion.arrayWord.Length){
				listBtnAnswer[i].SetActive(true);
				// Active buttons are moved back under GridAnswer, and unused ones are parked under
				// Hidden (below), so the Reposition call lays out only this question's buttons.
				listBtnAnswer[i].transform.parent = GridAnswer.transform;
				listBtnAnswer[i].GetComponent<DoanChuButtonAnswerObject>().LoadWord(currentQuestion.arrayWord[i]);
				// A space in word_help still takes its index, keeping later buttons aligned with
				// arrayWord, but its button is hidden.
				if(currentQuestion.arrayWord[i] == blank){
					listBtnAnswer[i].SetActive(false);
				}
			}else{
				listBtnAnswer[i].transform.parent = Hidden.transform;
			}
		}
		GridAnswer.GetComponent<UIGrid>().Reposition();
		//--Set current answer--//
		currentAnswer = new char[currentQuestion.question_answer.Length];
		// Leading letters from user_answer are placed with the last flag true, unlike
		// player-placed letters. For example, user_answer "AB" with a 5-letter answer gives
		// countSelectAnswer 2 and three blanks.
		for(int i = 0; i < currentAnswer.Length ; i++) {
			if(i < currentQuestion.user_answer.Length){
				currentAnswer[i] = currentQuestion.user_answer[i];
				countSelectAnswer++;
				listFormAnswer[i].GetComponent<DoanChuFormAnswerObject>().LoadWord(currentAnswer[i],i,true);
			}else{
				currentAnswer[i]=' ';
			}
		}
		//--Image--//
		LoadImage(currentQuestion.img_url);
		LblScore.GetComponent<UILabel>().text = currentQuestion.point.ToString();
		// The count is prefixed with NGUI colour markup: red when no free helps remain, green
		// otherwise. For example, help_free 0 shows "[ff0000]0".
		LblHintCount.GetComponent<UILabel>().text = (((currentQuestion.help_free <= 0)?"[ff0000]":"[00ff00]"))+currentQuestion.help_free.ToString();
	}
	#endregion

	#region IMAGE
	/// <summary>
	/// Clears the picture so the previous question's image is not shown while the new one
	/// downloads.
	/// </summary>
	void ClearOldImage(){
		if(TxtImage.GetComponent<UITexture>().mainTexture!= null)
			TxtImage.GetComponent<UITexture>().mainTexture = null;
	}
	void LoadImage(string url){
		ClearOldImage();
		// The download runs asynchronously, and ImageDownloaded is called once it ends in whatever
		// state.
		HTTPRequest request = new HTTPRequest(new Uri(url), ImageDownloaded);
		request.Send();
	}
	void ImageDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
				if (resp.IsSuccess)
                {
					// The 400x270 size is only a starting size; Texture2D.LoadImage resizes the
					// texture to the decoded image.
					Texture2D tex = new Texture2D(400, 270, TextureFormat.RGBA32, false);
					tex.LoadImage(resp.Data);

					TxtImage.GetComponent<UITexture>().mainTexture = tex;
                }
                else
                {
                    // A non-success status is only logged, and the picture stays empty.
                    Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                     resp.StatusCode,
                                                     resp.Message,
                                                     resp.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogError("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

       
    }
	#endregion
	#region for Button&Answer UI

	/// <summary>
	/// Tints the first child label of every slot, hidden pooled ones included: white while editing,
	/// green on a match, red on a wrong full guess.
	/// </summary>
	void SetTextAnswerColor(Color color){
		for(int i =0; i< listFormAnswer.Count ; i++){
			listFormAnswer[i].transform.GetChild(0).GetComponent<UILabel>().color = color;
		}
	}
	/// <summary>
	/// Reached only with every slot filled. The comparison is exact, so the server is contacted
	/// only for a guess that already matches locally.
	/// </summary>
	void TrySubmitAnswer(){
		if(currentQuestion.question_answer.Equals(new string(currentAnswer))){
			SetTextAnswerColor(Color.green);
			SubmitAnswer();
		}else{
			SetTextAnswerColor(Color.red);
			LblStatus.GetComponent<UILabel>().text = GameText.DOANCHU_WRONGANSWER;
			LblStatus.SetActive(true);
		}
    }
	/// <summary>
	/// Ignored once all slots are full. The letter goes to the leftmost blank and the slot records
	/// the button index for restoring it. With slots "A _ C _", clicking button 4 fills slot 1 with
	/// arrayWord[4].
	/// </summary>
	public void OnClickBtnAnswer(GameObject obj){
		if(!CanSubmitAnswer){
			int clickedIndex = int.Parse(obj.name);
			obj.SetActive(false);
			for(int i=0;i< currentAnswer.Length;i++){
				if(currentAnswer[i] == blank){					
					currentAnswer[i] = currentQuestion.arrayWord[clickedIndex];
					countSelectAnswer++;
					listFormAnswer[i].GetComponent<DoanChuFormAnswerObject>().LoadWord(currentQuestion.arrayWord[clickedIndex],clickedIndex,false);
					break;
				}
			}
			// Filling the last blank checks the guess at once; there is no separate submit step.
			if(CanSubmitAnswer){
				TrySubmitAnswer();
			}
		}
	}
	/// <summary>
	/// Only a filled slot whose isLock is not set can be cleared. Clearing re-shows the button
	/// stored in indexAnswer and resets colours and status so a wrong guess can be edited.
	/// </summary>
	public void OnClickBtnFormAnswer(GameObject obj){
		int clickedIndex = int.Parse(obj.name);
		if(currentAnswer[clickedIndex] != blank && !obj.GetComponent<DoanChuFormAnswerObject>().isLock){
			countSelectAnswer--;
			currentAnswer[clickedIndex] = blank;
			listBtnAnswer[obj.GetComponent<DoanChuFormAnswerObject>().indexAnswer].SetActive(true);
			obj.GetComponent<DoanChuFormAnswerObject>().LoadWord(blank,-1,false);
			SetTextAnswerColor(Color.white);
			LblStatus.SetActive(false);
		}
	}
	#endregion
	#region For Request

	/// <summary>
	/// Posts the guess as an "answer" field, and SubmitAnswerSuccess loads the next question from
	/// the reply.
	/// </summary>
	void SubmitAnswer(){
		JSONObject data = new JSONObject();
		data.AddField("answer", new string(currentAnswer));
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlDoanChuAnswer,data.ToString(), SubmitAnswerSuccess, null, -1));
    }
	public void SubmitAnswerSuccess(string result){
		QuestionForm question = MzConverter.JsonToObject<QuestionForm>(result);
		// The shown gain is new point minus old point, so it must be read before LoadQuestion
		// replaces currentQuestion. For example, 120 - 100 shows 20.
		popupCorrect.ShowPopup(question.vi_answer,question.point - currentQuestion.point);
		GameManager.playerUser.AddReward(question.reward);
		PopupMenuController.staticScript.PopupReward.ShowPopup(question.reward,string.Empty,string.Empty);
		LoadQuestion(question);
	}
	/// <summary>
	/// A free help goes straight to the server. Otherwise, if CheckingEnoughCoin passes, a
	/// confirmation shows the word_help_appear price first. Both paths end in UseHelpSuccess.
	/// </summary>
	void Help1(){
		if(currentQuestion.help_free > 0){
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuHelpAppear,UseHelpSuccess, null, -1));
		}else if(HomeMenuController.staticScript.CheckingEnoughCoin(helpCost)){
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.DOANCHU_HELPSHOWLETTER,helpCost),()=>{
				StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuHelpAppear,UseHelpSuccess, null, -1));
			}, null);
		}
	}
	/// <summary>
	/// help_free is decremented locally only when it was positive, matching the free path in Help1
	/// and Help2. The redraw rebuilds currentAnswer from user_answer, so letters the player placed
	/// that are not in user_answer are cleared.
	/// </summary>
	void UseHelpSuccess(string result){
		DoanChuHelp data = MzConverter.JsonToObject<DoanChuHelp>(result);
		if(currentQuestion.help_free > 0){
			currentQuestion.help_free--;
		}
		if(!string.IsNullOrEmpty(data.user_answer)){
			currentQuestion.user_answer = data.user_answer;
		}
		if(!string.IsNullOrEmpty(data.word_help)){
			currentQuestion.word_help = data.word_help;
		}
		LoadQuestion(currentQuestion);
		GameManager.playerUser.SetCoinChange(data.coin_change, true);
	}
	/// <summary>
	/// Same flow as Help1, using the remove endpoint and the word_help_remove price.
	/// </summary>
	void Help2(){
		if(currentQuestion.help_free > 0){					
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuHelpRemove,UseHelpSuccess, null, -1));
		}else if(HomeMenuController.staticScript.CheckingEnoughCoin(helpCost2)){
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.DOANCHU_HELPREMOVELETTER,helpCost2),()=>{
				StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuHelpRemove,UseHelpSuccess, null, -1));
			}, null);
		}
	}
	#endregion
	/// <summary>
	/// Allowed only while the revealed letters are more than two short of the answer. For a
	/// 6-letter answer, a user_answer of length 3 passes (3 &lt; 4), but length 4 shows the limit
	/// dialog.
	/// </summary>
	public void OnClickBtnHelp1(){
		if(currentQuestion.user_answer.Length < currentQuestion.question_answer.Length - 2){
			Help1();
		}else{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.DOANCHU_HELPLIMIT);
		}
	}
	public void OnClickBtnHelp2(){
		// Allowed only while the non-space letters exceed the answer length by more than two. For
		// a 5-letter answer, 8 letters pass and 7 do not.
		if(currentQuestion.word_help.Replace(" ",string.Empty).Length > currentQuestion.question_answer.Length + 2){
			Help2();
		}else{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.DOANCHU_HELPLIMIT);
		}
	}
	public void OnClickBtnTop(){
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDoanChuTopTen,GetListTopSuccess, null, -1));
	}
	/// <summary>
	/// Reads the "tops" array and reshapes each row into LastFighting so the shared top-damage
	/// popup can show it under scoreboard labels.
	/// </summary>
	void GetListTopSuccess(string result){
		JSONObject json = new JSONObject(result);
		List<TopDoanChu> tops = MzConverter.JsonToObject<List<TopDoanChu>>(json.GetField("tops").ToString());
		List<LastFighting> list = new List<LastFighting>();
		for(int i =0 ; i < tops.Count ; i++){
			list.Add(new LastFighting(){pid = tops[i].pid, name = tops[i].name,level=tops[i].level,damage=tops[i].point});
		}
		PopupMenuController.staticScript.PopupTopDamage.ShowPopup(list,GameText.LBL_SCOREBOARD,GameText.LBL_SCORE);
	}

	public void OnBtnHelperClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.GUESSWORD));
	}
}
