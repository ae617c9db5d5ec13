using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character or mob card on the battle map: which character it shows (cardScript), its side
/// (cardScript.playerId), whether it is alive, its HP bar, name, hit numbers and effects. It plays
/// the actions of a replayed battle log (AttackObject, SetDisplayType2) and fights by itself in a
/// real-time battle (BattleManager.Type RealTime) or, for the clones and the boss around them, as
/// decoration while held in Combat.
/// </summary>
public class BattleCharacterManager : MonoBehaviour
{
	/// <summary>
	/// Shortest distance at which a character stops to hit, in map units.
	/// </summary>
	public const float MinAttackRange = 60f;

	/// <summary>
	/// Seconds between an attack starting and its hit landing on the defenders.
	/// </summary>
	const float HitDelay = 0.25f;

	/// <summary>
	/// Seconds a hit number stays up.
	/// </summary>
	const float HitNumberTime = 0.8f;

	public GameObject LblName;
	/// <summary>
	/// UISlider or UIProgressBar of the HP.
	/// </summary>
	public GameObject HpBar;
	/// <summary>
	/// Label copied for each hit number.
	/// </summary>
	public GameObject LblHit;
	public BattleTextSkillDetail TextSkill;
	/// <summary>
	/// Holds the effect objects shown on the character, one child per effect name.
	/// </summary>
	public GameObject EffectRoot;

	/// <summary>
	/// The point of the map the mob belongs to; null for characters that belong to none.
	/// </summary>
	[System.NonSerialized]
	public GameObject PointParent;
	public StatusPlayer SttPlayer = StatusPlayer.Normal;
	/// <summary>
	/// 1 while the character takes part in a real-time battle.
	/// </summary>
	public int StartBattleRealTime;
	public TypeCharacter _typeChar = TypeCharacter.Normal;
	public OnCharactorRespon ResponWhenCharDie;
	/// <summary>
	/// Sum of the hit numbers taken (damage is negative) since it was last cleared.
	/// </summary>
	public float dmgHit;

	private CharacterScript _cardScript;
	private string characterDisplay = string.Empty;
	private bool isDead;
	private bool isLoaded;
	private int lastHp;
	private int maxHpDisplay = 1;
	private Transform followTarget;
	private bool isFollowing;
	private BattleCharacterManager target;
	private BattleCharacterManager lastAttacker;
	private float timeToAttack;
	private float timeToRepath;
	private Dictionary<string, float> skillReadyTime = new Dictionary<string, float>();
	private List<GameObject> hitLabels = new List<GameObject>();

	public CharacterScript cardScript
	{
		get { return _cardScript; }
		set { _cardScript = value; }
	}

	/// <summary>
	/// Code of the character the sprite shows.
	/// </summary>
	public string CharacterDisplay
	{
		get { return characterDisplay; }
	}

	public BattleCharacterAnimation CharAnimation
	{
		get
		{
			BattleCharacterAnimation anim = GetComponent<BattleCharacterAnimation>();
			if (anim == null)
			{
				anim = gameObject.AddComponent<BattleCharacterAnimation>();
			}
			return anim;
		}
	}

	public BattleCharacterObject CharObject
	{
		get
		{
			BattleCharacterObject obj = GetComponent<BattleCharacterObject>();
			if (obj == null)
			{
				obj = gameObject.AddComponent<BattleCharacterObject>();
			}
			return obj;
		}
	}

	public bool Alive
	{
		get { return gameObject.activeSelf && !isDead; }
	}

	/// <summary>
	/// Damage percent of the character's hits: the power chosen for the boss attack on the
	/// player's side of a boss fight, else 100.
	/// </summary>
	public double PowerFull
	{
		get
		{
			if (BattleMapManager._typeBattle == TypeBattle.BossHk && BattleManager.Type == BattleType.RealTime
				&& _typeChar != TypeCharacter.BossHk && BattleBossHkController.StaticScript != null
				&& BattleBossHkController.StaticScript.PowerFull > 0)
			{
				return BattleBossHkController.StaticScript.PowerFull;
			}
			return 100;
		}
	}

	/// <summary>
	/// The character data's range, at least MinAttackRange.
	/// </summary>
	public float AttackRange
	{
		get
		{
			if (cardScript != null && cardScript.characterData != null)
			{
				return Mathf.Max(MinAttackRange, cardScript.characterData.range);
			}
			return MinAttackRange;
		}
	}

