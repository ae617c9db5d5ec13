/*
 * Plain data types for a simulated battle. They cover the entries of the action log: a sleep
 * carrying a wait time, and an attack carrying snapshots of the attacker and defenders. They also
 * hold the per-character state and display numbers inside each snapshot, and the records the
 * simulator keeps for turn order, targeting and skill cooldowns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSimulatedAction
{
    public string action { get; set; }
    public int sequence_id { get; set; }
}

public class BattleSimulatedSleep: BattleSimulatedAction
{
    public int time_sleep { get; set; }
}

public class BattleSimulatedAttack : BattleSimulatedAction
{
    public SimulatedCharacterInfo attacker { get; set; }
    public List<SimulatedCharacterInfo> defenders { get; set; }
    public string type;
    public BattleSimulatedAttack()
    {
        // Every attack starts as physical; the attacking character switches type to "MAGICAL" when
        // it fires a skill whose cooldown has run out.
        action = "ATTACK";
        type = "PHYSICAL";
        attacker = new SimulatedCharacterInfo();
        defenders = new List<SimulatedCharacterInfo>();
    }
}

public class SimulatedCharacterInfo
{
    public string id { get; set; }
    public int hp { get; set; }
    public int maxHp { get; set; }
    public int mp { get; set; }
    public int maxMp { get; set; }
    public bool die { get; set; }
    public SimulatedDisplayCharacter display;
    public List<SimulatedEffectAttack> effects { get; set; }

    public SimulatedCharacterInfo()
    {
        display = new SimulatedDisplayCharacter();
        effects = new List<SimulatedEffectAttack>();
    }
}

public class SimulatedEffectAttack
{
    public string code;
}

public class SimulatedDisplayCharacter
{
    public bool crit;
    public bool dodge;
    public int damage;
    public int heal;
    public int mana;
    public int stun;
}


// xep queue
public class QueueNextAttack
{
    public int index;//character
    public int team;
    /// <summary>
    /// Time left before this character acts; the simulator subtracts elapsed time from every entry
    /// and runs the smallest entry next.
    /// </summary>
    public float timeRemain;

    public void UpdateTimeStep(float deltaTime)
    {
        timeRemain -= deltaTime;
    }
}

public class QueueTargetByRange
{
    public int index;
    public int team;
    public int range;
    public bool isDead;
}

public class SimulatedSkill
{
    public SkillScript skill;
    public float _cooldown;
}
