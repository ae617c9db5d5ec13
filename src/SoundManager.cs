/*
 * Plays background music, chosen at random from a Resources folder for each app state, and sound
 * effects from a pool of child sources, with an optional voice clip. A separate source plays
 * tutorial clips. Setting StatusApp picks the music clip and starts the fade-and-swap coroutine.
 * Effects go through PlayOneShot, which filters by type and state, then takes an idle pooled
 * source or creates one. One PlayerPrefs integer holds the on/off choice; Awake reads it and
 * RemoteSounds writes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SoundManager: MonoBehaviour
{
	public enum TypeClip
	{
		Main,Button,Skill
	}
	public enum SttApp
	{
		None,Main,Battle, Login
	}
	//audio của game
	public AudioClip buttonSound;
	public AudioClip dropItemSound;
	public AudioClip pickItemSound;
	public AudioClip nam_bidanh;
	public AudioClip nam_chet;
	public AudioClip nam_het;
	
	public AudioClip nu_bidanh;
	public AudioClip nu_chet;
	public AudioClip nu_het;


	/// <summary>
	/// Filled in Awake from the clips under Sound/skill_sound; PlayOneShot by name looks clips up
	/// here.
	/// </summary>
	public List<AudioClip> listEffectSound = new List<AudioClip>();

	public AudioSource mainAudioSource;
	public AudioSource tutorialAudioSource;

	/// <summary>
	/// Pool of effect sources: a source that is not playing is reused, otherwise
	/// CreateNewAudioSource adds one.
	/// </summary>
	public List<SoundDetailScript> listSourcePlay = new List<SoundDetailScript>();

	public bool EnableSoundMain=true;//Set có bật nhạc main không
	public bool EnableSoundButton=true;
	public bool EnableSoundSkill=true;

	AudioClip appSoundPlay;
	/// <summary>
	/// True while RefreshSoundApp runs, so a state change in that window starts no second swap; the
	/// newly picked clip is still stored, and the running swap plays it after its wait.
	/// </summary>
	bool isChangingAppSound;

	public static SoundManager staticScript;

	string linkSoundLogin="Sound/SoundLogin";
	string linkSoundHome="Sound/SoundHome";
	string linkSoundMap="Sound/SoundMap";
	List<string> listSoundLogin=new List<string>();
	List<string> listSoundHome=new List<string>();
	List<string> listSoundMap=new List<string>();
	public static string keywordSound="activeSound";
	AudioClip lastTutorialClip;

	float maxVolumeBgMusic=0.5f;
	//Lưu trang thái chuyển
	SttApp _sttApp;
	public SttApp StatusApp{
		get{return _sttApp;}
		set{
			// Only a real change reloads music. For example, Main to Battle reads the
			// Sound/SoundMap names, then loads one at a random index from 0 to count minus one.
			if(_sttApp!=value){
				_sttApp=value;
				if(_sttApp==SttApp.Main){


					LoadDataSound(linkSoundHome,listSoundHome);
					appSoundPlay=Resources.Load<AudioClip>(linkSoundHome+"/"+listSoundHome[UnityEngine.Random.Range(0,listSoundHome.Count)]);

				}
				if(_sttApp==SttApp.Battle){

					LoadDataSound(linkSoundMap,listSoundMap);
					appSoundPlay=Resources.Load<AudioClip>(linkSoundMap+"/"+listSoundMap[UnityEngine.Random.Range(0,listSoundMap.Count)]);


				}
				if(_sttApp==SttApp.Login){


					LoadDataSound(linkSoundLogin,listSoundLogin);
					appSoundPlay=Resources.Load<AudioClip>(linkSoundLogin+"/"+listSoundLogin[UnityEngine.Random.Range(0,listSoundLogin.Count)]);
				}
				if(!isChangingAppSound && EnableSoundMain){
					StartCoroutine(RefreshSoundApp());
				}
			}
		}
	}
	//load sound chính
	void LoadDataSound(string path, List<string> listStrSound){
		// A folder is scanned only while its name list is empty, so each folder is read once.
		// Every clip is loaded just to copy its name, then unloaded, so one clip is later loaded
		// by path.
		if(listStrSound.Count==0){
			AudioClip[] listClip= Resources.LoadAll<AudioClip>(path);
			List<AudioClip> list = new List<AudioClip>();


			for(int i=0; i<listClip.Length;i++){
				list.Add(listClip[i]);
			}
			for(int i=0;i< list.Count;i++){
				listStrSound.Add(list[i].name);
			}
			for(int i=list.Count-1; i>=0;i--){
				Resources.UnloadAsset(list[i]);
			}
			list = null;
		}
	}
	/// <summary>
	/// Fades the main source down and waits 1.1 seconds, then stops and unloads the old clip, plays
	/// appSoundPlay and fades back up to maxVolumeBgMusic.
	/// </summary>
	IEnumerator RefreshSoundApp(){
		isChangingAppSound=true;
		TweenVolume.Begin(mainAudioSource.gameObject,maxVolumeBgMusic,0.05f);
		yield return new WaitForSeconds(1.1f);
		mainAudioSource.Stop();
		Resources.UnloadAsset(mainAudioSource.clip);
		mainAudioSource.clip=null;

		mainAudioSource.clip=appSoundPlay;
		mainAudioSource.Play();
		TweenVolume.Begin(mainAudioSource.gameObject,0.1f,maxVolumeBgMusic);
		isChangingAppSound=false;
	}
	void Awake ()
	{
		staticScript=this;
		//Load danh sách audio âm thanh
		//lấy 1 nhóm audio giống nhau
		AudioClip[] listClip= Resources.LoadAll<AudioClip>("Sound/skill_sound");

		//ra ngoài máng 
		listEffectSound=new List<AudioClip>();

		if(listClip!= null)
		{
			for(int i=0; i<listClip.Length;i++)
			{
				listEffectSound.Add(listClip[i]);
			}
		
		}
		// PlayerPrefs.GetInt gives 0 for a missing key, and 0 means on, so sound starts enabled on
		// first run.
		RemoteSounds(PlayerPrefs.GetInt(keywordSound)==0);
	}
	void Start ()
	{
		StatusApp=SttApp.Login;


	}
	void Update()
	{
		
	}
	//khi click button
	public void PlayButtonClick()
	{
		if(EnableSoundButton)
		{
			PlayOneShot(-1,buttonSound,TypeClip.Button);
		}
	}
	//khi drop item
	public void PlayDropItemSound()
	{
		// Typed as Skill, so it is heard only in Battle state.
		PlayOneShot(-1,dropItemSound,TypeClip.Skill);
	}
	//khi nhặt item
	public void PlayPickItemSound()
	{
		PlayOneShot(-1,pickItemSound,TypeClip.Skill);
	}

	public void PlayHurt (int male)
	{
		AudioClip sound = null;
		// Any value other than 0 or 1 leaves sound null, and with male -1 PlayOneShot then returns
		// silently.
		switch (male) {
		case 0:
			sound = nu_bidanh;
			break;
		case 1:
			sound = nam_bidanh;
			break;
		}
		PlayOneShot (-1, sound, TypeClip.Skill);
	}

	public void PlayDie (int male)
	{
		AudioClip sound = null;
		switch (male) {
		case 0:
			sound = nu_chet;
			break;
		case 1:
			sound = nam_chet;
			break;
		}
		PlayOneShot (-1, sound, TypeClip.Skill);
	}

	public void PlayOneShot(int male,string sound,double timeWait=0)
	{
		AudioClip audioPlay = listEffectSound.Find(x=>x.name.Equals(sound));
		PlayOneShot(male,audioPlay,TypeClip.Skill,timeWait);
	}

	public void PlayOneShot(int male,AudioClip clip,TypeClip type,double timeWait=0)
	{ 
		
		// Returns only when there is neither a voice nor a clip; male 0 or 1 with a null clip
		// still goes on to play the voice.
		if(male==-1 && clip==null)
		{
			return;
		}
		bool canPlay=true;
		switch(type)
		{
		case TypeClip.Button:
			if(!EnableSoundButton)
				canPlay=false;
			break;
		case TypeClip.Skill:
			if(!EnableSoundSkill || StatusApp!=SttApp.Battle)
				canPlay=false;
			break;
		default:
			if(!EnableSoundMain)
				canPlay=false;
			break;
		}
		if(!canPlay)
		{
			return;
		}
		

		// Reuses the first idle pooled source before creating a new one.
		SoundDetailScript temp =listSourcePlay.Find(x=>x.isPlaying==false);
		if(temp==null)
		{
			
			temp=CreateNewAudioSource();
		}
		AudioClip sex = null;
		// 0 picks nu_het, 1 picks nam_het, and any other value passes null.
		switch (male) {
		case 0:
			sex = nu_het;
			break;
		
		case 1:
			sex = nam_het;
			break;
		}
		temp.PlaySound(sex,clip,timeWait);

	}

	SoundDetailScript CreateNewAudioSource()
	{
		//kiểm tra nếu ko có clip thì tạo new source
		GameObject newsound=new GameObject("audioSource_"+listSourcePlay.Count.ToString("00"),typeof(AudioSource),typeof(SoundDetailScript));

		
		// Named from the pool size, so the fourth source becomes audioSource_03. Adding it to the
		// pool lets later lookups reuse it.
		newsound.transform.parent=transform;
		listSourcePlay.Add(newsound.GetComponent<SoundDetailScript>());
		return newsound.GetComponent<SoundDetailScript>();
	}
	/// <summary>
	/// ON/OFF âm thanh
	/// </summary>
	public void RemoteSounds(bool isActive)
	{
		// Stores 0 for on and 1 for off, the inverse of the bool.
		PlayerPrefs.SetInt(keywordSound,(isActive==true)?0:1);
		EnableSoundMain=isActive;
		EnableSoundSkill=isActive;
		EnableSoundButton=isActive;

		mainAudioSource.gameObject.SetActive(isActive);
		for(int i=0; i<listSourcePlay.Count;i++){
			// Besides the flags that PlayOneShot checks, each pooled source's audio component is
			// toggled too.
			listSourcePlay[i].audio.enabled=isActive;
		}
		if(isActive){
			
			// Turning on restarts the music swap with whatever appSoundPlay holds.
			StartCoroutine(RefreshSoundApp());
		}
	}
	/// <summary>
	/// Kiểm tra trạng thái ON/OFF âm thanh
	/// </summary>
	/// <value><c>true</c> if status os sounds; otherwise, <c>false</c>.</value>
	public bool StatusOfSounds{
		get{
			// Reads the saved preference, not the Enable flags.
			return (PlayerPrefs.GetInt(keywordSound)==0);
		}
	}
	//Bật âm thanh puzzle tutorial
	public void PlayTutorialOneShot(AudioClip clip){
		if(StatusOfSounds)
		{
			// Stops the current clip and unloads the previously tracked one before playing; the
			// new clip becomes the one unloaded next time.
			tutorialAudioSource.Stop();
			if(lastTutorialClip!=null){
				Resources.UnloadAsset(lastTutorialClip);
			}
			tutorialAudioSource.PlayOneShot(clip);
			lastTutorialClip=clip;
		}
	}
}