	void Awake()
	{
		if (GetComponent<BattleCharacterAnimation>() == null)
		{
			gameObject.AddComponent<BattleCharacterAnimation>();
		}
		if (GetComponent<BattleCharacterObject>() == null)
		{
			gameObject.AddComponent<BattleCharacterObject>();
		}
		if (LblHit != null)
		{
			LblHit.SetActive(false);
		}
	}

	#region Card

	/// <summary>
	/// Shows a character for a side (playerId) with full HP. The card is a copy, so changes made
	/// through cardScript stay on this card.
	/// </summary>
	public void LoadInfoCard(CharacterScript card, string playerId, TypeCharacter typeChar = TypeCharacter.Normal)
	{
		if (card == null)
		{
			return;
		}
		CharacterScript copy = (CharacterScript)card.Clone();
		copy.playerId = playerId;
		if (string.IsNullOrEmpty(copy.currentId))
		{
			copy.currentId = copy.id;
		}
		cardScript = copy;
		_typeChar = typeChar;
		target = null;
		lastAttacker = null;
		skillReadyTime.Clear();
		CharObject.characterScript = copy;
		if (copy.characterData != null)
		{
			characterDisplay = copy.characterData.code;
			string sheet = BattleMapManager.staticScript != null ? BattleMapManager.staticScript.GetAtlasByCode(characterDisplay) : characterDisplay;
			CharAnimation.LoadCharacter(sheet);
			SetBkEffect(copy.effect_equipment);
		}
		else
		{
			characterDisplay = string.Empty;
		}
		isLoaded = true;
		ShowName();
		ResetInfoCharacter();
	}

	void ShowName()
	{
		if (LblName == null || cardScript == null)
		{
			return;
		}
		UILabel label = LblName.GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		string text;
		if (cardScript.main && !cardScript.isOtherPlayer && GameManager.playerUser != null && cardScript.MyCharacter)
		{
			text = GameManager.playerUser.player.name;
		}
		else if (!string.IsNullOrEmpty(cardScript.name))
		{
			text = cardScript.name;
		}
		else if (cardScript.characterData != null)
		{
			text = cardScript.MyCharacter ? cardScript.characterData.characterName : cardScript.characterData.name;
		}
		else
		{
			text = string.Empty;
		}
		bool myTeam = GameManager.playerUser != null && GameManager.playerUser.player != null
			&& GameManager.playerUser.player.id != null && GameManager.playerUser.player.id.Equals(cardScript.playerId);
		label.text = (myTeam ? "[00ff00]" : "[ff0000]") + text + "[-]";
	}

	/// <summary>
	/// Back to full HP and mana, alive and idle, with no ailment or effect.
	/// </summary>
	public void ResetInfoCharacter()
	{
		if (cardScript == null)
		{
			return;
		}
		isDead = false;
		CharObject.characterScript = cardScript;
		if (cardScript.characterData != null)
		{
			CharObject.LoadNewCharacterObject();
		}
		maxHpDisplay = Mathf.Max(1, CharObject.FinalMaxHp);
		lastHp = CharObject.currentHp;
		dmgHit = 0;
		target = null;
		timeToAttack = 0;
		if (CharAnimation.AnimationPlaying != AnimationCharacter.Running)
		{
			CharAnimation.SetAnimation(AnimationCharacter.Idle, true);
		}
		UpdateHPBar(false);
	}

	public void EnableCharacter()
	{
		gameObject.SetActive(true);
		isDead = false;
		if (cardScript != null)
		{
			lastHp = CharObject.currentHp;
		}
		CharAnimation.SetAnimation(AnimationCharacter.Idle, true);
		if (LblName != null)
		{
			LblName.SetActive(true);
		}
		UpdateHPBar(false);
	}

