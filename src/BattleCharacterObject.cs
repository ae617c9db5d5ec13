/*
 * Holds one battle participant's live HP and mana, its temporary stat modifiers and its active
 * ailments, and resolves attacks made against it. The Final getters add the modified fields to the
 * base totals from characterScript, so LoadNewCharacterObject must fill the modifier lists before
 * any Final list is read. An attack runs TargetOn on the attacker, then BeAttacked on the target.
 * BeAttacked rolls dodge, ChiMang and critical and sums five indexed damage types through
 * CalculateBasicAttackDamageType and CalculateDamageTaken. It applies the total through TakeDamage
 * and LostHp and feeds the attacker's life and mana steal. HP reaching zero runs OnDying, which
 * strips ailments before the Dead hook.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class BattleCharacterObject : MonoBehaviour
{

	public CharacterScript characterScript { get; set; }
	/// <summary>
	/// Looked up with GetComponent on every access, so a BattleCharacterManager must sit on the
	/// same GameObject.
	/// </summary>
	public BattleCharacterManager characterManager{
		get{ 
			return this.GetComponent<BattleCharacterManager>(); }}
	int _currentHp;
	int _currentMana;

	/// <summary>
	/// Plain storage with no clamping; clamping to zero and to the Final maxima happens in LostHp,
	/// Heal, LostMana and RestoreMana.
	/// </summary>
	public int currentHp {
		get {
			return _currentHp;
		}
		set {
			_currentHp = value;
		}
	}

	public int currentMana {
		get {
			return _currentMana;
		}
		set {
			_currentMana = value;
		}
	}
	/// <summary>
	/// The sum is truncated to int, e.g. a total of 1200 plus modifiedHP 50.7 gives 1250.
	/// </summary>
	public int FinalMaxHp { get {
			return (int)(characterScript.TotalHealth + modifiedHP);}
	}
	public int FinalMaxMana { get { return (int)(characterScript.TotalMana + modifiedMana);}}

	/// <summary>
	/// Five-slot lists, one slot per damage type index 0..4, created in LoadNewCharacterObject; the
	/// Final list getters read all five slots, so these must not be null or shorter.
	/// </summary>
	public List<double> modifiedDamageMin { set; get; }

	public List<double> modifiedDamageMax { set; get; }

	public List<double> modifiedPercentDamage { set; get; }

	public List<double> modifiedResistPenetration { set; get; }

	public List<double> modifiedResist{ set; get; }

	public List<double> modifiedPercentResist { set; get; }

	public double modifiedHP;

	public double modifiedMana;

	public double modifiedChiMang{ set; get; }

	public double modifiedResChiMang { set; get; }

	public double modifiedCritical { set; get; }

	public double modifiedResCritical  { set; get; }

	public double  modifiedAccuracy { set; get; }

	public double modifiedDodge { set; get; }

	public double modifiedAttackSpeed { set; get; }

	public double modifiedLifeSteal { set; get; }

	public double modifiedManaSteal { set; get; }

	public int rangeAttack;


	//Final Stats
	public List<double> FinalListMinDamageFlat { get { List<double> returnList = new List<double> (); for (int i=0; i<5; i ++) { returnList.Add (characterScript.ListMinDamage [i] + modifiedDamageMin [i]); } return returnList; } }

	/// <summary>
	/// Each Final list getter, the min list above included, builds a new list on every read, so a
	/// caller gets a copy it can change without touching stats, and loops that index a getter
	/// rebuild the list on each access.
	/// </summary>
	public List<double> FinalListMaxDamageFlat { get { List<double> returnList = new List<double> (); for (int i=0; i<5; i ++) { returnList.Add (characterScript.ListMaxDamage [i] + modifiedDamageMax [i]); } return returnList; } }

	public List<double> FinalListPercent { get { List<double> returnList = new List<double> (); for (int i=0; i<5; i ++) { 
				returnList.Add (characterScript.ListPercentDamage [i] + modifiedPercentDamage [i]);
			} return returnList; } }

	/// <summary>
	/// Flat resist first, then the percent bonus, e.g. total 40 plus modified 10 with
	/// modifiedPercentResist 20 gives 50 * 1.2 = 60.
	/// </summary>
	public List<double> FinalListResist { get { List<double> returnList = new List<double> (); for (int i=0; i<5; i ++) { returnList.Add ((characterScript.TotalListResist [i] + modifiedResist [i]) * ((modifiedPercentResist [i] + 100) / 100.0));}; return returnList; } }

	/// <summary>
	/// FinalMaxDamage is the ChiMang total; BeAttacked and the debug text convert it to a
	/// percentage with CalculateFlatValueToPercentDouble.
	/// </summary>
	public double FinalMaxDamage { get { return characterScript.TotalChiMang + modifiedChiMang;} }

	public double FinalResMaxDamage { get { return characterScript.TotalResChiMang + modifiedResChiMang;} }

	/// <summary>
	/// BeAttacked compares critical directly as a percentage, with no level conversion.
	/// </summary>
	public double FinalCritical { get { return characterScript.TotalCritical + modifiedCritical;} }

	public double FinalResCritical { get { return characterScript.TotalResCritical + modifiedResCritical;} }

	public double FinalDodge { get { return characterScript.TotalDodge + modifiedDodge;} }

	public double FinalAccuracy { get {return characterScript.TotalAccuracy + modifiedAccuracy;} }

	/// <summary>
	/// Returns a time per hit, which the debug text prints as ms per hit, so a bonus shortens it.
	/// With base 1000 and a +25 bonus it is 1000 / 1.25 = 800. With a -25 bonus it is 1000 * 1.25 =
	/// 1250.
	/// </summary>
	public double FinalAttackSpeed
	{ 
		get { 

			double percentBonusAS = 0;
			percentBonusAS += characterScript.itemModifiedAttackSpeed;
			percentBonusAS += modifiedAttackSpeed;

			double baseFinalAS =characterScript.characterData.attack_speed * characterScript.coefficientBonus.baseAttackSpeed;
			if(percentBonusAS >=0){
				return  baseFinalAS/(1+percentBonusAS / 100);
			} else {
				return 	baseFinalAS * (1-percentBonusAS / 100);
			}

		}
	}

	public double FinalLifeSteal { 
		get {
			return characterScript.TotalLifeSteal + modifiedLifeSteal;

		} 
	}
	public double FinalManaSteal { 
		get {
			return characterScript.TotalManaSteal + modifiedManaSteal;

		} 
	}


	/// <summary>
	/// Active ailments; Update ticks them, AddAilment caps their stacks and OnDying empties the
	/// list.
	/// </summary>
	public List<Ailment> ailmentList = new List<Ailment> ();

	/// <summary>
	/// Needs characterScript set first. It zeroes every modifier, rebuilds the five-slot lists and
	/// drops ailments and effects, and only then fills HP and mana. Filling them last keeps the
	/// maxima free of leftover modifiers.
	/// </summary>
	public virtual void LoadNewCharacterObject ()
	{
		rangeAttack = characterScript.characterData.range;

		modifiedHP = 0;
		modifiedMana = 0;

		modifiedChiMang = 0;
		modifiedResChiMang = 0;
		modifiedCritical = 0;
		modifiedResCritical = 0;
		modifiedAccuracy = 0;
		modifiedDodge = 0;
		modifiedAttackSpeed = 0;
		modifiedLifeSteal = 0;
		modifiedManaSteal = 0;

		modifiedDamageMin = new List<double>() { 0,0,0,0,0 } ;
		modifiedDamageMax = new List<double>() { 0,0,0,0,0 } ;
		modifiedPercentDamage = new List<double>() { 0,0,0,0,0 } ;
		modifiedResist = new List<double>() { 0,0,0,0,0 } ;
		modifiedPercentResist = new List<double>() { 0,0,0,0,0 } ;
		modifiedResistPenetration = new List<double>() { 0,0,0,0,0 } ;

		ailmentList = new List<Ailment> ();

		characterManager.DisableAllEffect ();

		currentHp = FinalMaxHp;
		currentMana = FinalMaxMana;
	}

	/// <summary>
	/// Refills HP and mana to the current maxima, which include any modifiers still applied.
	/// </summary>
	public virtual void OnBeginBattle ()
	{
		currentHp = FinalMaxHp;
		currentMana = FinalMaxMana;
	}

	/// <summary>
	/// Empty hook for subclasses; OnDying calls it after the ailment list is cleared.
	/// </summary>
	public virtual void Dead ()
	{
	}

	#region updae

	/// <summary>
	/// Unity calls this each frame; every ailment advances by the frame's elapsed seconds.
	/// </summary>
	public virtual void Update ()
	{
		if (!ailmentList.IsNullOrEmpty ()) {
			for (int i=0; i<ailmentList.Count; i ++) {
				ailmentList [i].Update (Time.deltaTime);
			}
		}

	}

	#endregion

	#region
	/// <summary>
	/// An existing entry is a stack of the new ailment when it has the same skill parent_id and
	/// ailmentType. Each stack in ResetTime mode takes the new duration, and the new ailment is
	/// added only while the count is below its maxOfStacks.
	/// </summary>
	public virtual void AddAilment (Ailment ailment)
	{
		

		int existStacks = 0;

		for (int i=0; i<ailmentList.Count; i ++) {
			 if (ailmentList [i].skillScript.parent_id.Equals (ailment.skillScript.parent_id) && ailmentList [i].ailmentType == ailment.ailmentType) {
				existStacks++;
				// This refresh happens even when the new ailment is then rejected, e.g.
				// maxOfStacks 1 with one matching entry only resets that entry's time.
				if (ailmentList [i].stackMode == AilmentStackModeEnum.ResetTime) {
					ailmentList [i].effectDuration = ailment.effectDuration;
				}
			} 
		}
		// E.g. maxOfStacks 3 with two matching entries adds a third, and a fourth attempt is
		// refused. The owner is set before OnAddAilment runs.
		if (existStacks < ailment.maxOfStacks) {
			ailmentList.Add (ailment);
			ailment.character = this;
			ailment.OnAddAilment ();
		}
	}

	/// <summary>
	/// Runs the ailment's removal hook before dropping it from the list.
	/// </summary>
	public void RemoveAilment (Ailment ailment)
	{
		ailment.OnRemoveAilment ();
		ailmentList.Remove (ailment);
	}

	/// <summary>
	/// Clamps at zero and runs OnDying on every call that leaves HP at or below zero.
	/// </summary>
	public void LostHp (int amount)
	{
		currentHp -= amount;
		if (currentHp <= 0) {
			currentHp = 0;
			OnDying ();
		}
	}

	/// <summary>
	/// Amounts below 1 are ignored; mana stops at zero.
	/// </summary>
	public void LostMana (int amount)
	{
		if (amount < 1) {
			return;
		}
		currentMana -= amount;
		if (currentMana <= 0) {
			currentMana = 0;
		}
	}

	/// <summary>
	/// Amounts below 1 are ignored; mana is capped at FinalMaxMana.
	/// </summary>
	public virtual void RestoreMana (int amount)
	{
		if (amount < 1) {
			return;
		}
		currentMana += amount;
		if (currentMana >= FinalMaxMana) {
			currentMana = FinalMaxMana;
		}
	}

	/// <summary>
	/// Each ailment gets OnDying and then OnRemoveAilment before the list is cleared, then the Dead
	/// hook runs.
	/// </summary>
	public void OnDying ()
	{
		//Remove all ailment
		for (int i=0; i<ailmentList.Count; i ++) {
			ailmentList [i].OnDying ();
			ailmentList [i].OnRemoveAilment ();
		}
		ailmentList.Clear ();
		Dead ();
	}

	/// <summary>
	/// HP is capped at FinalMaxHp.
	/// </summary>
	public virtual void Heal (int amount)
	{
		currentHp += amount;
		if (currentHp >= FinalMaxHp) {
			currentHp = FinalMaxHp;
		}
	}

	#endregion

	#region Attack

	/// <summary>
	/// The first target, and every target when there is no skill or the skill is a buff, goes
	/// through the single-target TargetOn. Later targets of a non-buff skill go straight to
	/// BeAttacked, so manaCost is charged once, e.g. three targets with cost 10 cost 10 mana in
	/// total.
	/// </summary>
	public void TargetOn (List<GameObject> targets, BattleAttackInfo attackInfo, bool isFakeAttack = false)
	{
		for (int i=0; i<targets.Count; i ++) {
			if (i > 0 && attackInfo.skill != null && attackInfo.skill.skillType != SkillType.BUFF) {
				targets [i].GetComponent<BattleCharacterObject> ().BeAttacked (attackInfo, isFakeAttack);
			} else {
				TargetOn (targets [i], attackInfo,isFakeAttack);
			}
		}
	}


	/// <summary>
	/// Buff skills go to CastSpellOn and return with no BeAttacked and no mana charge; other skills
	/// charge manaCost before the hit. The target must carry a BattleCharacterObject component.
	/// </summary>
	public void TargetOn (GameObject target, BattleAttackInfo attackInfo, bool isFakeAttack = false)
	{
		if (attackInfo.skill != null) {
			if (attackInfo.skill.skillType == SkillType.BUFF) {
				CastSpellOn (target.GetComponent<BattleCharacterObject> (), attackInfo.skill);
				return;
			} else {
				LostMana (attackInfo.skill.manaCost);
			}
		}
		target.GetComponent<BattleCharacterObject> ().BeAttacked (attackInfo, isFakeAttack);
	}

	/// <summary>
	/// Same flow as the GameObject overload, without the component lookup.
	/// </summary>
	public void TargetOn (BattleCharacterObject target, BattleAttackInfo attackInfo,bool isFakeAttack=false)
	{
		if (attackInfo.skill != null) {
			if (attackInfo.skill.skillType == SkillType.BUFF) {
				CastSpellOn (target, attackInfo.skill);
				return;
			} else {
				LostMana (attackInfo.skill.manaCost);
			}

		}
		target.BeAttacked (attackInfo,isFakeAttack);
	}

	/// <summary>
	/// Rolls once per attack for dodge, ChiMang and critical, then either shows a fake hit, applies
	/// a dodge or sums the five damage types. It reports the result through ResendHit. The skill's
	/// BeginAttack hook runs before the rolls, and AfterAttack runs at the end on every branch.
	/// </summary>
	public virtual void BeAttacked (BattleAttackInfo attackInfo,bool isFakeAttack=false)
	{
		List<int> resendNumber = new List<int> ();


		double damage = 0;
		if (attackInfo.skill != null) {
			attackInfo.skill.specifiedSkill.BeginAttack (attackInfo.attacker, this);

		}
		bool isDodge = false;
		bool isMissSkill = false;
		bool isCritical = false;

		// Dodge percent is the defender's level-converted dodge minus the attacker's converted
		// accuracy; a zero or negative result never dodges.
		double dodgeChance = CharacterScript.CalculateFlatValueToPercentDouble (FinalDodge,characterScript.level,true) - CharacterScript.CalculateFlatValueToPercentDouble (attackInfo.attacker.FinalAccuracy,attackInfo.attacker.characterScript.level,false);
		// The attacker's ChiMang, plus the skill's chiDamage, is converted to a percent and
		// reduced by the defender's converted ChiMang resistance.
		double resistChimangBonus = CharacterScript.CalculateFlatValueToPercentDouble (attackInfo.attacker.FinalMaxDamage + (attackInfo.skill == null ? 0 : attackInfo.skill.chiDamage),attackInfo.attacker.characterScript.level,false) - CharacterScript.CalculateFlatValueToPercentDouble (FinalResMaxDamage,characterScript.level,false);

		if (dodgeChance > 0) {
			// Integer Random.Range(0, 100) yields 0..99, so a chance of 30 succeeds on 30 of the
			// 100 values.
			int dodgeRandom = UnityEngine.Random.Range (0, 100);
			isDodge =  dodgeRandom<dodgeChance;
		}

		if (resistChimangBonus > 0) {
			int missSkillRandom = UnityEngine.Random.Range (0, 100);
			// On success every damage roll below uses its maximum instead of a random value.
			isMissSkill =  missSkillRandom<resistChimangBonus;
		}

		// On success every damage roll below is doubled.
		double finalCritical = attackInfo.attacker.FinalCritical + (attackInfo.skill == null ? 0 :attackInfo.skill.critical);
		if (finalCritical > 0) {
			int criticalRandom = UnityEngine.Random.Range (0, 100);
			isCritical = criticalRandom < finalCritical;
		}

		// A fake attack only shows a 0 hit; the rolls above still run but no damage applies.
		if (isFakeAttack) {
			resendNumber.Add (0);
			characterManager.ResendHit (resendNumber, StatusFont.Enemy);
		} else if (isDodge) {
			// Zero damage still passes through TakeDamage, so the right-skill hook sees the hit,
			// and 0 is shown with the Dodge font.
			TakeDamage (0, attackInfo.attacker);
			StatusFont type = (StatusFont)( isDodge ? StatusFont.Dodge : isCritical ? StatusFont.Critical : StatusFont.Enemy);
			resendNumber.Add (-(int)damage);
			characterManager.ResendHit (resendNumber, type);
		} else {
			//Tinh dame thuong
			for (int i = 0; i < 5; i ++) {
				double baseDame = 0;
				double baseDamageType = 0;
				double damageTypeTaken = 0;
				double percentDamage = attackInfo.attacker.FinalListPercent[i];

				if (attackInfo.skill != null) {
					percentDamage +=attackInfo.skill.ListPercentDamage[i];
					baseDamageType +=CalculateBasicAttackDamageType (attackInfo.skill.ListMinDamage[i],attackInfo.skill.ListMaxDamage[i], isMissSkill,isCritical);

					// Penetration takes a percent off resist, then a flat amount, e.g. resist 60
					// with 50% and 10 flat leaves 60 * 50 / 100 - 10 = 20.
					baseDame += CalculateDamageTaken (baseDamageType, 
						FinalListResist [i] * (100-attackInfo.skill.ListPercentResistPenetration[i])/100 - attackInfo.skill.ListResistPenetration[i], 
						attackInfo.attacker.characterScript.TotalListIgnoreResist[i]);

				}

				damageTypeTaken +=CalculateBasicAttackDamageType (attackInfo.attacker.FinalListMinDamageFlat[i], attackInfo.attacker.FinalListMaxDamageFlat[i], isMissSkill,isCritical);

				baseDame += CalculateDamageTaken (damageTypeTaken, 
					FinalListResist [i], 
					attackInfo.attacker.characterScript.TotalListIgnoreResist[i]);



				// E.g. a type total of 150 with a combined percent of 20 adds 150 * 120 / 100 =
				// 180.
				damage += baseDame * (percentDamage + 100)/100;
			}

			// PowerFull acts as a percentage of the total, e.g. 150 raises 200 damage to 300.
			damage = damage * attackInfo.attacker.characterManager.PowerFull / 100;

			TakeDamage (damage, attackInfo.attacker);


			// Both steals use the damage truncated to int.
			attackInfo.attacker.TriggerLifeSteal ((int)damage);
			attackInfo.attacker.TriggerManaSteal ((int)damage);

			StatusFont typeDemage = (StatusFont)( isDodge ? StatusFont.Dodge : isCritical ? StatusFont.Critical : StatusFont.Enemy);
			resendNumber.Add (-(int)damage);
			characterManager.ResendHit (resendNumber, typeDemage);
		}

		if (attackInfo.skill != null) {
			attackInfo.skill.specifiedSkill.AfterAttack (attackInfo.attacker, this);
		}
	}

	public virtual void OnStun (float time)
	{}




	#endregion

	#region TriggerOnHit

	#endregion

	#region TriggerOnBeingHit

	/// <summary>
	/// Applies the level-converted resist percent to damageOut, e.g. 200 damage against a 25%
	/// conversion gives 150.
	/// </summary>
	public double CalculateDamageTaken (double damageOut, double resist,double ignoreResistChance = 0)
	{
		
		double damageTaken = 0;

		// The roll is 0..99 and is compared with the ignore chance, so the default of 0 never
		// ignores resist. Only positive resist is zeroed.
		int ignoreResistRandom = UnityEngine.Random.Range (0, 100);
		bool isIgnoreResist = ignoreResistRandom < ignoreResistChance;
		if (isIgnoreResist && resist > 0) {
			resist = 0;
		}

		damageTaken = damageOut * (100 - CharacterScript.CalculateFlatValueToPercent (resist,characterScript.level)) / 100.0;

		return damageTaken;
	}



	/// <summary>
	/// Unity's int Range excludes its upper bound, so a random roll is the truncated min up to max
	/// - 1, e.g. 10.7..20.9 gives 10..19. Only the max-damage flag reaches the max value, and a
	/// critical doubles the result.
	/// </summary>
	public double CalculateBasicAttackDamageType (double damageMin, double damageMax , bool isMaxDamage, bool isCritical)
	{

		double damage = 0;

		if (isMaxDamage) {
			damage = damageMax;
		} else {
			damage = UnityEngine.Random.Range ((int)damageMin, (int)damageMax);
		}

		if (isCritical) {
			damage *=2;
		}

		return damage;
	}

	/// <summary>
	/// When a first right skill exists, its WhenTakeDamage runs first, and HP is lowered only if it
	/// returns false. The amount is truncated to int before LostHp.
	/// </summary>
	public void TakeDamage (double amount, BattleCharacterObject attacker, bool isReflect = false)
	{
		if (!characterScript.right_skill.IsNullOrEmpty () && characterScript.right_skill [0] != null) {
			if (!characterScript.right_skill [0].specifiedSkill.WhenTakeDamage (attacker, this, amount)) {
				LostHp ((int)amount);
			}
		} else {
			LostHp ((int)amount);
		}
	}
	/// <summary>
	/// TrueDamage skips resist. Other types cast to int to index the five-slot resist list with no
	/// ignore chance. The amount applied is shown as a negative hit and returned.
	/// </summary>
	public virtual double InflictDamage (double amount, DamageType damageType = DamageType.TrueDamage, bool isReflect = false, BattleCharacterObject attacker = null)
	{
		double damageTaken = 0;
		if (damageType == DamageType.TrueDamage) {
			damageTaken = amount;
		} else {
			damageTaken = CalculateDamageTaken (amount, FinalListResist [(int)damageType],0);
		}
		TakeDamage (damageTaken, attacker, isReflect);
		characterManager.ResendHit (new List<int> () { -(int)damageTaken }, StatusFont.Enemy);
		return damageTaken;
	}

	#endregion

	#region Trigger chi so


	/// <summary>
	/// Heals the truncated percentage only when steal is positive, e.g. 250 damage at 10% heals 25.
	/// </summary>
	public void TriggerLifeSteal (int damage)
	{
		if (FinalLifeSteal > 0) {
			double heal = damage * FinalLifeSteal / 100;
			Heal ((int)heal);
		}
	}

	/// <summary>
	/// RestoreMana ignores amounts below 1, e.g. 5 damage at 10% gives 0.5, truncated to 0, so
	/// nothing is restored.
	/// </summary>
	public void TriggerManaSteal (int damage)
	{
		if (FinalManaSteal > 0) {
			double recoverMana = damage*FinalManaSteal/100;
			RestoreMana((int)recoverMana);
		}
	}

	#endregion

	#region Magic and effect

	public void CastSpellOn (BattleCharacterObject target, SkillScript skill)
	{
	}

	/// <summary>
	/// Ailment visuals are delegated to the character manager's named effects.
	/// </summary>
	public virtual void ShowAilmentEffect (string name)
	{
		characterManager.EnableEffect (name, 0f);
	}

	public virtual void DisableAilmentEffect (string name)
	{
		characterManager.DisableEffect (name);
	}

	#endregion

	/// <summary>
	/// Opens the debug popup with the stat text built below.
	/// </summary>
	public void OnClickNameCharacter ()
	{
		PopupMenuController.staticScript.DebugInfoCharacter.ShowPopup (this, DebugCharacterInfo);
	}

	/// <summary>
	/// Builds a stat sheet using bracketed hex color tags that are closed with [-]. Each flat stat
	/// is shown next to its level-converted percent, with the same dodge and resist conversions
	/// that BeAttacked uses.
	/// </summary>
	public string DebugCharacterInfo { 
		get { 
			StringBuilder text = new StringBuilder ();
			text.AppendFormat ("Tên nhân vật: {0} - Lv.{1}\n", characterScript.characterData.characterName, characterScript.level);
			text.AppendLine ("HP: [ff0000]" + currentHp + "/" + FinalMaxHp + "[-]");
			text.AppendLine ("MP: [0000ff]" + currentMana + "/" + FinalMaxMana + "\n[-]");
			text.AppendFormat ("Chí mạng: [00ff00]{0}[-] ([00ff00]{1}%[-])\n", FinalMaxDamage.ToString ("0.#"), CharacterScript.CalculateFlatValueToPercentDouble (FinalMaxDamage, characterScript.level, false).ToString ("0.#"));
			text.AppendFormat ("Kháng Chí Mạng: [00ff00]{0}[-] ([00ff00]{1}%[-])\n", FinalResMaxDamage.ToString ("0.#"),  CharacterScript.CalculateFlatValueToPercentDouble (FinalResMaxDamage, characterScript.level, false).ToString ("0.#"));
			text.AppendFormat ("Né tránh: [00ff00]{0}[-] ([00ff00]{1}%[-])\n", FinalDodge.ToString ("0.#"),  CharacterScript.CalculateFlatValueToPercentDouble (FinalDodge, characterScript.level, true).ToString ("0.#"));
			text.AppendFormat ("Chính xác: [00ff00]{0}[-] ([00ff00]{1}%[-])\n", FinalAccuracy.ToString ("0.#"),  CharacterScript.CalculateFlatValueToPercentDouble (FinalAccuracy, characterScript.level, false).ToString ("0.#"));
			text.AppendFormat ("Bạo kích: [00ff00]{0}%[-]\n", FinalCritical);
			// FinalAttackSpeed is milliseconds per hit, so 1000 divided by it gives hits per
			// second, e.g. 800 ms gives 1.25.
			text.AppendFormat ("AS: [00ff00]{0}[-]\n", (1000/FinalAttackSpeed).ToString("0.###") + " - "+ FinalAttackSpeed.ToString("0.#") + "ms per hit");
			text.AppendFormat ("MS: [00ff00]" + characterScript.movement_speed + "[-]");

			text.AppendLine ("\n== Vật / Hỏa / Băng / Độc / Lôi == ");
			text.AppendFormat ("Sát thương min: {0} / {1} / {2} / {3} / {4}\n", FinalListMinDamageFlat [0].ToString("0.#"), FinalListMinDamageFlat [1].ToString("0.#"), FinalListMinDamageFlat [2].ToString("0.#"), FinalListMinDamageFlat [3].ToString("0.#"), FinalListMinDamageFlat [4].ToString("0.#"));
			text.AppendFormat ("Sát thương max: {0} / {1} / {2} / {3} / {4}\n", FinalListMaxDamageFlat [0].ToString("0.#"), FinalListMaxDamageFlat [1].ToString("0.#"), FinalListMaxDamageFlat [2].ToString("0.#"), FinalListMaxDamageFlat [3].ToString("0.#"), FinalListMaxDamageFlat [4].ToString("0.#"));
			text.AppendFormat ("Sát thương %: {0} / {1} / {2} / {3} / {4}\n", FinalListPercent [0].ToString("0.#"), FinalListPercent [1].ToString("0.#"), FinalListPercent [2].ToString("0.#"), FinalListPercent [3].ToString("0.#"), FinalListPercent [4].ToString("0.#"));
			text.AppendFormat ("Kháng: {0} / {1} / {2} / {3} / {4}\n", FinalListResist [0].ToString("0.#"), FinalListResist [1].ToString("0.#"), FinalListResist [2].ToString("0.#"), FinalListResist [3].ToString("0.#"), FinalListResist [4].ToString("0.#"));
			text.AppendFormat ("Kháng %: {0} / {1} / {2} / {3} / {4}\n", CharacterScript.CalculateFlatValueToPercent(FinalListResist [0],characterScript.level).ToString("0.#"), 
				CharacterScript.CalculateFlatValueToPercent(FinalListResist [1],characterScript.level).ToString("0.#"), 
				CharacterScript.CalculateFlatValueToPercent(FinalListResist [2],characterScript.level).ToString("0.#"), 
				CharacterScript.CalculateFlatValueToPercent(FinalListResist [3],characterScript.level).ToString("0.#"), 
				CharacterScript.CalculateFlatValueToPercent(FinalListResist [4],characterScript.level).ToString("0.#"));
			text.AppendLine ("Hút sinh lực: [00ff00]" + FinalLifeSteal + "%[-]");
			text.AppendLine ("Hút nội lực: [00ff00]" + FinalManaSteal + "%[-]");

			text.AppendLine ("Hiệu ứng hiện tại");
			// An ailment without a name is listed by its ailmentType.
			for (int jj = 0; jj < ailmentList.Count; jj++) {
				if (string.IsNullOrEmpty(ailmentList [jj].name)) {
					text.AppendFormat ("[ff0000]{0}[-] - time: [00ff00]{1}s[-]", ailmentList [jj].ailmentType, ailmentList [jj].effectDuration.ToString("0.#"));

				} else {
					text.AppendFormat ("[ff0000]{0}[-] - time: [00ff00]{1}s[-]", ailmentList [jj].name, ailmentList [jj].effectDuration.ToString("0.#"));
				}

			} 

			return text.ToString ();
		}
	}

	/// <summary>
	/// Snapshots the Final stats into a PvpCharacterDebug, truncating each to int, and serializes
	/// it with MzConverter.ToJson.
	/// </summary>
	public string GetPvpDebug ()
	{
		PvpCharacterDebug datatest = new PvpCharacterDebug ();
		datatest.id = characterScript.id;
		datatest.name = characterScript.name;
		datatest.level = characterScript.level;
		datatest.totalHP = FinalMaxHp; 
		datatest.totalMP = FinalMaxMana;

		datatest.totalChiMang = (int)FinalMaxDamage;
		datatest.totalResChiMang = (int)FinalResMaxDamage;
		datatest.totalDodge = (int)FinalDodge;
		datatest.totalAccuracy = (int)FinalAccuracy;
		datatest.totalCritical = (int)FinalCritical;
		datatest.totalAS = (int)FinalAttackSpeed;
		datatest.totalDamageMin = new List<int> ();
		for (int jj = 0; jj < FinalListMinDamageFlat.Count; jj++) {
			datatest.totalDamageMin.Add ((int)FinalListMinDamageFlat [jj]);
		}

		datatest.totalDamageMax = new List<int> ();
		for (int jj = 0; jj < FinalListMaxDamageFlat.Count; jj++) {
			datatest.totalDamageMax.Add ((int)FinalListMaxDamageFlat [jj]);
		}

		datatest.totalPercentDamage = new List<int> ();
		for (int jj = 0; jj < FinalListPercent.Count; jj++) {
			datatest.totalPercentDamage.Add ((int)FinalListPercent [jj]);
		}

		datatest.totalResist = new List<int> ();
		for (int jj = 0; jj < FinalListResist.Count; jj++) {
			datatest.totalResist.Add ((int)FinalListResist [jj]);
		}

		datatest.totalPercentResist = new List<int> ();
		for (int jj = 0; jj < FinalListResist.Count; jj++) {
			// Percent resist uses the same level conversion as CalculateDamageTaken.
			datatest.totalPercentResist.Add (CharacterScript.CalculateFlatValueToPercent (FinalListResist [jj], characterScript.level));
		}

		return MzConverter.ToJson (datatest);
	}

}