	/// <summary>
	/// Hides the character; it goes back to the pool of BattleManager.GetCharacterNew.
	/// </summary>
	public void DisableCharacter()
	{
		CharAnimation.StopRun();
		StopAllCoroutines();
		DisableAllEffect();
		isFollowing = false;
		followTarget = null;
		target = null;
		SttPlayer = StatusPlayer.Normal;
		StartBattleRealTime = 0;
		for (int i = 0; i < hitLabels.Count; i++)
		{
			if (hitLabels[i] != null)
			{
				hitLabels[i].SetActive(false);
			}
		}
		if (TextSkill != null)
		{
			TextSkill.DisableTextSkill();
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns the glow of the equipment on the sprite on or off.
	/// </summary>
	public void SetBkEffect(bool active)
	{
		if (CharAnimation.charController != null)
		{
			CharAnimation.charController.SetEnableBkEffect(active);
		}
	}

	/// <summary>
	/// Draw order: the shadow at depth, the sprite just above it.
	/// </summary>
	public void SetDepth(int depth)
	{
		VLCharacterController controller = CharAnimation.charController;
		if (controller == null || controller.transform.childCount < 2)
		{
			return;
		}
		if (controller.transform.GetChild(0).GetComponent<SpriteRenderer>() == null || controller.transform.GetChild(1).GetComponent<SpriteRenderer>() == null)
		{
			return;
		}
		controller.ShadowSortingOrder = depth;
		controller.CharacterSortingOrder = depth + 1;
	}

	public Vector3 GetLocalPosition()
	{
		return BattleManager.StaticScript.GetInverseTransformPointMap(transform);
	}

	#endregion

	#region Follow

	/// <summary>
	/// Keeps near target (the main character) while not held in a fight.
	/// </summary>
	public void SetFollow(Transform followed)
	{
		followTarget = followed;
		isFollowing = followed != null;
	}

	/// <summary>
	/// Stops following.
	/// </summary>
	public void StopBamDit()
	{
		isFollowing = false;
	}

	/// <summary>
	/// Where a follower of this character appears: [0] this character's facing
	/// (BattleCharacterAnimation.CharDirection), [1] a map position behind it (Vector3).
	/// </summary>
	public object[] GetInfoOfFollow()
	{
		BattleCharacterAnimation.CharDirection dir = CharAnimation.Direction;
		Vector3 behind = -DirectionVector(dir) * 60f;
		return new object[] { dir, GetLocalPosition() + behind };
	}

	static Vector3 DirectionVector(BattleCharacterAnimation.CharDirection dir)
	{
		switch (dir)
		{
			case BattleCharacterAnimation.CharDirection.Top:
				return new Vector3(0f, 1f, 0f);
			case BattleCharacterAnimation.CharDirection.Bottom:
				return new Vector3(0f, -1f, 0f);
			case BattleCharacterAnimation.CharDirection.Right:
				return new Vector3(1f, 0f, 0f);
			case BattleCharacterAnimation.CharDirection.Left:
				return new Vector3(-1f, 0f, 0f);
			case BattleCharacterAnimation.CharDirection.TopRight:
				return new Vector3(0.7f, 0.7f, 0f);
			case BattleCharacterAnimation.CharDirection.TopLeft:
				return new Vector3(-0.7f, 0.7f, 0f);
			case BattleCharacterAnimation.CharDirection.BotLeft:
				return new Vector3(-0.7f, -0.7f, 0f);
			default:
				return new Vector3(0.7f, -0.7f, 0f);
		}
	}

	public void StopRunning()
	{
		CharAnimation.StopRun();
	}

	#endregion

	#region Hits and HP

	/// <summary>
	/// Shows hit numbers (damage negative, heal positive), adds them to dmgHit and tells
	/// BattleManager the damage taken. A dodge shows no number.
	/// </summary>
	public void ResendHit(List<int> listHit, StatusFont font)
	{
		if (listHit == null)
		{
			return;
		}
		int sum = 0;
		for (int i = 0; i < listHit.Count; i++)
		{
			sum += listHit[i];
			if (BattleManager.ShowDmg && gameObject.activeInHierarchy)
			{
				ShowHitNumber(listHit[i], font, i);
			}
		}
		dmgHit += sum;
		if (sum < 0 && Alive && CharAnimation.AnimationPlaying == AnimationCharacter.Idle)
		{
			CharAnimation.SetAnimation(AnimationCharacter.Hurt, true);
		}
		if (sum < 0 && CharAnimation.charController != null && gameObject.activeInHierarchy)
		{
			CharAnimation.charController.Attacked();
		}
		if (IsRealTimeBattle && cardScript != null)
		{
			BattleManager.StaticScript.UpdateHpCharacter(cardScript.id, CharObject.currentHp, CharObject.currentMana);
		}
		UpdateHPBar(false);
		BattleManager.StaticScript.OnResendDmgToBtManager(gameObject, -sum);
	}

	void ShowHitNumber(int number, StatusFont font, int order)
	{
		if (LblHit == null)
		{
			return;
		}
		string text;
		switch (font)
		{
			case StatusFont.Dodge:
			case StatusFont.Expected:
				text = "[ffffff]Né[-]";
				break;
			case StatusFont.Critical:
			case StatusFont.Crit:
				text = "[ffff00]" + number + "![-]";
				break;
			default:
				if (number == 0)
				{
					return;
				}
				text = (number < 0 ? "[ff0000]" : "[00ff00]+") + number + "[-]";
				break;
		}
		GameObject label = null;
		for (int i = 0; i < hitLabels.Count; i++)
		{
			if (hitLabels[i] != null && !hitLabels[i].activeSelf)
			{
				label = hitLabels[i];
				break;
			}
		}
		if (label == null)
		{
			label = Instantiate(LblHit) as GameObject;
			label.transform.parent = LblHit.transform.parent;
			label.transform.localScale = LblHit.transform.localScale;
			hitLabels.Add(label);
		}
		UILabel uiLabel = label.GetComponent<UILabel>();
		if (uiLabel != null)
		{
			uiLabel.text = text;
		}
		Vector3 start = LblHit.transform.localPosition + new Vector3(0f, 20f * order, 0f);
		label.transform.localPosition = start;
		label.SetActive(true);
		TweenPosition.Begin(label, HitNumberTime, start + new Vector3(0f, 40f, 0f));
		StartCoroutine(HideLater(label, HitNumberTime));
	}

	IEnumerator HideLater(GameObject obj, float time)
	{
		yield return new WaitForSeconds(time);
		if (obj != null)
		{
			obj.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the HP bar at the current HP, or hides it.
	/// </summary>
	public void UpdateHPBar(bool hideBar)
	{
		if (HpBar == null)
		{
			return;
		}
		if (hideBar || isDead)
		{
			HpBar.SetActive(false);
			return;
		}
		HpBar.SetActive(true);
		float value = maxHpDisplay > 0 ? Mathf.Clamp01((float)CharObject.currentHp / maxHpDisplay) : 0f;
		UIProgressBar bar = HpBar.GetComponent<UIProgressBar>();
		if (bar != null)
		{
			bar.value = value;
		}
	}

	/// <summary>
	/// Takes the HP and mana of a battle-log entry (an UPDATE action); dies when it says so.
	/// </summary>
	public void SetDisplayType2(BattleDefendersDetail detail)
	{
		SetDisplay(detail);
	}

	void SetDisplay(BattleAttackerDefendersDetail detail)
	{
		if (detail == null || cardScript == null)
		{
			return;
		}
		if (detail.maxHp > 0)
		{
			maxHpDisplay = detail.maxHp;
		}
		CharObject.currentHp = Mathf.Max(0, detail.hp);
		CharObject.currentMana = Mathf.Max(0, detail.mp);
		lastHp = CharObject.currentHp;
		if ((detail.die || detail.hp <= 0) && !isDead)
		{
			Die(null);
		}
	}

	#endregion

	#region Effects

	/// <summary>
	/// Shows the effect object of that name (created under EffectRoot when missing); a time above
	/// 0 hides it again after that many seconds.
	/// </summary>
	public void EnableEffect(string effectName, float time)
	{
		if (EffectRoot == null || string.IsNullOrEmpty(effectName))
		{
			return;
		}
		Transform effect = EffectRoot.transform.Find(effectName);
		if (effect == null)
		{
			GameObject obj = new GameObject(effectName);
			obj.transform.parent = EffectRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			effect = obj.transform;
		}
		effect.gameObject.SetActive(true);
		if (time > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(HideLater(effect.gameObject, time));
		}
	}

	public void DisableEffect(string effectName)
	{
		if (EffectRoot == null || string.IsNullOrEmpty(effectName))
		{
			return;
		}
		Transform effect = EffectRoot.transform.Find(effectName);
		if (effect != null)
		{
			effect.gameObject.SetActive(false);
		}
	}

	public void DisableAllEffect()
	{
		if (EffectRoot == null)
		{
			return;
		}
		for (int i = 0; i < EffectRoot.transform.childCount; i++)
		{
			EffectRoot.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	#endregion

	#region Replay

	/// <summary>
	/// Plays an ATTACK action of a battle log: faces the first defender, attacks (with the skill
	/// name when the action uses one), then shows on each defender found its hit and new HP.
	/// Defenders not on the map are null and skipped.
	/// </summary>
	public void AttackObject(List<Transform> listDefenders, BattleActionScript action)
	{
		if (action == null)
		{
			return;
		}
		Transform first = null;
		if (listDefenders != null)
		{
			for (int i = 0; i < listDefenders.Count; i++)
			{
				if (listDefenders[i] != null)
				{
					first = listDefenders[i];
					break;
				}
			}
		}
		if (first != null && first != transform)
		{
			CharAnimation.LocalViewTo(BattleManager.StaticScript.GetInverseTransformPointMap(first));
		}
		string skillCode = SkillCodeOf(action.attacker);
		bool magical = "MAGICAL".Equals(action.type) || !string.IsNullOrEmpty(skillCode);
		CharAnimation.SetAnimation(magical ? AnimationCharacter.Skill : AnimationCharacter.Attack, true);
		if (!string.IsNullOrEmpty(skillCode) && TextSkill != null)
		{
			TextSkill.ShowText(skillCode);
		}
		if (action.attacker != null)
		{
			SetDisplay(action.attacker);
			UpdateHPBar(false);
			BattleManager.StaticScript.UpdateHpCharacter(action.attacker.id, action.attacker);
		}
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowHits(listDefenders, action));
		}
		else
		{
			ApplyHits(listDefenders, action);
		}
	}

	IEnumerator ShowHits(List<Transform> listDefenders, BattleActionScript action)
	{
		yield return new WaitForSeconds(HitDelay);
		ApplyHits(listDefenders, action);
	}

	void ApplyHits(List<Transform> listDefenders, BattleActionScript action)
	{
		if (listDefenders == null || action.defenders == null)
		{
			return;
		}
		for (int i = 0; i < listDefenders.Count && i < action.defenders.Count; i++)
		{
			BattleDefendersDetail detail = action.defenders[i];
			if (listDefenders[i] == null || detail == null)
			{
				continue;
			}
			BattleCharacterManager defender = listDefenders[i].GetComponent<BattleCharacterManager>();
			if (defender == null)
			{
				continue;
			}
			defender.lastAttacker = this;
			defender.ShowLogHit(detail);
			BattleManager.StaticScript.UpdateHpCharacter(detail.id, detail);
		}
	}

	void ShowLogHit(BattleDefendersDetail detail)
	{
		List<int> numbers = new List<int>();
		StatusFont font = StatusFont.Enemy;
		if (detail.display != null)
		{
			if (detail.display.dodge)
			{
				font = StatusFont.Dodge;
			}
			else if (detail.display.crit)
			{
				font = StatusFont.Critical;
			}
			numbers.Add(detail.display.damage);
			if (detail.display.heal > 0)
			{
				numbers.Add(detail.display.heal);
			}
			if (detail.display.code != null)
			{
				for (int i = 0; i < detail.display.code.Count; i++)
				{
					EnableEffect(detail.display.code[i], 1f);
				}
			}
		}
		if (detail.maxHp > 0)
		{
			maxHpDisplay = detail.maxHp;
		}
		CharObject.currentHp = Mathf.Max(0, detail.hp);
		CharObject.currentMana = Mathf.Max(0, detail.mp);
		lastHp = CharObject.currentHp;
		ResendHit(numbers, font);
		if ((detail.die || detail.hp <= 0) && !isDead)
		{
			Die(lastAttacker != null ? lastAttacker.transform : null);
		}
	}

	static string SkillCodeOf(BattleAttackerDefendersDetail attacker)
	{
		if (attacker == null)
		{
			return string.Empty;
		}
		if (attacker.effects != null)
		{
			for (int i = 0; i < attacker.effects.Count; i++)
			{
				if (attacker.effects[i] != null && !string.IsNullOrEmpty(attacker.effects[i].code))
				{
					return attacker.effects[i].code;
				}
			}
		}
		if (attacker.display != null && attacker.display.code != null && attacker.display.code.Count > 0)
		{
			return attacker.display.code[0];
		}
		return string.Empty;
	}

	#endregion

	#region Death

	/// <summary>
	/// Plays the death, then calls ResponWhenCharDie; in a real-time battle, the battle ends when
	/// this was the last of its side.
	/// </summary>
	void Die(Transform killer)
	{
		isDead = true;
		target = null;
		CharAnimation.StopRun();
		CharAnimation.SetAnimation(AnimationCharacter.Dying, true);
		UpdateHPBar(true);
		OnCharactorRespon onDie = ResponWhenCharDie;
		if (onDie != null)
		{
			onDie(transform, killer);
		}
		if (_typeChar == TypeCharacter.Clone)
		{
			// A clone is replaced by a new one; this one goes back to the pool once faded out.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(DisableLater(2f));
			}
		}
		else if (IsRealTimeBattle)
		{
			CheckEndRealTime();
		}
	}

	IEnumerator DisableLater(float time)
	{
		yield return new WaitForSeconds(time);
		if (isDead)
		{
			DisableCharacter();
		}
	}

	void CheckEndRealTime()
	{
		List<BattleCharacterManager> fighters = BattleManager.StaticScript.ListPlayerInBt;
		string winner = null;
		for (int i = 0; i < fighters.Count; i++)
		{
			BattleCharacterManager fighter = fighters[i];
			if (fighter == null || fighter == this || !fighter.Alive || fighter.cardScript == null || fighter._typeChar == TypeCharacter.Clone)
			{
				continue;
			}
			if (fighter.cardScript.playerId == cardScript.playerId)
			{
				return;
			}
			if (winner == null)
			{
				winner = fighter.cardScript.playerId;
			}
		}
		BattleManager.StaticScript.OnEndGameRealTime(winner ?? string.Empty);
	}

	#endregion

	#region Real-time fight

	/// <summary>
	/// A real-time battle is on and this character is in it.
	/// </summary>
	bool IsRealTimeBattle
	{
		get
		{
			return StartBattleRealTime == 1 && BattleManager.Type == BattleType.RealTime
				&& BattleManager.StaticScript != null && !BattleManager.StaticScript.endGame;
		}
	}

	void Update()
	{
		if (!isLoaded || cardScript == null)
		{
			return;
		}
		if (!isDead && lastHp > 0 && CharObject.currentHp <= 0)
		{
			lastHp = 0;
			Die(lastAttacker != null ? lastAttacker.transform : null);
			return;
		}
		lastHp = CharObject.currentHp;
		if (!Alive)
		{
			return;
		}
		if (SttPlayer == StatusPlayer.Combat)
		{
			UpdateFight();
		}
		else if (isFollowing)
		{
			UpdateFollow();
		}
	}

	void UpdateFollow()
	{
		if (followTarget == null || !followTarget.gameObject.activeInHierarchy)
		{
			return;
		}
		timeToRepath -= Time.deltaTime;
		if (timeToRepath > 0f)
		{
			return;
		}
		timeToRepath = 0.5f;
		Vector3 followPosition = BattleManager.StaticScript.GetInverseTransformPointMap(followTarget);
		if (Vector3.Distance(GetLocalPosition(), followPosition) > 120f)
		{
			CharAnimation.RunTo(followPosition, true);
		}
	}

	/// <summary>
	/// Fights for real in a real-time battle; clones and the boss around them otherwise only fight
	/// each other, the clones' hits doing no damage.
	/// </summary>
	void UpdateFight()
	{
		bool realTime = IsRealTimeBattle;
		bool decoration = _typeChar == TypeCharacter.Clone || _typeChar == TypeCharacter.BossHk;
		if (!realTime && !decoration)
		{
			return;
		}
		if (IsStunned)
		{
			return;
		}
		timeToAttack -= Time.deltaTime;
		timeToRepath -= Time.deltaTime;
		if (target == null || !target.Alive || (!realTime && target._typeChar != TypeCharacter.Clone && _typeChar != TypeCharacter.Clone))
		{
			target = FindTarget(realTime);
			if (target == null)
			{
				return;
			}
		}
		float distance = Vector3.Distance(GetLocalPosition(), target.GetLocalPosition());
		if (distance > AttackRange + 10f)
		{
			if (timeToRepath <= 0f || !CharAnimation.IsRunning)
			{
				timeToRepath = 0.5f;
				CharAnimation.RunTo(target.GetLocalPosition(), true);
			}
			return;
		}
		CharAnimation.StopRun();
		if (timeToAttack > 0f)
		{
			return;
		}
		double attackSpeed = CharObject.FinalAttackSpeed;
		timeToAttack = (attackSpeed > 0 && attackSpeed < 100000) ? (float)(attackSpeed / 1000.0) : 1f;
		Attack(target, realTime);
	}

	BattleCharacterManager FindTarget(bool realTime)
	{
		List<BattleCharacterManager> enemies = BattleManager.StaticScript.GetListEnemyByPlayerId(this, false);
		if (enemies == null)
		{
			return null;
		}
		for (int i = 0; i < enemies.Count; i++)
		{
			BattleCharacterManager enemy = enemies[i];
			if (enemy == null || enemy == this || !enemy.Alive)
			{
				continue;
			}
			if (!realTime && enemy._typeChar != TypeCharacter.Clone && _typeChar != TypeCharacter.Clone)
			{
				continue;
			}
			return enemy;
		}
		return null;
	}

	void Attack(BattleCharacterManager enemy, bool realTime)
	{
		CharAnimation.LocalViewTo(enemy.GetLocalPosition());
		SkillScript skill = ChooseSkill();
		BattleAttackInfo info = new BattleAttackInfo
		{
			attacker = CharObject,
			skill = skill
		};
		bool fake = _typeChar == TypeCharacter.Clone;
		List<BattleCharacterManager> targets = new List<BattleCharacterManager>();
		if (skill != null && skill.TargetMyTeam)
		{
			targets.Add(this);
		}
		else if (skill != null && skill.skillTarget == SkillTarget.Enemys)
		{
			List<BattleCharacterManager> enemies = BattleManager.StaticScript.GetListEnemyByPlayerId(this, false);
			if (enemies != null)
			{
				for (int i = 0; i < enemies.Count; i++)
				{
					if (enemies[i] != null && enemies[i].Alive && Vector3.Distance(GetLocalPosition(), enemies[i].GetLocalPosition()) <= AttackRange + 10f)
					{
						targets.Add(enemies[i]);
					}
				}
			}
		}
		if (targets.Count == 0)
		{
			targets.Add(enemy);
		}
		CharAnimation.SetAnimation(skill != null ? AnimationCharacter.Skill : AnimationCharacter.Attack, true);
		if (skill != null && TextSkill != null)
		{
			TextSkill.ShowText(skill.code);
		}
		for (int i = 0; i < targets.Count; i++)
		{
			targets[i].lastAttacker = this;
			if (i > 0 && skill != null && skill.skillType != SkillType.BUFF)
			{
				targets[i].CharObject.BeAttacked(info, fake);
			}
			else
			{
				CharObject.TargetOn(targets[i].CharObject, info, fake);
			}
		}
		if (realTime)
		{
			BattleManager.StaticScript.UpdateHpCharacter(cardScript.id, CharObject.currentHp, CharObject.currentMana);
		}
	}

	/// <summary>
	/// The first active skill that is off cooldown and affordable; null for a basic attack.
	/// </summary>
	SkillScript ChooseSkill()
	{
		List<SkillScript> skills = new List<SkillScript>();
		if (cardScript.left_skill != null && cardScript.left_skill.Count > 0)
		{
			skills.AddRange(cardScript.left_skill);
		}
		else if (cardScript.left_frame != null && cardScript.userInfo != null)
		{
			for (int i = 0; i < cardScript.left_frame.Count; i++)
			{
				if (!string.IsNullOrEmpty(cardScript.left_frame[i]))
				{
					skills.Add(cardScript.userInfo.GetSkillById(cardScript.left_frame[i]));
				}
			}
		}
		for (int i = 0; i < skills.Count; i++)
		{
			SkillScript skill = skills[i];
			if (skill == null || skill.skillData == null || skill.skillType == SkillType.PASSIVE)
			{
				continue;
			}
			string key = skill.id ?? skill.parent_id ?? string.Empty;
			float ready;
			if (skillReadyTime.TryGetValue(key, out ready) && Time.time < ready)
			{
				continue;
			}
			if (CharObject.currentMana < skill.manaCost)
			{
				continue;
			}
			skillReadyTime[key] = Time.time + skill.skillData.CountDown;
			return skill;
		}
		return null;
	}

	bool IsStunned
	{
		get
		{
			List<Ailment> ailments = CharObject.ailmentList;
			return ailments != null && ailments.Exists(x => x != null && x.ailmentType == AilmentTypeEnum.Stun);
		}
	}

	#endregion
}
